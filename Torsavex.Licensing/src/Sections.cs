/// <summary>
/// Each section class builds one CompositeNode from its nodes, and the array order in Build fixes
/// the order of the children.
/// </summary>
internal sealed class PrimarySection : KeyNode {

  internal readonly ValueNode Serial;
  internal readonly ValueNode Version;
  internal readonly ValueNode Key;
  internal readonly ValueNode Signature;
  internal readonly ValueNode Checksum;
  internal readonly ValueNode Owner;

  public override Asn1Parser Build() {
    // Key and Signature go first here, ahead of Serial and Version, unlike the field order.
    return new CompositeNode(new KeyNode[] { Key, Signature, Serial, Version, Checksum, Owner });
  }
}

internal sealed class PairSection : KeyNode {

  private readonly TextNode text;
  private readonly ChainNode chain;

  public override Asn1Parser Build() {
    return new CompositeNode(new KeyNode[] { text, chain });
  }
}

internal sealed class NumberedSection : KeyNode {

  private readonly int number;
  private readonly ValueNode serial;
  private readonly ValueNode version;
  private readonly ValueNode key;

  public override Asn1Parser Build() {
    // Each call wraps number in a new ValueNode and puts it first.
    return new CompositeNode(new KeyNode[] { new ValueNode(number), serial, version, key });
  }
}
