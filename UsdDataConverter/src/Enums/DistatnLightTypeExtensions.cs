using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Enums
{
    internal static class DistatnLightTypeExtensions
    {
        public static bool AreSame(this DistatnLightType first, Inventor.LightTypeEnum second)
        {
            // Ground-plane-space lights count only as StaticLight; every other Inventor type
            // counts as CameraLight. Any other DistatnLightType matches nothing.
            return first == DistatnLightType.StaticLight && second == Inventor.LightTypeEnum.kGroundPlaneSpaceLight
                || first == DistatnLightType.CameraLight && second != Inventor.LightTypeEnum.kGroundPlaneSpaceLight;
        }

        public static string GetName(this DistatnLightType type)
        {
            switch (type)
            {
                case DistatnLightType.StaticLight:
                    return "StaticLight";
                case DistatnLightType.CameraLight:
                    return "CameraLight";
                // Values without a case get a fixed name rather than an exception.
                default:
                    return "UnknownLight";
            }
        }
    }
}
