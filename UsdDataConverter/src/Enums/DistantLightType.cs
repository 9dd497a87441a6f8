/*
 * Two kinds of distant light: StaticLight and CameraLight.
 */
namespace UsdDataConverter.Enums
{
    public enum DistantLightType
    {
        StaticLight,
        CameraLight,
    }
}
