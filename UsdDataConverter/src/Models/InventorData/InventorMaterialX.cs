/*
 * Holds a MaterialX material's name, its data text and a path to root; it is built from an
 * InventorMaterialXRaw or from plain strings.
 */
namespace UsdDataConverter.Models.InventorData
{
    public class InventorMaterialX
    {
        public InventorMaterialX(InventorMaterialXRaw rawInventorMaterial, string pathToRoot)
        {
            Name = rawInventorMaterial.Name;
            MaterialData = rawInventorMaterial.Data;
            // A null or empty pathToRoot becomes ".", the same in both constructors.
            PathToRoot = !string.IsNullOrEmpty(pathToRoot) ? pathToRoot : ".";
        }

        public InventorMaterialX(string name, string materialData, string pathToRoot)
        {
            Name = name;
            MaterialData = materialData;
            PathToRoot = !string.IsNullOrEmpty(pathToRoot) ? pathToRoot : ".";
        }

        public string PathToRoot { get; }
        public string Name { get; }
        public string MaterialData { get; }
    }
}
