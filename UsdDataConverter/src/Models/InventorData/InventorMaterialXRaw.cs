/*
 * Holds a material's name and data string as read, before InventorMaterialX adds a path to root.
 */
namespace UsdDataConverter.Models.InventorData
{
    public class InventorMaterialXRaw
    {
        public InventorMaterialXRaw(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public string Data { get; }
    }
}
