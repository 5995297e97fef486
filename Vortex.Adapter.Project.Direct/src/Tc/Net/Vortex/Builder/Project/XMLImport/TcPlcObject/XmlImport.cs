namespace Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject
{
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        Binary,
        
        ObjectProperties,
        
        Xml,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType1 {
        
        Binary,
        
        ObjectProperties,
        
        Xml,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType2 {
        
        Binary,
        
        ObjectProperties,
        
        Xml,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType3 {
        
        Binary,
        
        ObjectProperties,
        
        Xml,
    }

    public enum BlockTypeEnum {
        STRUCT,
        ENUM,
        UNION,
        ALIAS,
        FUNCTION_BLOCK,
        PROGRAM,
        FUNCTION,
        UNKNOWN,
    }
    
    public interface ITcPlcDeclaration
    {
        String Name { get; }
        String Declaration { get; }
        BlockTypeEnum BlockType();
    }

    public interface ITcPlcImplementation:ITcPlcDeclaration
    {
        String Implementation { get; }
        TcPlcObjectPouMethod[] Method { get; }
        PropertyType[] Property { get; }
    }

}
