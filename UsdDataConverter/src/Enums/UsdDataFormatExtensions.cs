/*
 * Maps UsdDataFormat to a file extension string and to the USD LayerFormat used when writing a
 * layer; both switches handle USD and USDA explicitly.
 */
using pxr;

namespace UsdDataConverter.Enums
{
    internal static class UsdDataFormatExtensions
    {
        public static string ToFileFormat(this UsdDataFormat format)
        {
            switch (format)
            {
                case UsdDataFormat.USD:
                    return "usd";
                case UsdDataFormat.USDA:
                    return "usda";
                default:
                    return string.Empty;
            }
        }

        public static LayerFormat ToLayerFormat(this UsdDataFormat format)
        {
            switch (format)
            {
                case UsdDataFormat.USD:
                    // USD maps to the binary crate format, not the text one.
                    return LayerFormat.FormatUsdc;
                case UsdDataFormat.USDA:
                    return LayerFormat.FormatUsda;
                default:
                    // Unrecognised formats fall back to text USDA, while ToFileFormat gives them
                    // no extension.
                    return LayerFormat.FormatUsda;
            }
        }
    }
}
