/*
 * Extends component identity equality with a tertiary number. Two identities are equal only when
 * both the tertiary values and the inherited primary-part check match, and the hash XORs the
 * tertiary hash with the base hash.
 */
using System;

internal sealed partial class TimestampIdentity : ComponentIdentity
{
	public BigNumber TertiaryValue => tertiaryValue;

	public override bool Equals(object obj)
	{
		if (obj == (object)this)
		{
			return true;
		}
		TimestampIdentity other = obj as TimestampIdentity;
		if (other == null)
		{
			return false;
		}
		return HasSameTertiary(other);
	}

	protected bool HasSameTertiary(TimestampIdentity other)
	{
		return tertiaryValue.Equals(other.tertiaryValue) && HasSamePart(other);
	}

	public override int GetHashCode()
	{
		return tertiaryValue.GetHashCode() ^ base.GetHashCode();
	}
}
