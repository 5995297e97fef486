// Stand-in for the Windows COM runtime pieces the code uses: the running object table, where a
// running shell (DTE) registers with its open solution, and the OLE message filter of the calling
// thread. No COM runs here; calls into the shell stand-in are direct, so the filter only keeps its
// registration state. The one shell that runs is stubs/XaeShell, with the solution named by the
// XAE_SOLUTION environment variable open.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE80;

/// <summary>Key of a running shell in the table: the solution it has open.</summary>
public class RunningObjectEntry
{
    public RunningObjectEntry(string solutionPath)
    {
        SolutionPath = solutionPath;
    }

    public string SolutionPath { get; }
}

public static class ROTAccess
{
    private static readonly Dictionary<RunningObjectEntry, DTE2> _table = RegisteredShells();

    /// <summary>The shell of XAE_SOLUTION, under its solution's full path; none without it. It leaves the table when it closes.</summary>
    private static Dictionary<RunningObjectEntry, DTE2> RegisteredShells()
    {
        var table = new Dictionary<RunningObjectEntry, DTE2>();
        var solution = Environment.GetEnvironmentVariable(XaeShell.Shell.SolutionVariable);
        if (!string.IsNullOrEmpty(solution))
        {
            var entry = new RunningObjectEntry(Path.GetFullPath(solution));
            table.Add(entry, XaeShell.Shell.Open(solution, () => _table.Remove(entry)));
        }
        return table;
    }

    /// <summary>Snapshot of the shells now running. Empty while no shell has registered.</summary>
    public static IDictionary<RunningObjectEntry, DTE2> GetRunningDTETable()
    {
        return new Dictionary<RunningObjectEntry, DTE2>(_table);
    }
}

public static class MessageFilter
{
    [ThreadStatic]
    private static bool _registered;

    public static bool IsRegistered => _registered;

    public static void Register()
    {
        _registered = true;
    }

    public static void Revoke()
    {
        _registered = false;
    }
}
