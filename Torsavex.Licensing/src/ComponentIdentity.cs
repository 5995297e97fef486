/*
 * Gives identity objects value equality based on their primary part and the inherited
 * HasSameKeyKind check, with a hash code that agrees with it.
 */
using System;

internal partial class ComponentIdentity : KeyParams
{
	public IdentityPart PrimaryPart => primaryPart;

	public override bool Equals(object obj)
	{
		if (obj == (object)this)
		{
			return true;
		}
		ComponentIdentity other = obj as ComponentIdentity;
		if (other == null)
		{
			return false;
		}
		return HasSamePart(other);
	}

	protected bool HasSamePart(ComponentIdentity other)
	{
		// object.Equals counts two null parts as equal, so a null primary part does not throw
		// here.
		return object.Equals(primaryPart, other.primaryPart) && HasSameKeyKind(other);
	}

	public override int GetHashCode()
	{
		int num = base.GetHashCode();
		// A null part leaves the base hash unchanged, which keeps the hash consistent with
		// equality that treats nulls as equal.
		if (primaryPart != null)
		{
			num ^= primaryPart.GetHashCode();
		}
		return num;
	}
}
