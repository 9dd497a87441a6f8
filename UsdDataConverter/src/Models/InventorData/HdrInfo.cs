/*
 * Immutable holder for an HDR environment image's settings. It keeps the full file path, a
 * vertical-cross layout flag, three offsets and the image-based-light width, height and depth.
 */
namespace UsdDataConverter.Models.InventorData
{
    public class HdrInfo
    {
        /// <summary>
        /// Values are stored exactly as passed. There are no null, range or consistency checks on
        /// the path or on the dimensions.
        /// </summary>
        public HdrInfo(string fileFullPath, bool isVerticalCross, double offsetX, double offsetY,
            double offsetZ, int iblWidth, int iblHeight, int iblDepth)
        {
            FileFullPath = fileFullPath;
            IsVerticalCross = isVerticalCross;
            OffsetX = offsetX;
            OffsetY = offsetY;
            OffsetZ = offsetZ;
            IBLWidth = iblWidth;
            IBLHeight = iblHeight;
            IBLDepth = iblDepth;
        }

        public double OffsetX { get; }
        public double OffsetY { get; }
        public double OffsetZ { get; }
        public string FileFullPath { get; }
        public int IBLWidth { get; }
        public int IBLHeight { get; }
        public int IBLDepth { get; }
        public bool IsVerticalCross { get; }
    }
}
