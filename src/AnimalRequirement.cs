/// <summary>
/// Holds an animal id set at construction; IsCompleted returns false whatever it holds.
/// </summary>
public class AnimalRequirement : BaseRequirement
{
    public string AnimalId { get; private set; }

    public AnimalRequirement(string animalId)
    {
        this.AnimalId = animalId;
    }

    public override bool IsCompleted()
    {
        return false;
    }
}
