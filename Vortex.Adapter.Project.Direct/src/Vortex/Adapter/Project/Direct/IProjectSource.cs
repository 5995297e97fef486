/*
 * Describes a PLC project source: its name and namespace, and its blocks by kind. Alias, enum,
 * struct, union and global variable tables are declaration blocks, and function blocks and
 * programs are implementation blocks. Getters give version, company, placeholder and title info.
 */
using System.Collections.Generic;

namespace Vortex.Adapter.Project.Direct
{
    public interface IProjectSource
    {
        IEnumerable<IDeclarationBlock> AliasBlocks { get; }
        IEnumerable<IDeclarationBlock> EnumBlocks { get; }
        IEnumerable<IImplementationBlock> FunctionBlocks { get; }
        IEnumerable<IDeclarationBlock> GlobalVariableTables { get; }
        string Name { get; }
        string Namespace { get; }
        IEnumerable<IImplementationBlock> ProgramBlocks { get; }
        IEnumerable<IDeclarationBlock> StructBlocks { get; }
        IEnumerable<IDeclarationBlock> UnionBlocks { get; }
        string GetPlcProjectVersionInfo();
        string GetPlcCompanyInfo();
        string GetPlcPlaceholderInfo();
        string GetPlcTitleInfo();
    }
}
