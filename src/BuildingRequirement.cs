/// <summary>
/// Stores a building id from its constructor; IsCompleted returns false in every case.
/// </summary>
public class BuildingRequirement : BaseRequirement
{
    public string BuildingId { get; private set; }

    public BuildingRequirement(string buildingId)
    {
        this.BuildingId = buildingId;
    }

    public override bool IsCompleted()
    {
        return false;
    }
}
