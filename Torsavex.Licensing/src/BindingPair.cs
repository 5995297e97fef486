/*
 * Bundles a CipherParameters value with a RandomSource so both can be handed on together as one
 * CipherParameters, read back through Source and Target.
 */
using System;

internal sealed class BindingPair : CipherParameters
{
    private readonly CipherParameters _source;
    private readonly RandomSource _target;

    public BindingPair(CipherParameters source, RandomSource target)
    {
        // Both arguments are required: a null in either throws ArgumentNullException before any
        // field is set.
        if (source == null) throw new ArgumentNullException(StringDecoder.DecodeString("", 59363));
        if (target == null) throw new ArgumentNullException(StringDecoder.DecodeString("", 59363));

        _source = source;
        _target = target;
    }

    public RandomSource Target
    {
        get { return _target; }
    }

    public CipherParameters Source
    {
        get { return _source; }
    }
}
