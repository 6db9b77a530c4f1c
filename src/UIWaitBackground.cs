/// <summary>
/// Window type with no behaviour beyond its base window.
/// </summary>
public class UIWaitBackground : UIBaseWindow
{
}
