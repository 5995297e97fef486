namespace Vortex.Adapter.Project.Direct.Tc3Xml
{
    using System.Xml.Serialization;

    /// <summary>
    /// Root of an XAE project file (.tsproj, .tspproj); only the PLC project entries are read.
    /// </summary>
    [XmlRoot("TcSmProject", Namespace = "", IsNullable = false)]
    public class TcSmProject
    {
        public TcSmProjectProject Project { get; set; }
    }

    public class TcSmProjectProject
    {
        [XmlArray("Plc")]
        [XmlArrayItem("Project")]
        public TcSmProjectProjectProject[] Plc { get; set; }
    }

    /// <summary>
    /// A PLC project entry. PrjFilePath and TmcFilePath are relative to the XAE project folder; an
    /// independent (detached) project has none and names its _Config\PLC file in File instead.
    /// </summary>
    public class TcSmProjectProjectProject
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string PrjFilePath { get; set; }

        [XmlAttribute]
        public string TmcFilePath { get; set; }

        [XmlAttribute]
        public string File { get; set; }
    }
}
