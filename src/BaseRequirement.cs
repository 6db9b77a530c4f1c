/// <summary>
/// Abstract condition whose subclasses report through IsCompleted whether it is met.
/// </summary>
public abstract class BaseRequirement
{
    public abstract bool IsCompleted();
}
