/*
 * Plain data holder describing a controller library: where its metadata and library files are, its
 * naming and version fields, its localization folder, and how it relates to the solution or a
 * backing PLC project.
 */
using System;

namespace Vortex.Adapter.Project
{
    public class ControllerLibrary
    {
        /// <summary>
        /// Company starts with this value and keeps it until a caller assigns another through the
        /// Company setter.
        /// </summary>
        private string _company = "Vortex.Library";
        public string MetaPath { get; set; }
        public string ControllerLibraryFile { get; set; }

        public string LibraryName { get; set; }
        public string Title { get; set; }
        public string Placeholder { get; set; }
        public string Version { get; set; }
        public string Company
        {
            get { return _company; }
            set { _company = value; }
        }
        public string LocalizationFolder { get; set; }
        public bool IsProjectReference { get; set; }

        public IPlcProject PseudoProject { get; set; }
        public bool IsPartOfSolution { get; set; }
    }
}
