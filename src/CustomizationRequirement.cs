/// <summary>
/// Stores an object id and a skin id from its constructor; IsCompleted returns false for every pair
/// of values.
/// </summary>
public class CustomizationRequirement : BaseRequirement
{
    public string ObjectId { get; private set; }
    public string SkinId { get; private set; }

    public CustomizationRequirement(string objectId, string skinId)
    {
        this.ObjectId = objectId;
        this.SkinId = skinId;
    }

    public override bool IsCompleted()
    {
        return false;
    }
}
