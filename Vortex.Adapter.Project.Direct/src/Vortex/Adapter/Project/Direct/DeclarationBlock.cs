/*
 * Wraps a PLC declaration item and builds its declaration text once, in the constructor. The text
 * is a bracketed header with the namespace and item name, plus a STRUCT, UNION or ALIAS tag for
 * those block types, then a newline and the raw declaration. The parameterless constructor leaves
 * the item, namespace and text unset.
 */
using System.Collections.Generic;
using System.Xml;
using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;
using Vortex.Adapter.Project.Xml.Tc3.Xml.PlcPous;
using Xml = Vortex.Adapter.Project.Xml;

namespace Vortex.Adapter.Project.Direct
{
    public class DeclarationBlock : Vortex.Adapter.Project.IDeclarationBlock
    {
        private string _declarationText;
        private readonly Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject.ITcPlcDeclaration Item;
        private readonly string @namespace;

        public DeclarationBlock(Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject.ITcPlcDeclaration item, string _namespace)
        {
            Item = item;
            @namespace = _namespace;
            // GetDeclaration reads both Item and the namespace, so they must be assigned before
            // this call.
            this.DeclarationText = GetDeclaration();
        }

        public DeclarationBlock()
        {
        }

        public string Name
        {
            get { return Item.Name; }
        }

        private string GetDeclaration()
        {
            if (Item.BlockType() == BlockTypeEnum.STRUCT)
            {
                // For namespace "A" and name "B", this yields "[NS : 'A' NAME : 'B'] [STRUCT]"
                // plus a newline and the declaration.
                return "[NS : '" + @namespace + "' NAME : '" + Name + "'] [STRUCT]\n" + Item.Declaration;
            }
            if (Item.BlockType() == BlockTypeEnum.UNION)
            {
                return "[NS : '" + @namespace + "' NAME : '" + Name + "'] [UNION]\n" + Item.Declaration;
            }
            if (Item.BlockType() == BlockTypeEnum.ALIAS)
            {
                return "[NS : '" + @namespace + "' NAME : '" + Name + "'] [ALIAS]\n" + Item.Declaration;
            }
            // Any other block type gets the header with no tag.
            return "[NS : '" + @namespace + "' NAME : '" + Name + "']\n" + Item.Declaration;
        }

        public string DeclarationText
        {
            get
            {
                return _declarationText;
            }
            internal set
            {
                _declarationText = value;
            }
        }

        public IEnumerable<string> MirrorFiles { get; set; }
    }
}
