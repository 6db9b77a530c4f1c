/// <summary>
/// Награда-перекрашивание
/// </summary>
public class CustomizationReward : BaseReward
{
    //  PROPERTIES
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    //  PUBLIC METHODS
    public CustomizationReward(string objectId, string skinId)
    {
        // Both ids are set only by the constructor, the private setters keep them read-only to
        // other classes, and the base amount stays 0.
        ObjectId = objectId;
        SkinId = skinId;
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    public override void ReceiveReward()
    {
        throw new System.NotImplementedException();
    }
}
