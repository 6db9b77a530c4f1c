/// <summary>
/// Fetches localized text for the plural form that the current language picks for a count,
/// optionally from a named sheet.
/// </summary>
public static class LocalizationUtils
{
    public static string GetPluralized(string key, int numeral)
    {
        return Language.Get(Language.CurrentPf.GetPluralizedKey(key, numeral.ToString()));
    }

    public static string GetPluralized(string key, string sheetTitle, int numeral)
    {
        return Language.Get(Language.CurrentPf.GetPluralizedKey(key, numeral.ToString()), sheetTitle);
    }
}
