/*
 * Builds three static tables for elliptic-curve settings the first time the class is used.
 * EntryLookup maps each KeyNames curve key to its domain parameters, PrimaryLookup maps a decoded
 * name string to its key, and NameLookup maps the key back to that string. FindEntry reads
 * EntryLookup, which the static constructor has already filled, because C# runs it before any
 * static member is accessed.
 */
using System.Collections;

internal sealed class TypeLookupTables
{
  internal static readonly IDictionary PrimaryLookup;
  internal static readonly IDictionary EntryLookup;
  internal static readonly IDictionary NameLookup;

  /// <summary>
  /// The private constructor prevents instances, so the class is used only through its static
  /// members.
  /// </summary>
  private TypeLookupTables()
  {
  }

  static TypeLookupTables()
  {
    PrimaryLookup = DictionaryFactory.Create();
    EntryLookup = DictionaryFactory.Create();
    NameLookup = DictionaryFactory.Create();

    // Each block decodes the field modulus and group order and builds the curve from the modulus
    // and two more coefficients. It then makes the base point from a shared x value and a decoded
    // y, and stores the result under one key.
    BigNumber modulus = new BigNumber(StringDecoder.DecodeString("", 63241));
    BigNumber order = new BigNumber(StringDecoder.DecodeString("", 62147));
    EcKeyMaterial curve = new EcKeyMaterial(modulus, new BigNumber(StringDecoder.DecodeString("", 63625)), new BigNumber(StringDecoder.DecodeString("", 62276)));
    EcDomainParameters parameters = new EcDomainParameters(curve, curve.CreatePoint(BigNumber.DefaultGeneratorX, new BigNumber(StringDecoder.DecodeString("", 59598)), false), order);
    EntryLookup[KeyNames.CurveA] = parameters;

    modulus = new BigNumber(StringDecoder.DecodeString("", 63241));
    order = new BigNumber(StringDecoder.DecodeString("", 62147));
    curve = new EcKeyMaterial(modulus, new BigNumber(StringDecoder.DecodeString("", 63625)), new BigNumber(StringDecoder.DecodeString("", 62276)));
    parameters = new EcDomainParameters(curve, curve.CreatePoint(BigNumber.DefaultGeneratorX, new BigNumber(StringDecoder.DecodeString("", 59598)), false), order);
    // CurveD uses the same arguments as CurveA but gets its own parameter object.
    EntryLookup[KeyNames.CurveD] = parameters;

    modulus = new BigNumber(StringDecoder.DecodeString("", 60931));
    order = new BigNumber(StringDecoder.DecodeString("", 60468));
    curve = new EcKeyMaterial(modulus, new BigNumber(StringDecoder.DecodeString("", 62295)), new BigNumber(StringDecoder.DecodeString("", 59797)));
    parameters = new EcDomainParameters(curve, curve.CreatePoint(BigNumber.DefaultGeneratorX, new BigNumber(StringDecoder.DecodeString("", 61531)), false), order);
    EntryLookup[KeyNames.CurveB] = parameters;

    modulus = new BigNumber(StringDecoder.DecodeString("", 63638));
    order = new BigNumber(StringDecoder.DecodeString("", 60388));
    curve = new EcKeyMaterial(modulus, new BigNumber(StringDecoder.DecodeString("", 62280)), new BigNumber(StringDecoder.DecodeString("", 59635)));
    parameters = new EcDomainParameters(curve, curve.CreatePoint(BigNumber.AlternateGeneratorX, new BigNumber(StringDecoder.DecodeString("", 57921)), false), order);
    EntryLookup[KeyNames.CurveE] = parameters;

    modulus = new BigNumber(StringDecoder.DecodeString("", 63638));
    order = new BigNumber(StringDecoder.DecodeString("", 60388));
    curve = new EcKeyMaterial(modulus, new BigNumber(StringDecoder.DecodeString("", 62280)), new BigNumber(StringDecoder.DecodeString("", 59635)));
    parameters = new EcDomainParameters(curve, curve.CreatePoint(BigNumber.AlternateGeneratorX, new BigNumber(StringDecoder.DecodeString("", 57921)), false), order);
    // CurveC likewise repeats the CurveE arguments in a separate object.
    EntryLookup[KeyNames.CurveC] = parameters;

    // Names and keys pair one to one, so PrimaryLookup and NameLookup invert each other, and a new
    // curve needs an entry in all three tables.
    PrimaryLookup[StringDecoder.DecodeString("", 59126)] = KeyNames.CurveA;
    PrimaryLookup[StringDecoder.DecodeString("", 61505)] = KeyNames.CurveB;
    PrimaryLookup[StringDecoder.DecodeString("", 58630)] = KeyNames.CurveC;
    PrimaryLookup[StringDecoder.DecodeString("", 63674)] = KeyNames.CurveD;
    PrimaryLookup[StringDecoder.DecodeString("", 63547)] = KeyNames.CurveE;

    NameLookup[KeyNames.CurveA] = StringDecoder.DecodeString("", 59126);
    NameLookup[KeyNames.CurveB] = StringDecoder.DecodeString("", 61505);
    NameLookup[KeyNames.CurveC] = StringDecoder.DecodeString("", 58630);
    NameLookup[KeyNames.CurveD] = StringDecoder.DecodeString("", 63674);
    NameLookup[KeyNames.CurveE] = StringDecoder.DecodeString("", 63547);
  }

  /// <summary>
  /// The cast succeeds as long as EntryLookup holds only EcDomainParameters values, as the static
  /// constructor stores them.
  /// </summary>
  public static EcDomainParameters FindEntry(ChainNode key)
  {
    return (EcDomainParameters) EntryLookup[key];
  }
}
