/// <summary>
/// Builds a fixed tree of ChainNode values when the type is initialized. Each node is built from
/// text that StringDecoder.DecodeString returns for an empty first argument and a numeric second
/// argument. Segment01 is the root, and every other field joins an earlier segment's ToString()
/// text with its own decoded suffix. C# runs these static initializers in textual order, so each
/// parent must stay declared above its children.
/// </summary>
internal sealed class ChainedSegments { public static readonly ChainNode Segment01 = new ChainNode(StringDecoder.DecodeString("", 59630));
    /// <summary>
    /// Segment02 to Segment05, Segment09 and Segment12 extend Segment01 directly. A null parent
    /// makes the conditional yield null, which concatenation treats as empty, so only the suffix
    /// would remain. Moving a child above its parent leads to exactly that case without any error,
    /// because the parent field is still unassigned then.
    /// </summary>
    public static readonly ChainNode Segment02 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 63607));
    public static readonly ChainNode Segment03 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 61474));
    public static readonly ChainNode Segment04 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 62240));
    public static readonly ChainNode Segment05 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 57547));
    /// <summary>
    /// Segment06 to Segment08 form a branch under Segment05.
    /// </summary>
    public static readonly ChainNode Segment06 = new ChainNode((Segment05 != null ? Segment05.ToString() : null) + StringDecoder.DecodeString("", 59208));
    public static readonly ChainNode Segment07 = new ChainNode((Segment05 != null ? Segment05.ToString() : null) + StringDecoder.DecodeString("", 58837));
    public static readonly ChainNode Segment08 = new ChainNode((Segment05 != null ? Segment05.ToString() : null) + StringDecoder.DecodeString("", 62095));
    /// <summary>
    /// Segment10 and Segment11 form a branch under Segment09.
    /// </summary>
    public static readonly ChainNode Segment09 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 58069));
    /// <summary>
    /// Segment11 passes the same arguments as Segment06 and Segment16, so the three differ only in
    /// their parent prefix if the decoder returns equal text for equal inputs.
    /// </summary>
    public static readonly ChainNode Segment10 = new ChainNode((Segment09 != null ? Segment09.ToString() : null) + StringDecoder.DecodeString("", 57379));
    public static readonly ChainNode Segment11 = new ChainNode((Segment09 != null ? Segment09.ToString() : null) + StringDecoder.DecodeString("", 59208));
    public static readonly ChainNode Segment12 = new ChainNode((Segment01 != null ? Segment01.ToString() : null) + StringDecoder.DecodeString("", 61497));
    /// <summary>
    /// Segment12, Segment13 and Segment14 form a straight chain, each appending one suffix to the
    /// previous one.
    /// </summary>
    public static readonly ChainNode Segment13 = new ChainNode((Segment12 != null ? Segment12.ToString() : null) + StringDecoder.DecodeString("", 57379));
    /// <summary>
    /// Segment15 through Segment28, fourteen fields, all extend Segment14.
    /// </summary>
    public static readonly ChainNode Segment14 = new ChainNode((Segment13 != null ? Segment13.ToString() : null) + StringDecoder.DecodeString("", 57379));
    public static readonly ChainNode Segment15 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 57379));
    public static readonly ChainNode Segment16 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 59208));
    public static readonly ChainNode Segment17 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58837));
    public static readonly ChainNode Segment18 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 62095));
    public static readonly ChainNode Segment19 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58638));
    public static readonly ChainNode Segment20 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 62955));
    public static readonly ChainNode Segment21 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 62431));
    public static readonly ChainNode Segment22 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 61295));
    public static readonly ChainNode Segment23 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58747));
    public static readonly ChainNode Segment24 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58534));
    public static readonly ChainNode Segment25 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58285));
    public static readonly ChainNode Segment26 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 58776));
    public static readonly ChainNode Segment27 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 59463));
    public static readonly ChainNode Segment28 = new ChainNode((Segment14 != null ? Segment14.ToString() : null) + StringDecoder.DecodeString("", 60442));

    /// <summary>
    /// The private constructor blocks instances, so callers reach the segments only through the
    /// static fields.
    /// </summary>
    private ChainedSegments()
    {
    }
}
