using Inventor;
using UsdDataConverter.Interfaces;

namespace UsdDataConverter.Models.ParseParameters
{
    /// <summary>
    ///     Параметры для извлечения данных об источнике освещения из сцены Inventor
    /// </summary>
    public class LightsParseParams
    {
        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="inventor">Объект приложения Inventor</param>
        /// <param name="lightingStyle">Схему освещения объекта Inventor</param>
        /// <param name="useStaticLights"> Использовать ли статичные источники освещения в сцене</param>
        /// <param name="useCameraLights"> Использовать ли источники света, связанные с камерой</param>
        /// <param name="useEnvLight"> Необходимо ли использовать карту окружения</param>
        /// <param name="useHdrImage"> Необходимо ли использовать HDR карту</param>
        public LightsParseParams(Application inventor, LightingStyle lightingStyle, bool useCameraLights,
            bool useEnvLight, bool useHdrImage, bool useStaticLights)
        {
            Inventor = inventor;
            LightingStyle = lightingStyle;
            UseCameraLights = useCameraLights;
            UseEnvLight = useEnvLight;
            UseHdrImage = useHdrImage;
            UseStaticLights = useStaticLights;
        }

        /// <summary>
        /// Builds the parameters from the converter settings. The active document is cast to
        /// AssemblyDocument, so this throws InvalidCastException when a part or drawing is active.
        /// </summary>
        internal LightsParseParams(IConvertParameters convertParams)
        {
            Inventor = convertParams.Application;
            // The lighting style is read once, at construction. Changing the active style
            // afterwards does not affect this instance.
            LightingStyle = ((AssemblyDocument) convertParams.Application.ActiveDocument).ActiveLightingStyle;
            UseCameraLights = convertParams.LightsParameters.UseCameraLights;
            UseEnvLight = convertParams.LightsParameters.UseEnvLight;
            UseHdrImage = convertParams.LightsParameters.UseHdrImage;
            UseStaticLights = convertParams.LightsParameters.UseStaticLights;
        }

        /// <summary>
        /// All values are get-only and fixed at construction, so one instance describes a single
        /// lighting snapshot.
        /// </summary>
        public Application Inventor { get; }
        public LightingStyle LightingStyle { get; }
        public bool UseCameraLights { get; }
        public bool UseEnvLight { get; }
        public bool UseHdrImage { get; }
        public bool UseStaticLights { get; }
    }
}
