/*
 * Helpers that turn Inventor camera and light data into the converter's own representations.
 */
using System;
using Inventor;
using UsdDataConverter.Enums;

namespace UsdDataConverter.Utilities
{
    internal static class InventorUtilites
    {
        public static Vector GetCameraDirection(Camera camera)
        {
            var eye = camera.Eye;
            var target = camera.Target;
            // The up vector is copied only to get a Vector object; all three of its components are
            // overwritten below.
            var directionVec = camera.UpVector.AsVector().Copy();

            directionVec.X = target.X - eye.X;
            directionVec.Y = target.Y - eye.Y;
            directionVec.Z = target.Z - eye.Z;

            // Normalizing gives a unit direction: eye (0,0,10) and target (0,0,0) give (0,0,-10),
            // which becomes (0,0,-1).
            directionVec.Normalize();
            return directionVec;
        }

        /// <summary>
        /// View-space and model-space lights both map to CameraLight; any other light type
        /// throws.
        /// </summary>
        public static DistantLightType ConvertFromInventorLight(LightTypeEnum inventorLight)
        {
            switch (inventorLight)
            {
                case LightTypeEnum.kViewSpaceLight:
                case LightTypeEnum.kModelSpaceLight:
                    return DistantLightType.CameraLight;
                // Ground-plane lights are the only type that maps to StaticLight.
                case LightTypeEnum.kGroundPlaneSpaceLight:
                    return DistantLightType.StaticLight;
                default:
                    throw new ArgumentOutOfRangeException("Unsapported Inventor light");
            }
        }
    }
}
