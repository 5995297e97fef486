/// <summary>
/// Holds a set of shared ChainNode values that are built once, when the class is first used, from
/// strings returned by StringDecoder.DecodeString with a per-field number. Token01 is built first.
/// Token02 through Token32 each wrap Token01's text followed by their own returned string, so all
/// 31 share Token01's text as a common prefix. Token33 and Token34 reuse nodes held by LiteralPool
/// instead of building new ones. The class is abstract and has only a protected constructor, so
/// callers reach its values through the static fields alone.
/// </summary>
internal abstract class StringTokens
	{
		/// <summary>
		/// This must stay the first initializer. Static field initializers run in textual order, so
		/// each later field reads Token01 after it has been assigned. If it were moved below them,
		/// those fields would see null and keep only their own suffix.
		/// </summary>
		public static readonly ChainNode Token01 = new ChainNode(StringDecoder.DecodeString("", 60651));
		/// <summary>
		/// If Token01 were null here, the conditional yields null, and C# string concatenation
		/// treats null as empty. The node would then hold only this field's own returned string
		/// rather than throwing.
		/// </summary>
		public static readonly ChainNode Token02 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 63530));
		public static readonly ChainNode Token03 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 57908));
		public static readonly ChainNode Token04 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 61370));
		public static readonly ChainNode Token05 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 61349));
		public static readonly ChainNode Token06 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 63006));
		public static readonly ChainNode Token07 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60938));
		public static readonly ChainNode Token08 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 63660));
		public static readonly ChainNode Token09 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60060));
		public static readonly ChainNode Token10 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60597));
		public static readonly ChainNode Token11 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 58640));
		public static readonly ChainNode Token12 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 59521));
		public static readonly ChainNode Token13 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 61151));
		public static readonly ChainNode Token14 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60695));
		public static readonly ChainNode Token15 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62565));
		public static readonly ChainNode Token16 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 57510));
		public static readonly ChainNode Token17 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 61035));
		public static readonly ChainNode Token18 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60526));
		public static readonly ChainNode Token19 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62439));
		public static readonly ChainNode Token20 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 59972));
		public static readonly ChainNode Token21 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62764));
		public static readonly ChainNode Token22 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 58286));
		public static readonly ChainNode Token23 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 59243));
		public static readonly ChainNode Token24 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62597));
		public static readonly ChainNode Token25 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 59695));
		public static readonly ChainNode Token26 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62169));
		public static readonly ChainNode Token27 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 60693));
		public static readonly ChainNode Token28 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 57360));
		public static readonly ChainNode Token29 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 62335));
		public static readonly ChainNode Token30 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 58470));
		public static readonly ChainNode Token31 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 59308));
		public static readonly ChainNode Token32 = new ChainNode((Token01 == null ? null : Token01.ToString()) + StringDecoder.DecodeString("", 63236));
		/// <summary>
		/// These two fields share the LiteralPool instances by reference instead of creating new
		/// nodes. They hold whatever those LiteralPool fields contain at the moment this class is
		/// initialized.
		/// </summary>
		public static readonly ChainNode Token33 = LiteralPool.Fragment36;
		public static readonly ChainNode Token34 = LiteralPool.Fragment42;

		/// <summary>
		/// The constructor is protected and empty, so the abstract class cannot be created directly
		/// and gives derived classes no setup.
		/// </summary>
		protected StringTokens()
		{
		}
	}

/// <summary>
/// Holds four more ChainNode values, each built from a single string returned by
/// StringDecoder.DecodeString with its own number. They have no shared prefix and do not depend on
/// other fields.
/// </summary>
internal abstract class ConstantValues
	{
		/// <summary>
		/// The constructor's position above the fields has no effect on their order: static
		/// initializers run in textual order regardless of where constructors sit.
		/// </summary>
		protected ConstantValues()
		{
		}

		/// <summary>
		/// None of these four reads another field, so reordering them changes no value.
		/// </summary>
		public static readonly ChainNode Value01 = new ChainNode(StringDecoder.DecodeString("", 63712));
		public static readonly ChainNode Value02 = new ChainNode(StringDecoder.DecodeString("", 60618));
		public static readonly ChainNode Value03 = new ChainNode(StringDecoder.DecodeString("", 57433));
		public static readonly ChainNode Value04 = new ChainNode(StringDecoder.DecodeString("", 59096));
	}
