/*
 * Maps PLC object XML files onto classes for XmlSerializer and classifies their declarations. The
 * root's Item takes the type named by whichever child element is present, so a POU file
 * deserializes to TcPlcObjectPou and a DUT file to TcPlcObjectDut. POU, DUT and GVL each get their
 * BlockType by calling DeclarationKind.DetermineBlockType on themselves, and that method reads
 * only the start of the Declaration text. ImplementationType turns an ST body into a string for
 * the POU's ITcPlcImplementation view.
 */
namespace Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject {
    using System.Text.RegularExpressions;

    /// <summary>
    /// Root of a .TcPOU, .TcDUT, .TcGVL (and the other PLC object) file; Item is the one object it
    /// holds.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class TcPlcObject {

        /// <summary>
        /// The element name that is present decides the runtime type of Item, so a consumer has to
        /// type-test Item to know which object the file holds.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("DUT", typeof(TcPlcObjectDut))]
        [System.Xml.Serialization.XmlElementAttribute("GVL", typeof(TcPlcObjectGvl))]
        [System.Xml.Serialization.XmlElementAttribute("POU", typeof(TcPlcObjectPou))]
        [System.Xml.Serialization.XmlElementAttribute("Task", typeof(TcPlcObjectTask))]
        [System.Xml.Serialization.XmlElementAttribute("TextList", typeof(TcPlcObjectTextList))]
        [System.Xml.Serialization.XmlElementAttribute("Visu", typeof(TcPlcObjectVisu))]
        [System.Xml.Serialization.XmlElementAttribute("VisuManager", typeof(TcPlcObjectVisuManager))]
        public object Item { get; set; }
    }

    /// <summary>
    /// A body; Item is the structured text of an ST body (null for the graphical languages).
    /// </summary>
    [System.SerializableAttribute()]
    public class ImplementationType {

        [System.Xml.Serialization.XmlElementAttribute("ST", typeof(string))]
        public object Item { get; set; }

        public override string ToString() {
            // The null-conditional makes a missing ST element give null rather than throw.
            return Item?.ToString();
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcPlcObjectPou : ITcPlcImplementation {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public string Declaration { get; set; }

        public ImplementationType Implementation { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Method")]
        public TcPlcObjectPouMethod[] Method { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Property")]
        public PropertyType[] Property { get; set; }

        /// <summary>
        /// Explicit implementation, so the interface sees the body as text while the class keeps
        /// the typed Implementation; it is null when there is no body or no ST.
        /// </summary>
        string ITcPlcImplementation.Implementation => Implementation?.ToString();

        public BlockTypeEnum BlockType() {
            return this.DetermineBlockType();
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcPlcObjectPouMethod {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public string Declaration { get; set; }

        public ImplementationType Implementation { get; set; }
    }

    [System.SerializableAttribute()]
    public class PropertyType {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public string Declaration { get; set; }

        public PropertyAccessorType Get { get; set; }

        public PropertyAccessorType Set { get; set; }
    }

    /// <summary>
    /// The Get or Set of a property; Implementation gives its ST text where it is put into a string.
    /// </summary>
    [System.SerializableAttribute()]
    public class PropertyAccessorType {

        public ImplementationType Implementation { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcPlcObjectDut : ITcPlcDeclaration {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public string Declaration { get; set; }

        public BlockTypeEnum BlockType() {
            return this.DetermineBlockType();
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class TcPlcObjectGvl : ITcPlcDeclaration {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name { get; set; }

        public string Declaration { get; set; }

        public BlockTypeEnum BlockType() {
            return this.DetermineBlockType();
        }
    }

    /// <summary>
    /// Reads the kind of a block from its declaration text: the first keyword after comments and
    /// pragmas (PROGRAM, FUNCTION_BLOCK, FUNCTION), or for TYPE what follows its colon (STRUCT,
    /// UNION, "(" for ENUM, any other type for ALIAS). Anything else is UNKNOWN.
    /// </summary>
    public static class DeclarationKind {

        private static readonly Regex Noise = new Regex(@"\(\*.*?\*\)|//[^\n]*|\{[^}]*\}", RegexOptions.Singleline);
        /// <summary>
        /// Without Multiline, ^ is the start of the whole text, so only the first keyword counts.
        /// \b keeps FUNCTION from matching inside FUNCTION_BLOCK, since "_" is a word character.
        /// </summary>
        private static readonly Regex Pou = new Regex(@"^\s*(PROGRAM|FUNCTION_BLOCK|FUNCTION)\b", RegexOptions.IgnoreCase);
        /// <summary>
        /// The group is optional, so any TYPE with a colon matches: "TYPE E_Mode : (Off, On);"
        /// captures "(" for ENUM, while "TYPE T_Name : STRING(20);" captures nothing and falls to
        /// ALIAS.
        /// </summary>
        private static readonly Regex Type = new Regex(@"^\s*TYPE\b[^:]*:\s*(STRUCT\b|UNION\b|\()?", RegexOptions.IgnoreCase);

        public static BlockTypeEnum DetermineBlockType(this ITcPlcDeclaration item) {
            // A null declaration is read as empty text and ends as UNKNOWN.
            var text = Noise.Replace(item.Declaration ?? string.Empty, " ");

            var pou = Pou.Match(text);
            if (pou.Success) {
                // IgnoreCase lets "function_block" match, so the keyword is uppercased before the
                // switch.
                switch (pou.Groups[1].Value.ToUpperInvariant()) {
                    case "PROGRAM": return BlockTypeEnum.PROGRAM;
                    case "FUNCTION_BLOCK": return BlockTypeEnum.FUNCTION_BLOCK;
                    default: return BlockTypeEnum.FUNCTION;
                }
            }

            // Tried only after the POU keywords fail, so the result is either a POU kind or a TYPE
            // kind, never both.
            var type = Type.Match(text);
            if (type.Success) {
                switch (type.Groups[1].Value.ToUpperInvariant()) {
                    case "STRUCT": return BlockTypeEnum.STRUCT;
                    case "UNION": return BlockTypeEnum.UNION;
                    case "(": return BlockTypeEnum.ENUM;
                    default: return BlockTypeEnum.ALIAS;
                }
            }

            // For example, a GVL whose text starts with VAR_GLOBAL matches neither pattern.
            return BlockTypeEnum.UNKNOWN;
        }
    }
}
