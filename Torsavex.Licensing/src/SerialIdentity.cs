/*
 * Extends component identity equality with a secondary number. Two identities are equal only when
 * both the secondary values and the inherited primary-part check match, and the hash XORs the
 * secondary hash with the base hash.
 */
using System;

internal sealed partial class SerialIdentity : ComponentIdentity
{
	public BigNumber SecondaryValue => secondaryValue;

	public override bool Equals(object obj)
	{
		if (obj == (object)this)
		{
			return true;
		}
		SerialIdentity other = obj as SerialIdentity;
		if (other == null)
		{
			return false;
		}
		return HasSameSecondary(other);
	}

	protected bool HasSameSecondary(SerialIdentity other)
	{
		return secondaryValue.Equals(other.secondaryValue) && HasSamePart(other);
	}

	public override int GetHashCode()
	{
		return secondaryValue.GetHashCode() ^ base.GetHashCode();
	}
}
