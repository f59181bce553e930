using System.Net;
using System.Text;

public static class StringExt
{
    /// <summary>
    /// MD5 of the UTF-8 text as 32 lowercase hex characters.
    /// </summary>
    public static string MD5(string text)
    {
        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Turns HTML character references (&amp;amp;, &amp;#39;, ...) back into characters.
    /// </summary>
    public static string DecodeHtmlChars(this string text)
    {
        return WebUtility.HtmlDecode(text);
    }

    /// <summary>
    /// A duration in its largest whole unit, e.g. 90 gives "1 minute" and 7200 "2 hours".
    /// </summary>
    public static string FormatTimeSingle(this double seconds)
    {
        if (seconds < 60)
        {
            return Plural((long)System.Math.Max(0, seconds), "second");
        }
        if (seconds < 3600)
        {
            return Plural((long)(seconds / 60), "minute");
        }
        if (seconds < 86400)
        {
            return Plural((long)(seconds / 3600), "hour");
        }
        return Plural((long)(seconds / 86400), "day");
    }

    private static string Plural(long count, string unit)
    {
        return count + " " + unit + (count == 1 ? string.Empty : "s");
    }
}
