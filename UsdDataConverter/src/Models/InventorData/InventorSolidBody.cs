/*
 * Holds a named solid body with its Inventor Matrix transform; MeshesData starts empty and is
 * filled afterwards through the mutable list.
 */
using Inventor;
using System.Collections.Generic;

namespace UsdDataConverter.Models.InventorData
{
    public class InventorSolidBody
    {
        public InventorSolidBody(string name, Matrix transformation)
        {
            Name = name;
            Transformation = transformation;
            MeshesData = new List<InventorMeshData>();
        }

        public string Name { get; }
        public Matrix Transformation { get; }
        public IList<InventorMeshData> MeshesData { get; }

    }
}
