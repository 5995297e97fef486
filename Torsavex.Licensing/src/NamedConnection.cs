/*
 * Turns a "name,settings" string into a name plus a ConnectionString. It splits at the first comma
 * and passes everything after that comma to ConnectionString.ParseSettings.
 */
#nullable disable
using System;

internal sealed class NamedConnection
{
    public string Name
    {
        set
        {
            name = value;
            text = null;
        }
    }

    private string name;

    private ConnectionString connection;

    private string text;

    public ConnectionString Connection
    {
        get => connection;
        set
        {
            connection = value;
            text = null;
        }
    }

    public static NamedConnection ParseNamedConnection(string value)
    {
        if (value is null)
            throw new ArgumentNullException(StringDecoder.DecodeString("", 62576));
        if (value.Length == 0)
            throw new ArgumentException(StringDecoder.DecodeString("", 57465));
        var result = new NamedConnection();
        // For "main,host,k=v", Name becomes "main" and "host,k=v" is parsed, so the Server is
        // "host". A value without a comma throws.
        var separator = value.IndexOf(',');
        if (separator == -1)
            throw new ArgumentException(StringDecoder.DecodeString("～ｺﾞЦﾒ⑀ﾘⰺّΝ✍データ", 60268));
        result.Name = value.Substring(0, separator).Trim();
        result.Connection = ConnectionString.ParseSettings(value.Substring(separator + 1));
        return result;
    }

    internal NamedConnection() { }
}
