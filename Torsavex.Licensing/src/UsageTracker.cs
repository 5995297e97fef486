/*
 * Records, per request ID, either the license or the error a request produced, and counts how
 * often each field, feature and restriction is used during that request. Store or LogError opens a
 * session for an ID, and only the first call for that ID does so. Later Update notifications carry
 * a type, a value and the request ID, and are routed by the source's runtime type into the
 * matching dictionary of that session. There, a UsageRecord keyed by UsageKey is created the first
 * time a pair is seen and touched on every hit. One lock object guards the session table and every
 * dictionary inside it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Torsavex.Licensing;

internal sealed class UsageTracker : ILicenseCache, IObjectListener
{
    private readonly object syncRoot;
    private readonly Dictionary<string, LicenseSession> sessions;

    public IEnumerable<LicenseSession> Records
    {
        get
        {
            // The values are copied under the lock, so callers get a fixed list of sessions, but
            // each session in it is still the live object.
            lock (syncRoot)
                return new ReadOnlyCollection<LicenseSession>(new List<LicenseSession>(sessions.Values));
        }
    }

    public UsageTracker()
    {
        syncRoot = new object();
        sessions = new Dictionary<string, LicenseSession>();
    }

    public void Store( string requestID, ILicense license )
    {
        // A null license opens no session, so later usage updates for that request are dropped.
        if (license == null) return;
        lock (syncRoot)
        {
            // The first Store or LogError for an ID wins, and later calls for the same ID are
            // ignored whether they carry a license or an error.
            if (sessions.ContainsKey(requestID)) return;
            var session = new LicenseSession { License = license };
            sessions.Add(requestID, session);
        }
    }

    public void LogError( string requestID, Exception ex )
    {
        // A null exception opens no session either.
        if (ex == null) return;
        lock (syncRoot)
        {
            if (sessions.ContainsKey(requestID)) return;
            var session = new LicenseSession() { Error = ex };
            sessions.Add(requestID, session);
        }
    }

    public void Update( IObservableObject source, params object[] args )
    {
        // Expects the type, the value and the request ID, in that order; any other count is
        // ignored, and entries that are not strings make the casts throw.
        if (args.Length != 3) return;
        string fieldType = (string)args[0];
        string fieldValue = (string)args[1];
        string requestID = (string)args[2];
        // A source that is none of the three types is ignored.
        if (source is Field)
            UpdateField(requestID, fieldType, fieldValue);
        else if (source is Feature)
            UpdateFeature(requestID, fieldType, fieldValue);
        else if (source is Restriction)
            UpdateRestriction(requestID, fieldType, fieldValue);
    }

    private void UpdateField( string requestID, string fieldType, string fieldValue )
    {
        lock (syncRoot)
        {
            // An update for a request with no session is dropped, so Store or LogError must run
            // first.
            var session = FindSession(requestID);
            if (session == null) return;
            UsageKey key = new UsageKey(fieldType, fieldValue);
            UsageRecord record;
            // The first sighting of a type/value pair creates its record, and Touch then counts
            // it, so two updates leave Count at 2.
            if (!session.Fields.TryGetValue(key, out record)) {
                record = new UsageRecord( key.Scope, key.Member );
                session.Fields.Add( key, record );
            }
            record.Touch();
        }
    }

    private void UpdateFeature( string requestID, string fieldType, string fieldValue )
    {
        lock (syncRoot)
        {
            var session = FindSession(requestID);
            if (session == null) return;
            UsageKey key = new UsageKey(fieldType, fieldValue);
            UsageRecord record;
            if (!session.Features.TryGetValue(key, out record)) {
                record = new UsageRecord( key.Scope, key.Member );
                session.Features.Add( key, record );
            }
            record.Touch();
        }
    }

    private void UpdateRestriction( string requestID, string fieldType, string fieldValue )
    {
        lock (syncRoot)
        {
            LicenseSession session = FindSession(requestID);
            if (session == null) return;
            UsageKey key = new UsageKey(fieldType, fieldValue);
            UsageRecord record;
            if (!session.Restrictions.TryGetValue(key, out record)) {
                record = new UsageRecord( key.Scope, key.Member );
                session.Restrictions.Add( key, record );
            }
            record.Touch();
        }
    }

    /// <summary>
    /// Returns null for a null or unknown ID instead of throwing, which lets each update path
    /// return quietly.
    /// </summary>
    private LicenseSession FindSession( string requestID )
    {
        if (requestID == null)
            return null;
        LicenseSession session;
        if (sessions.TryGetValue(requestID, out session))
            return session;
        return null;
    }

    public string Find( string x )
    {
        // Null or empty input returns an empty string without hashing.
        if (string.IsNullOrEmpty(x))
            return string.Empty;
        var digest = new DigestBuilder(0);
        // The text is hashed as UTF-8 bytes and the digest is returned as Base64.
        byte[] data = Encoding.UTF8.GetBytes(x);
        digest.ComputeHash(data, 0, data.Length);
        return Convert.ToBase64String(digest.Hash);
    }
}

internal sealed class UsageRecord
{
    private DateTime created;
    private DateTime? lastUsed;
    private string name;

    public string Name { set { name = value; } }
    public string Category { get; set; }
    public int Count { get; set; }
    public DateTime Created { get { return created; } }
    public DateTime? LastUsed { get { return lastUsed; } }
    public TimeSpan? ActiveSpan
    {
        get
        {
            // Stays null until a second Touch; a first touch at t and a second at t+5s give five
            // seconds.
            if (!lastUsed.HasValue) return null;
            return lastUsed - created;
        }
    }

    public UsageRecord( string name, string value )
    {
        if (name == null) throw new ArgumentNullException("name");
        if (value == null) throw new ArgumentNullException("value");
        Name = name;
        Category = value;
    }

    public void Touch()
    {
        // The first Touch stamps created and each later one moves lastUsed, so created holds the
        // default value until a record is touched.
        if (Count == 0)
            created = DateTime.UtcNow;
        else
            lastUsed = DateTime.UtcNow;
        ++Count;
    }
}

internal struct UsageKey: IEquatable<UsageKey>
{
    public readonly string Scope;
    public readonly string Member;

    public UsageKey( string name, string value )
    {
        if (name == null) throw new ArgumentNullException("name");
        if (value == null) throw new ArgumentNullException("value");
        Scope = name;
        Member = value;
    }

    public bool Equals( UsageKey other )
    {
        // Both parts are compared ordinally, and Dictionary's default comparer uses this
        // IEquatable method for the keys.
        return string.Equals(Scope, other.Scope) && string.Equals(Member, other.Member);
    }

    public override int GetHashCode()
    {
        // XOR gives a key and its swapped Scope/Member the same hash, and Equals still tells them
        // apart.
        return Utilities.ComputeStringHash(Scope) ^ Utilities.ComputeStringHash(Member);
    }
}

internal sealed class LicenseSession
{
    private ILicense license;
    private Exception error;
    /// <summary>
    /// Each session keeps three separate maps, so the same type/value pair is counted independently
    /// for each source kind.
    /// </summary>
    private readonly Dictionary<UsageKey, UsageRecord> features;
    private readonly Dictionary<UsageKey, UsageRecord> fields;
    private readonly Dictionary<UsageKey, UsageRecord> restrictions;

    public ILicense License
    {
        get { return license; }
        set { license = value; }
    }

    public Exception Error { set { error = value; } }

    public Dictionary<UsageKey, UsageRecord> Features { get { return features; } }
    public Dictionary<UsageKey, UsageRecord> Fields { get { return fields; } }

    public Dictionary<UsageKey, UsageRecord> Restrictions { get { return restrictions; } }

    public LicenseSession()
    {
        features = new Dictionary<UsageKey, UsageRecord>();
        fields = new Dictionary<UsageKey, UsageRecord>();
        restrictions = new Dictionary<UsageKey, UsageRecord>();
    }
}
