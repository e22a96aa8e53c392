using System.Collections.Generic;

// Texts by key; a key missing from the table is its own text.
public static class XLocalization
{
    static readonly Dictionary<string, string> table = new Dictionary<string, string>
    {
        { "not_connection", "No internet connection. Please try again later." },
        { "GoldEarned", "Gold earned:" },
    };

    public static string Get(string key)
    {
        string text;
        return key != null && table.TryGetValue(key, out text) ? text : key;
    }
}
