/*
 * Holds the parts of a connection (server, user, password, database and two on/off flags) and
 * renders them into one text that is cached until any part changes. ParseSettings fills an
 * instance from a comma-separated string through the property setters. ConnectionText builds the
 * text on first read, and ToString returns the same text. Every setter clears the cache so that
 * the next read rebuilds it.
 */
#nullable disable
using System;
using System.Text;

internal sealed class ConnectionString
{
    private string server;

    private string userId;

    private string password;

    private string database;

    /// <summary>
    /// Cached output of ConnectionText; null means stale, and every setter resets it to null.
    /// </summary>
    private string connectionText;

    private bool pooling;

    private bool encrypt;

    public string Server
    {
        get => server;
        set
        {
            server = value;
            connectionText = null;
        }
    }

    public string UserId
    {
        get => userId;
        set
        {
            userId = value;
            connectionText = null;
        }
    }

    public string Password
    {
        get => password;
        set
        {
            password = value;
            connectionText = null;
        }
    }

    public string Database
    {
        get => database;
        set
        {
            database = value;
            connectionText = null;
        }
    }

    /// <summary>
    /// Pooling and Encrypt are write-only; their values show up only in the built text.
    /// </summary>
    public bool Pooling
    {
        set
        {
            pooling = value;
            connectionText = null;
        }
    }

    public bool Encrypt
    {
        set
        {
            encrypt = value;
            connectionText = null;
        }
    }

    public string ConnectionText
    {
        get
        {
            // Returns the cached text when no setter has run since the last build.
            if (connectionText != null)
                return connectionText;

            var builder = new StringBuilder();
            builder.Append(server);
            // The password segment is added only when the password is non-empty, whereas the user
            // and database segments are added whenever they are non-null and use a fixed
            // substitute when empty.
            if (!string.IsNullOrEmpty(password))
            {
                builder.Append(StringDecoder.DecodeString("", 58716));
                builder.Append(StringDecoder.DecodeString("", 57471));
                builder.Append(password);
            }

            if (userId != null)
            {
                builder.Append(StringDecoder.DecodeString("", 58716));
                builder.Append(StringDecoder.DecodeString("", 60902));
                builder.Append(userId.Length == 0 ? StringDecoder.DecodeString("", 59058) : userId);
            }

            if (database != null)
            {
                builder.Append(StringDecoder.DecodeString("", 58716));
                builder.Append(StringDecoder.DecodeString("", 60469));
                builder.Append(database.Length == 0 ? StringDecoder.DecodeString("", 63740) : database);
            }

            // Each flag appends one fixed fragment after all key segments.
            if (pooling)
                builder.Append(StringDecoder.DecodeString("", 62729));
            if (encrypt)
                builder.Append(StringDecoder.DecodeString("", 61007));

            // Assigning here caches the result for later reads and ToString.
            return connectionText = builder.ToString();
        }
    }

    public static ConnectionString ParseSettings(string settings)
    {
        if (settings == null)
            throw new ArgumentNullException(StringDecoder.DecodeString("a`cdqyj{m|q\u007fk~|i~y", 61386));
        if (settings.Length == 0)
            throw new ArgumentException(StringDecoder.DecodeString("MOLpfbui`e", 57814));
        var result = new ConnectionString();

        // Splits on commas; the first part is taken as the server without any key lookup.
        var parts = settings.Split(',');

        for (var index = 0; index < parts.Length; index++)
        {
            // Trim removes only the part's outer whitespace, so spaces around '=' stay in the key
            // and the value, and such a key matches no known name and is skipped.
            var part = parts[index].Trim();
            if (index == 0)
            {
                result.Server = part;
                continue;
            }

            var pair = part.Split('=');
            // Each later part needs exactly one '=': in "a,b=c,d" the Server becomes "a" and then
            // "d" throws. "x=y=z" throws, and so does an empty part such as the one ",," produces.
            if (pair.Length != 2)
                throw new ArgumentException(StringDecoder.DecodeString("P[ZSPS]^ZZ", 57364));
            // Lowercasing makes key matching case-insensitive, while the value is kept exactly as
            // given.
            var key = pair[0].ToLowerInvariant();
            if (key is null)
                continue;
            if (key == StringDecoder.DecodeString("JWNBZ`^", 61645))
                result.Password = pair[1];
            else if (key == StringDecoder.DecodeString("F]CTS", 60771) || key == StringDecoder.DecodeString("", 59557))
                result.UserId = pair[1];
            else if (key == StringDecoder.DecodeString("@]acxm_", 58526))
                result.Database = pair[1];
            else if (key == StringDecoder.DecodeString("PSDUBQETETD@BGU", 59762))
            {
                var poolingValue = pair[1];
                // The flag is true only when the value equals a fixed word, ignoring case; any
                // other value turns it off. A repeated key overwrites the earlier setting.
                result.Pooling =
                    StringDecoder.DecodeString("PMS", 58000).Equals(poolingValue,
                        StringComparison.OrdinalIgnoreCase);
            }
            else if (key == StringDecoder.DecodeString("\ta`nskjik~{ew", 62630))
            {
                var encryptValue = pair[1];
                result.Encrypt =
                    StringDecoder.DecodeString("PMO", 62429).Equals(encryptValue,
                        StringComparison.OrdinalIgnoreCase);
            }
        }

        return result;
    }

    /// <summary>
    /// Leaves every field null or false; ParseSettings fills it through the setters.
    /// </summary>
    internal ConnectionString() { }

    public ConnectionString(string server)
    {
        if (server == null)
            throw new ArgumentNullException(StringDecoder.DecodeString("\u007f　０＿珈囙â｝Ｈ", 63366));
        // Writes the field directly without clearing the cache, which is already null on a new
        // instance.
        this.server = server;
    }

    public ConnectionString(string server, string password)
    {
        if (server is null)
            throw new ArgumentNullException(StringDecoder.DecodeString("ｰｿﾘğ╓ﾓҸḬÇ①ブ", 58575));
        this.server = server;
        this.password = password;
    }

    public override string ToString()
    {
        // Gives the same lazily built, cached text as ConnectionText.
        return ConnectionText;
    }
}
