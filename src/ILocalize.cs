/*
 * Implemented by components that show localized text; Language calls OnLanguageSwitch on every
 * one of them after the current language changes.
 */
public interface ILocalize
{
    void OnLanguageSwitch();
}
