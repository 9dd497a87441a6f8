/*
 * Four separate flags for static lights, camera lights, environment light and HDR image.
 */
namespace UsdDataConverter.Interfaces
{
    public interface ILightsParameters
    {
        bool UseStaticLights { get; }
        bool UseCameraLights { get; }
        bool UseEnvLight { get; }
        bool UseHdrImage { get; }
    }
}
