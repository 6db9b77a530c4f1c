/*
 * A language's plural rule: which form a number takes. GetPluralizedKey names the key of that
 * form, the key followed by "_one", "_few", "_many" or "_other".
 */
public class PluralForms
{
    public const string OneOther = "one-other";
    public const string OneFewMany = "one-few-many";

    private readonly string _rule;

    public PluralForms(string rule)
    {
        _rule = string.IsNullOrEmpty(rule) ? OneOther : rule;
    }

    public string GetPluralizedKey(string key, string numeral)
    {
        return key + "_" + GetForm(numeral);
    }

    private string GetForm(string numeral)
    {
        long n;
        if (!long.TryParse(numeral, out n))
        {
            return _rule == OneFewMany ? "many" : "other";
        }
        n = System.Math.Abs(n);
        if (_rule == OneFewMany)
        {
            if (n % 10 == 1 && n % 100 != 11)
            {
                return "one";
            }
            if (n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 12 || n % 100 > 14))
            {
                return "few";
            }
            return "many";
        }
        return n == 1 ? "one" : "other";
    }
}
