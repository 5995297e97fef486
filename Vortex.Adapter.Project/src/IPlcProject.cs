/*
 * Contract for a PLC project as the adapter sees it: a name, a namespace and an output directory,
 * its blocks grouped by kind, its referenced controller libraries and external projects. It also
 * declares the operations that inject external projects, generate connector and localization
 * output from an OutputProjectConfig, build output, install libraries and produce a controller
 * library.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project
{
    public interface IPlcProject
    {
        string TwinProjectsOutputDir { get; }
        string Name { get; }
        string Namespace { get; }

        IEnumerable<IDeclarationBlock> GlobalVariableTables { get; }
        IEnumerable<IDeclarationBlock> StructBlocks { get; }
        IEnumerable<IDeclarationBlock> EnumBlocks { get; }
        IEnumerable<IImplementationBlock> ProgramBlocks { get; }
        IEnumerable<IImplementationBlock> FunctionBlocks { get; }
        IEnumerable<IDeclarationBlock> DeclarationBlocks { get; }
        IEnumerable<IDeclarationBlock> UnionBlocks { get; }
        IEnumerable<IDeclarationBlock> AliasBlocks { get; }

        IEnumerable<ControllerLibrary> References { get; }


        IEnumerable<IPlcProject> ExternalProjects { get; }

        
        void InjectExternalProjects(IEnumerable<IPlcProject> externalProjects);

        void AddOrUpdateConnectorProject(OutputProjectConfig config);

        /// <summary>
        /// Each localizable entry pairs a translation with its resource name and its language code.
        /// </summary>
        void GenerateLocalizationResources(OutputProjectConfig config, List<(string translation, string name, string langCode)> localizables);

        void BuildOutputProject();

        void InstallProjectLibraries();

        void GenerateControllerLibraryFromProject();
    }
}
