/*
 * Contract for an opened solution: its path and PLC projects, plus operations to close it, update
 * library version info, compile libraries, build connector projects and report library version
 * info.
 */
using System;
using System.Collections.Generic;

namespace Vortex.Adapter.Project
{
    public interface ISolution
    {

        string SolutionPath { get; }
        
        IEnumerable<IPlcProject> PlcProjectsList { get; }

        void CloseSolution();

        void UpdateLibraryVersionInfo(IEnumerable<Tuple<string, string, string>> controllerlibraries);
        void CompileLibraries();
        void BuildConnectorProjects();
        IEnumerable<Tuple<string, string, string>> GetLibrariesVersionInfoForLateUpdate();
    }
}
