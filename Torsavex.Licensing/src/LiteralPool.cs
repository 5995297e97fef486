/// <summary>
/// Builds a fixed set of 58 ChainNode values once, each from text returned by
/// StringDecoder.DecodeString, and exposes them as public static read-only fields. Some values
/// stand alone. Others append a newly decoded piece to the ToString() text of an earlier field, so
/// the fields form prefix groups rooted at Fragment08, Fragment13, Fragment45 and Fragment50. The
/// class is abstract and has no instance members, so callers reach the values only through the type
/// name. All the work happens in the static constructor, and its assignment order lets each derived
/// field read a base that is already set.
/// </summary>
internal abstract class LiteralPool
{
	/// <summary>
	/// Because the type declares an explicit static constructor, the runtime runs it once, on the
	/// first access to any Fragment field, and every field is set before that access returns. If
	/// DecodeString throws here, the type fails to initialize and later accesses raise
	/// TypeInitializationException.
	/// </summary>
	static LiteralPool()
	{
		// Fragment01 through Fragment08 stand alone. Each wraps only the result of one
		// DecodeString call, which receives the encoded text and an integer.
		Fragment01 = new ChainNode(StringDecoder.DecodeString("͛ҍШҙάσ۟ݭ܏ݽߌण൫घ઺न჉᎑Ꮍᔏ᳅ᯛἳㅱ", 62322));
		Fragment02 = new ChainNode(StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓌᳮᯛΤℏ⍱㾓㏧槦⭍㴇", 60769));
		Fragment03 = new ChainNode(StringDecoder.DecodeString("͛ҍЗϬ۟ݭ܏ݽࠌण൫घ઺नᄉ᎜Ꭽᓉᳮᯛflᩫ", 60119));
		Fragment04 = new ChainNode(StringDecoder.DecodeString("͛ҍЖ϶۟ݭ܏ݽࠌण൫घ઺नᄉᎴ᎑ᒉᳮᯛ℥Ⳇ", 60330));
		Fragment05 = new ChainNode(StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎲᑀᳮᯛdἻ⃽㾼_⍲檞囅稱૆", 60024));
		Fragment06 = new ChainNode(StringDecoder.DecodeString("͛ҍ֙ϼ۟ݭ܏ݽࠌण൫घ઺नᄉ᎘Ꭺᓏᲅᯛṳ❡", 62645));
		Fragment07 = new ChainNode(StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎃᎸᓏᳮᯛىἻ⃽㿱N", 60290));
		Fragment08 = new ChainNode(StringDecoder.DecodeString("͛ҍЗ϶۟ݭ܏ݽࠌण൫घ઺नᄉᎇ᎛Ꮜᳮᯛ⃂㴄㮆㓛", 59853));
		// Fragment09 through Fragment12 share Fragment08 as a prefix: each passes
		// Fragment08.ToString() followed by its own decoded piece. Fragment08 must be assigned
		// above this line. If it came later, the field would still be null, ?. would yield null,
		// and string concatenation would treat that as empty, silently dropping the prefix.
		Fragment09 = new ChainNode(Fragment08?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓏᳮᯛ᷄㼸", 59781));
		Fragment10 = new ChainNode(Fragment08?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓏᳮᯛᷗ㻭", 60045));
		Fragment11 = new ChainNode(Fragment08?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓏᳮᯛ᷄ⱅ⃼㰲Ӈܦᖈᘟᶠᙄ", 60664));
		Fragment12 = new ChainNode(Fragment08?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓏᳮᯛᷖ㸯㫻楔", 57756));
		// Fragment13 stands alone and roots two levels. Fragment14 and Fragment35 both extend it,
		// and each of those is the prefix for its own group below.
		Fragment13 = new ChainNode(StringDecoder.DecodeString("͛ҍҡϺ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎭᒍᳮᯛ᷄↭㓇ᕏټᇟ", 60116));
		// Fragment14 appends one decoded piece to Fragment13's text. Fragment15 through Fragment34
		// all start from Fragment14, so any change to Fragment13 reaches every one of them.
		Fragment14 = new ChainNode(Fragment13?.ToString() + StringDecoder.DecodeString("", 59285));
		Fragment15 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 59781));
		Fragment16 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60045));
		Fragment17 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60664));
		Fragment18 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 57756));
		Fragment19 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 58287));
		Fragment20 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 58305));
		Fragment21 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 58195));
		Fragment22 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60218));
		Fragment23 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 62148));
		Fragment24 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 63728));
		Fragment25 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 59874));
		Fragment26 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60473));
		Fragment27 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60875));
		Fragment28 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 62825));
		Fragment29 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 62745));
		Fragment30 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60253));
		Fragment31 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 62712));
		Fragment32 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 59955));
		Fragment33 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 60646));
		Fragment34 = new ChainNode(Fragment14?.ToString() + StringDecoder.DecodeString("", 57344));
		// Fragment35 is a second child of Fragment13, alongside Fragment14, and Fragment36 through
		// Fragment42 use it as their shared prefix.
		Fragment35 = new ChainNode(Fragment13?.ToString() + StringDecoder.DecodeString("", 59781));
		Fragment36 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 59781));
		Fragment37 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 60045));
		Fragment38 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 60664));
		Fragment39 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 57756));
		Fragment40 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 58287));
		Fragment41 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 58305));
		Fragment42 = new ChainNode(Fragment35?.ToString() + StringDecoder.DecodeString("", 58195));
		// Fragment43, Fragment44 and Fragment45 stand alone, and Fragment45 then prefixes
		// Fragment46 through Fragment48.
		Fragment43 = new ChainNode(StringDecoder.DecodeString("", 61584));
		Fragment44 = new ChainNode(StringDecoder.DecodeString("", 60302));
		Fragment45 = new ChainNode(StringDecoder.DecodeString("", 61154));
		Fragment46 = new ChainNode(Fragment45?.ToString() + StringDecoder.DecodeString("", 60045));
		Fragment47 = new ChainNode(Fragment45?.ToString() + StringDecoder.DecodeString("", 60664));
		Fragment48 = new ChainNode(Fragment45?.ToString() + StringDecoder.DecodeString("", 60253));
		// Fragment49 and Fragment50 stand alone, and Fragment50 prefixes every field from
		// Fragment51 to Fragment58, the last group.
		Fragment49 = new ChainNode(StringDecoder.DecodeString("", 57489));
		Fragment50 = new ChainNode(StringDecoder.DecodeString("", 57393));
		Fragment51 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("", 59781));
		Fragment52 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("", 60045));
		Fragment53 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("", 60664));
		Fragment54 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("", 57756));
		Fragment55 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓵᳱᯛѱᙶࡹᶞޏϞܯᶦ♴㬠⧎仅ä誮", 58287));
		Fragment56 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓝᳱᯛ", 58305));
		Fragment57 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("͛ҍЗϼ۟ݭ܏ݽࠌण൫घ઺नᄉᎆᎰᓵᳱᯛΤℏ❻⺳椉參", 58195));
		// This is the last assignment. Any new field derived from another must come after its base
		// in this sequence, or its prefix is lost as described above.
		Fragment58 = new ChainNode(Fragment50?.ToString() + StringDecoder.DecodeString("", 60218));
	}

	/// <summary>
	/// Readonly static fields can be assigned only in the static constructor, so each value is
	/// fixed for as long as the type is loaded once initialization completes.
	/// </summary>
	public static readonly ChainNode Fragment01;

	public static readonly ChainNode Fragment02;

	public static readonly ChainNode Fragment03;

	public static readonly ChainNode Fragment04;

	public static readonly ChainNode Fragment05;

	public static readonly ChainNode Fragment06;

	public static readonly ChainNode Fragment07;

	public static readonly ChainNode Fragment08;

	/// <summary>
	/// Fragment09 holds Fragment08's text plus its own suffix. Fragment10 through Fragment12 reuse
	/// the same Fragment08 prefix.
	/// </summary>
	public static readonly ChainNode Fragment09;

	public static readonly ChainNode Fragment10;

	public static readonly ChainNode Fragment11;

	public static readonly ChainNode Fragment12;

	public static readonly ChainNode Fragment13;

	/// <summary>
	/// Fragment14 is read by twenty later assignments, Fragment15 through Fragment34.
	/// </summary>
	public static readonly ChainNode Fragment14;

	public static readonly ChainNode Fragment15;

	public static readonly ChainNode Fragment16;

	public static readonly ChainNode Fragment17;

	public static readonly ChainNode Fragment18;

	public static readonly ChainNode Fragment19;

	public static readonly ChainNode Fragment20;

	public static readonly ChainNode Fragment21;

	public static readonly ChainNode Fragment22;

	public static readonly ChainNode Fragment23;

	public static readonly ChainNode Fragment24;

	public static readonly ChainNode Fragment25;

	public static readonly ChainNode Fragment26;

	public static readonly ChainNode Fragment27;

	public static readonly ChainNode Fragment28;

	public static readonly ChainNode Fragment29;

	public static readonly ChainNode Fragment30;

	public static readonly ChainNode Fragment31;

	public static readonly ChainNode Fragment32;

	public static readonly ChainNode Fragment33;

	public static readonly ChainNode Fragment34;

	/// <summary>
	/// Fragment35 is the base for the seven fields Fragment36 through Fragment42.
	/// </summary>
	public static readonly ChainNode Fragment35;

	public static readonly ChainNode Fragment36;

	public static readonly ChainNode Fragment37;

	public static readonly ChainNode Fragment38;

	public static readonly ChainNode Fragment39;

	public static readonly ChainNode Fragment40;

	public static readonly ChainNode Fragment41;

	public static readonly ChainNode Fragment42;

	public static readonly ChainNode Fragment43;

	public static readonly ChainNode Fragment44;

	/// <summary>
	/// Fragment45 is the base for the three fields Fragment46 through Fragment48.
	/// </summary>
	public static readonly ChainNode Fragment45;

	public static readonly ChainNode Fragment46;

	public static readonly ChainNode Fragment47;

	public static readonly ChainNode Fragment48;

	public static readonly ChainNode Fragment49;

	/// <summary>
	/// Fragment50 is the base for the eight fields Fragment51 through Fragment58.
	/// </summary>
	public static readonly ChainNode Fragment50;

	public static readonly ChainNode Fragment51;

	public static readonly ChainNode Fragment52;

	public static readonly ChainNode Fragment53;

	public static readonly ChainNode Fragment54;

	public static readonly ChainNode Fragment55;

	public static readonly ChainNode Fragment56;

	public static readonly ChainNode Fragment57;

	/// <summary>
	/// Fragment58 is the final field and, like the rest of its group, begins with Fragment50's
	/// text.
	/// </summary>
	public static readonly ChainNode Fragment58;
}
