/*
 * What a popup hands to its opener's callback when it closes.
 */
public class PopupCallbackParameters
{
    public PopupCallbackType CallbackType { get; set; }
}
