/*
 * Holds per-mesh appearance data: a texture flag and file name, opacity, diffuse and specular
 * colours, texture coordinates and a texture transform.
 */
using System.Collections.Generic;
using Inventor;

namespace UsdDataConverter.Models.InventorData
{
    /// <summary>
    /// Represents mesh texture information.
    /// </summary>
    public class InventorMeshTexture
    {
        public InventorMeshTexture(string textureFileName, bool hasTexture, float opacity, float[] diffuseColor, float[] specularColor, IReadOnlyList<Point2d> texCoords, double[] transform)
        {
            // HasTexture is passed in on its own and is not derived from whether textureFileName
            // is set.
            HasTexture = hasTexture;
            Opacity = opacity;
            TextureFileName = textureFileName;
            Transform = transform;
            // The arrays are exposed as IReadOnlyList, which blocks writes through these
            // properties, but the caller still holds the arrays and can change them.
            DiffuseColor = diffuseColor;
            SpecularColor = specularColor;
            TexCoords = texCoords;
        }

        public bool HasTexture { get; private set; }

        public float Opacity { get; private set; }

        public string TextureFileName { get; private set; }

        public IReadOnlyList<float> DiffuseColor { get; private set; }

        public IReadOnlyList<float> SpecularColor { get; private set; }

        public IReadOnlyList<Point2d> TexCoords { get; private set; }

        public IReadOnlyList<double> Transform { get; private set; }
    }
}
