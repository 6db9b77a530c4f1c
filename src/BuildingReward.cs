/// <summary>
/// Награда-строение
/// </summary>
public class BuildingReward : BaseReward
{
    //  PROPERTIES
    public string BuildingId { get; private set; }

    //  PUBLIC METHODS
    public BuildingReward(string buildingId)
    {
        // The id is set only here; the private setter keeps it read-only to other classes.
        BuildingId = buildingId;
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
