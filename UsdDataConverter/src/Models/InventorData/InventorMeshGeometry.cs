/*
 * Holds one mesh's indices, per-face vertex counts, normals and vertices as read-only lists.
 */
using Inventor;
using System.Collections.Generic;

namespace UsdDataConverter.Models.InventorData
{
    public class InventorMeshGeometry
    {
        public InventorMeshGeometry(IReadOnlyList<int> indices, IReadOnlyList<int> faceVertexCounts, IReadOnlyList<Point3d> normals, IReadOnlyList<Point3d> vertices)
        {
            // The lists are kept by reference and not checked against each other, for example
            // whether the face counts add up to the number of indices.
            FaceVertexCounts = faceVertexCounts;
            Indices = indices;
            Normals = normals;
            Vertices = vertices;
        }

        public IReadOnlyList<int> FaceVertexCounts { get; private set; }
        public IReadOnlyList<int> Indices { get; private set; }
        public IReadOnlyList<Point3d> Normals { get; private set; }
        public IReadOnlyList<Point3d> Vertices { get; private set; }
    }
}
