/*
 * Relates the converter's distant light kinds to Inventor's light types and gives each kind a
 * name.
 */
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Enums
{
    internal static class DistantLightTypeExtensions
    {
        public static bool AreSame(this DistantLightType first, Inventor.LightTypeEnum second)
        {
            // Ground-plane-space lights count only as StaticLight; every other Inventor type
            // counts as CameraLight. Any other DistantLightType matches nothing.
            return first == DistantLightType.StaticLight && second == Inventor.LightTypeEnum.kGroundPlaneSpaceLight
                || first == DistantLightType.CameraLight && second != Inventor.LightTypeEnum.kGroundPlaneSpaceLight;
        }

        /// <summary>
        /// Each known kind gives its member name, for example CameraLight gives "CameraLight"; any
        /// other value gives "UnknownLight".
        /// </summary>
        public static string GetName(this DistantLightType type)
        {
            switch (type)
            {
                case DistantLightType.StaticLight:
                    return "StaticLight";
                case DistantLightType.CameraLight:
                    return "CameraLight";
                default:
                    return "UnknownLight";
            }
        }
    }
}
