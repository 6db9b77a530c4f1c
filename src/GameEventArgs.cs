/// <summary>
/// Empty base for event payloads; subclasses add each event's data.
/// </summary>
public class GameEventArgs
{
}
