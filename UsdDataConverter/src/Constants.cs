/*
 * Holds fixed USD prim paths and names used across the converter, all as compile-time string
 * constants.
 */
namespace UsdDataConverter
{
    internal static class Constants
    {
        public const string LIGHT_PRIM = "/InventorViewportLights";
        public const string CAMERA_PRIM = "/Cameras/InventorViewportCamera";

        public const string DEFAULT_PRIM = "/Assembly";
        public const string MATERIALS_LIB_PRIM = "/Materials";
        /// <summary>
        /// These four have no leading slash, so they are relative child names, unlike the absolute
        /// paths above.
        /// </summary>
        public const string PARTS_PRIM = "Parts";
        public const string PROTOTYPES_PRIM = "Prototypes";
        public const string POINT_INSTANCER_PRIM = "Instancer";
        public const string MATERIALS_PRIM = "Materials";
    }
}
