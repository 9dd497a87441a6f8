/*
 * Holds a read-only camera: field of view, aspect ratio, width, height, a perspective flag, and a
 * transformation as a raw double array.
 */
using Inventor;

namespace UsdDataConverter.Models.InventorData
{
    public class InventorCamera
    {
        public InventorCamera(float fieldOfView, float aspectRatio, double cameraWidth, double cameraHeight, bool isPerspective, double[] transformation)
        {
            FieldOfView = fieldOfView;
            AspectRatio = aspectRatio;
            CameraWidth = cameraWidth;
            CameraHeight = cameraHeight;
            IsPerspective = isPerspective;
            // The array is not copied, so later writes to it by the caller change this camera.
            Transformation = transformation;
        }

        public bool IsPerspective { get; }
        public double[] Transformation { get; }
        public float FieldOfView { get; }
        public float AspectRatio { get; }
        public double CameraWidth { get; }
        public double CameraHeight { get; }
    }
}
