/*
 * Holds a read-only snapshot of the environment lighting: an HdrInfo image reference,
 * image-based-lighting rotation and scale, exposure, and shadow density, softness and ambient
 * intensity, all set once in the constructor.
 */
namespace UsdDataConverter.Models.InventorData
{
    public class EnvironmentLight
    {
        public EnvironmentLight(HdrInfo hdrInfo, double imageBasedLightingRotation, double imageBasedLightingScale, float exposure,
                                double shadowDensity, double shadowSoftness, double ambientShadowIntensity)
        {
            this.HdrInfo = hdrInfo;
            ImageBasedLightingRotation = imageBasedLightingRotation;
            ImageBasedLightingScale = imageBasedLightingScale;
            // Exposure is the only float among these settings, so code that combines it with the
            // double values works in mixed precision.
            Exposure = exposure;
            ShadowDensity = shadowDensity;
            ShadowSoftness = shadowSoftness;
            AmbientShadowIntensity = ambientShadowIntensity;
        }

        public double ImageBasedLightingRotation { get; }
        public double ImageBasedLightingScale { get; }

        public float Exposure { get; }

        public double ShadowDensity { get; }
        public double ShadowSoftness { get; }
        public double AmbientShadowIntensity { get; }
        public HdrInfo HdrInfo { get; }
    }
}
