using System.Collections.Generic;
using Tc.Net.Vortex.Builder.Project.XMLImport.TcPlcObject;
using Vortex.Adapter.Project.Direct;

namespace Vortex.Adapter.Project.Xml.Dtos
{
    /// <summary>
    /// A PLC project as its XML files give it: the project file, the module description (.tmc)
    /// beside it, and the objects the project file lists, read by the direct path's file reader.
    /// </summary>
    public class TcPlcProject
    {
        private TcPlcProject()
        {
        }

        /// <summary>
        /// A listed object file that does not exist stops the load; tmcFilePath may be null.
        /// </summary>
        public static TcPlcProject Load(string projectPath, string tmcFilePath)
        {
            var source = ProjectSource.Create(projectPath).RetrieveSource();
            return new TcPlcProject()
            {
                ProjectPath = source.ProjectFileInfo.FullName,
                TmcFilePath = tmcFilePath,
                PlcObjects = source.PlcObjects,
                Duts = source.Duts,
                Gvls = source.Gvls,
                Pous = source.Pous,
            };
        }

        public string ProjectPath { get; private set; }
        public string TmcFilePath { get; private set; }
        public IEnumerable<TcPlcObject> PlcObjects { get; private set; }
        public IEnumerable<TcPlcObjectDut> Duts { get; private set; }
        public IEnumerable<TcPlcObjectGvl> Gvls { get; private set; }
        public IEnumerable<TcPlcObjectPou> Pous { get; private set; }
    }
}
