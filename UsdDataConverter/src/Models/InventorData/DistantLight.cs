/*
 * Holds one directional light read from Inventor, all fixed at construction: its type, origin and
 * direction as Point3d, an angle, an intensity, and separate red, green and blue channels.
 */
using Inventor;
using System;
using UsdDataConverter.Enums;

namespace UsdDataConverter.Models.InventorData
{
    public class DistantLight
    {
        public DistantLight(DistantLightType type, Point3d originAxis, Point3d direction, float angle, float intensity, float colorRed, float colorGreen, float colorBlue)
        {
            Type = type;
            OriginAxis = originAxis;
            // OriginAxis and Direction are stored as given, with no normalisation or validation
            // here.
            Direction = direction;
            Angle = angle;
            Intensity = intensity;
            ColorRed = colorRed;
            ColorGreen = colorGreen;
            ColorBlue = colorBlue;
        }

        public DistantLightType Type { get; }
        public Point3d OriginAxis { get; }
        public Point3d Direction { get; }
        public float Angle { get; }
        public float Intensity { get; }
        public float ColorRed { get; }
        public float ColorGreen { get; }
        public float ColorBlue { get; }
    }
}
