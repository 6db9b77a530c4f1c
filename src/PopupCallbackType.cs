/*
 * How a popup was closed: accepted (the player confirmed) or denied (declined or backed out).
 */
public enum PopupCallbackType
{
    Accepted,
    Denied
}
