/*
 * Contract for building an assembly tree from an AssemblyDocument and parsing one
 * InventorAssemblyHeader into an InventorAssembly.
 */
using Inventor;
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Interfaces
{
    public interface IAssembliesParser
    {
        IInventorAssembliesTree ConstructAssembliesTree(AssemblyDocument assemblyDocument, string rootFileName);

        InventorAssembly Parse(InventorAssemblyHeader assemblyHandler);
    }
}
