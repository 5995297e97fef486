/// <summary>
/// Builds its base from the random source and a value read from the domain's
/// kcffbelkpjtyksqcntjuutylnoktqi member, and keeps the domain itself as Owner.
/// </summary>
internal sealed class DerivedBinding : Base
{
    private readonly EcDomainParameters _owner;
    private readonly ChainNode _option;

    public DerivedBinding(EcDomainParameters domain, RandomSource random) : base(random, domain.kcffbelkpjtyksqcntjuutylnoktqi.noxtnumvyoemspqsxfaqrpxqntpddx)
    {
        _owner = domain;
    }

    public EcDomainParameters Owner
    {
        get { return _owner; }
    }

    public ChainNode Option
    {
        get { return _option; }
    }
}
