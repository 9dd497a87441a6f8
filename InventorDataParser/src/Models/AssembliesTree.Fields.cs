using System.Collections.Generic;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Models
{
    internal partial class AssembliesTree
    {
        /// <summary>Header of the root assembly, set by Construct.</summary>
        private InventorAssemblyHeader _root;

        /// <summary>One header per assembly document met in the tree, keyed by its identifier.</summary>
        private readonly Dictionary<InventorAssemblyIdentifier, InventorAssemblyHeader> _assemblyNodes;
    }
}
