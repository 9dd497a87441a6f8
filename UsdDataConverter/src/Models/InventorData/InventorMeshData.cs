using Inventor;

namespace UsdDataConverter.Models.InventorData
{
    /// <summary>
    /// Represents mesh information from Inventor document.
    /// It could be represent whole mesh or part, because Inventor could midify data and export meshes by parts.
    /// </summary>
    public class InventorMeshData
    {
        /// <summary>
        /// Groups one mesh piece's geometry, texture, material and Inventor render style under an
        /// id; nothing is checked for null.
        /// </summary>
        public InventorMeshData(string id, InventorMeshGeometry geometry, InventorMeshTexture texture, InventorMaterialX materialX, RenderStyle renderStyle)
        {
            Id = id;
            Geometry = geometry;
            Texture = texture;
            MaterialX = materialX;
            RenderStyle = renderStyle;
        }

        /// <summary>
        /// Because a mesh can arrive in several parts, the id alone may not identify a whole mesh.
        /// </summary>
        public string Id { get; }

        public InventorMeshGeometry Geometry { get; }

        public InventorMaterialX MaterialX { get; }

        public RenderStyle RenderStyle { get; }
        public InventorMeshTexture Texture { get; }
    }
}
