/*
 * Holds a key made of six BigNumber components, plus an id and features that go to the base
 * constructor along with the flag true. The constructor runs each of the six through
 * EnsurePositive before storing it, so a built instance holds no null or non-positive component.
 * Equals and GetHashCode both cover the six components and the two inherited members, so keys with
 * the same values compare equal and hash alike.
 */
using System;

internal sealed class CompositeKey : BaseKey
{
    private readonly BigNumber _primary;
    private readonly BigNumber _secondary;
    private readonly BigNumber _tertiary;
    private readonly BigNumber _quaternary;
    private readonly BigNumber _quinary;
    private readonly BigNumber _senary;

    /// <summary>
    /// Only the six extra components are checked here; id and features reach the base as given.
    /// </summary>
    public CompositeKey(BigNumber id, BigNumber primary, BigNumber features, BigNumber secondary, BigNumber tertiary, BigNumber quaternary, BigNumber quinary, BigNumber senary) : base(true, id, features)
    {
        EnsurePositive(primary, nameof(primary), nameof(primary));
        EnsurePositive(secondary, nameof(secondary), nameof(secondary));
        EnsurePositive(tertiary, nameof(tertiary), nameof(tertiary));
        EnsurePositive(quaternary, nameof(quaternary), nameof(quaternary));
        EnsurePositive(quinary, nameof(quinary), nameof(quinary));
        EnsurePositive(senary, nameof(senary), nameof(senary));

        _primary = primary;
        _secondary = secondary;
        _tertiary = tertiary;
        _quaternary = quaternary;
        _quinary = quinary;
        _senary = senary;
    }

    public BigNumber Primary
    {
        get { return _primary; }
    }

    public BigNumber Secondary
    {
        get { return _secondary; }
    }

    public BigNumber Tertiary
    {
        get { return _tertiary; }
    }

    public BigNumber Quaternary
    {
        get { return _quaternary; }
    }

    public BigNumber Quinary
    {
        get { return _quinary; }
    }

    public BigNumber Senary
    {
        get { return _senary; }
    }

    public override bool Equals(object obj)
    {
        object lhs = obj;
        var rhsc = this;

        // Reference identity returns true before any component comparison.
        if (lhs == (object)rhsc) return true;

        // A null argument or one of another type fails the as-cast and yields false.
        var rhs = obj as CompositeKey;
        if (rhs == null) return false;

        // All eight values must match; the first mismatch falls through to the final false.
        if (rhs.Quaternary.Equals(_quaternary))
            if (rhs.Quinary.Equals(_quinary))
                if (rhs.dasleasumsrxiqtfkyqodwgkgbsrwn.Equals(dasleasumsrxiqtfkyqodwgkgbsrwn))
                    if (rhs.dasleasumsrxiqtfkyqodwgkgbsrwm.Equals(dasleasumsrxiqtfkyqodwgkgbsrwm))
                        if (rhs.Secondary.Equals(_secondary))
                            if (rhs.Tertiary.Equals(_tertiary))
                                if (rhs.Primary.Equals(_primary))
                                    return rhs.Senary.Equals(_senary);

        return false;
    }

    public override int GetHashCode()
    {
        // XOR over the same eight hashes that Equals compares, so equal keys always produce equal
        // hash codes regardless of component order.
        return _quaternary.GetHashCode() ^ _quinary.GetHashCode() ^ dasleasumsrxiqtfkyqodwgkgbsrwn.GetHashCode() ^ dasleasumsrxiqtfkyqodwgkgbsrwm.GetHashCode() ^ _secondary.GetHashCode() ^ _tertiary.GetHashCode() ^ _primary.GetHashCode() ^ _senary.GetHashCode();
    }

    private static void EnsurePositive(BigNumber type, string name, string fieldName)
    {
        if (type == null) throw new ArgumentNullException(name);
        // A component whose noxtnumvyoemspqsxfaqrpxqntpddz is 0 or negative is rejected; for
        // example 0 throws, while 1 passes.
        if (type.noxtnumvyoemspqsxfaqrpxqntpddz <= 0) throw new ArgumentException("Argument value must be a positive Int64 value. Value: " + fieldName, name);
    }
}
