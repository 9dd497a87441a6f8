/*
 * Read-only view of assembly headers looked up by identifier, with a root, a size, a membership
 * test, a list sorted by depth, and Clear to empty it.
 */
using System.Collections.Generic;
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Interfaces
{
    public interface IInventorAssembliesTree
    {
        int TreeSize { get; }

        InventorAssemblyHeader Root { get; }

        InventorAssemblyHeader this[InventorAssemblyIdentifier identifier] { get; }

        bool IsContains(InventorAssemblyIdentifier identifier);

        IReadOnlyList<InventorAssemblyHeader> GetSortedNodesByDepth();

        void Clear();
    }
}
