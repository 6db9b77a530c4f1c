/// <summary>
/// Event payload that names one mail by its MailId string.
/// </summary>
public class MailEventArgs : GameEventArgs
{
    public string MailId
    {
        get;
        set;
    }
}
