// Stand-in for TwinCAT's TCatSysManagerLib (the system manager automation interfaces). Not the
// maker's library: only the members this code calls, written from the callers. The XAE shell
// stand-in implements them.
using System.Collections;

namespace TCatSysManagerLib
{
    /// <summary>The system manager of one XAE project.</summary>
    public interface ITcSysManager
    {
        /// <summary>Item at a tree path such as "TIPC"; throws a COMException when there is none.</summary>
        ITcSmTreeItem LookupTreeItem(string bstrItem);

        /// <summary>The shell's project object (EnvDTE.Project) of this system manager.</summary>
        object VsProject { get; }
    }

    /// <summary>A node of the system manager tree; enumerates its children.</summary>
    public interface ITcSmTreeItem : IEnumerable
    {
        string Name { get; }
        string PathName { get; }
        ITcTreeItemCollection ChildItems { get; }
        ITcSysManager SystemManager { get; }

        /// <summary>Child by name; throws a COMException when there is none.</summary>
        ITcSmTreeItem LookupChild(string bstrName);
    }

    public interface ITcSmTreeItem7 : ITcSmTreeItem
    {
    }

    public interface ITcTreeItemCollection : IEnumerable
    {
    }

    /// <summary>The IEC (PLC) project node.</summary>
    public interface ITcPlcIECProject2
    {
        bool CheckAllObjects();
        void SaveAsLibrary(string bstrLibraryPath, bool bInstall);
    }

    /// <summary>The "References" node of a PLC project.</summary>
    public interface ITcPlcLibraryManager
    {
        ITcPlcLibRepositories Repositories { get; }
        ITcPlcReferences References { get; }
        void InstallLibrary(string bstrRepositoryName, string bstrLibPath, bool bOverwrite);
        void RemoveReference(string bstrLibName, string bstrVersion = "", string bstrCompany = "");
        void AddPlaceholder(string bstrPlaceholderName, string bstrDefaultLibName, string bstrDefaultVersion, string bstrDefaultDistributor);
    }

    public interface ITcPlcLibRepositories : IEnumerable
    {
        int Count { get; }
        ITcPlcLibRepository this[int index] { get; }
    }

    /// <summary>The libraries and placeholders a PLC project references.</summary>
    public interface ITcPlcReferences : IEnumerable
    {
        int Count { get; }
        ITcPlcLibRef this[int index] { get; }
    }

    public interface ITcPlcLibRef
    {
        string Name { get; }
    }

    /// <summary>A library repository: its name and its folder on disk.</summary>
    public interface ITcPlcLibRepository
    {
        string Name { get; }
        string Folder { get; }
    }
}
