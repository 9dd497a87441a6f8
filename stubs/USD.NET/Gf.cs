// Stand-in for USD's Gf math types of the USD.NET binding (not served by any registry): the
// members the converter calls, following USD's documented behaviour. Matrices are row-vector
// (v * M), translation in the fourth row; angles given to GfRotation are in degrees.
using System;
using System.Globalization;
using System.Linq;

namespace pxr
{
    public class GfVec2f
    {
        public GfVec2f(float x, float y) { X = x; Y = y; }
        internal float X { get; }
        internal float Y { get; }
        public override string ToString() => $"({Usda.Number(X)}, {Usda.Number(Y)})";
    }

    public class GfVec2d
    {
        public GfVec2d(double x, double y) { X = x; Y = y; }
        internal double X { get; }
        internal double Y { get; }
        public override string ToString() => $"({Usda.Number(X)}, {Usda.Number(Y)})";
    }

    public class GfVec3f
    {
        public GfVec3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        internal float X { get; }
        internal float Y { get; }
        internal float Z { get; }
        public override string ToString() => $"({Usda.Number(X)}, {Usda.Number(Y)}, {Usda.Number(Z)})";
    }

    public class GfVec3d
    {
        private readonly double[] _values;
        public GfVec3d(double x, double y, double z) { _values = new[] { x, y, z }; }
        public double this[int index] => _values[index];
        public static GfVec3d ZAxis() => new GfVec3d(0, 0, 1);
        internal double Length => Math.Sqrt(Dot(this));
        internal double Dot(GfVec3d o) => this[0] * o[0] + this[1] * o[1] + this[2] * o[2];
        internal GfVec3d Cross(GfVec3d o) => new GfVec3d(this[1] * o[2] - this[2] * o[1], this[2] * o[0] - this[0] * o[2], this[0] * o[1] - this[1] * o[0]);
        internal GfVec3d Scaled(double s) => new GfVec3d(this[0] * s, this[1] * s, this[2] * s);
    }

    public class GfQuatd
    {
        private readonly double _real;
        private readonly GfVec3d _imaginary;
        public GfQuatd(double real, GfVec3d imaginary) { _real = real; _imaginary = imaginary; }
        public double GetReal() => _real;
        public GfVec3d GetImaginary() => _imaginary;
    }

    /// <summary>Half-precision quaternion, kept as USD lays it out: imaginary x, y, z, then real.</summary>
    public class GfQuath
    {
        internal GfQuath(float x, float y, float z, float real) { X = x; Y = y; Z = z; Real = real; }
        internal float X { get; }
        internal float Y { get; }
        internal float Z { get; }
        internal float Real { get; }
        public override string ToString() => $"({Usda.Number(Real)}, {Usda.Number(X)}, {Usda.Number(Y)}, {Usda.Number(Z)})";
    }

    public class GfRotation
    {
        private readonly GfQuatd _quat;

        /// <summary>The rotation that takes rotateFrom onto rotateTo.</summary>
        public GfRotation(GfVec3d rotateFrom, GfVec3d rotateTo)
        {
            var from = rotateFrom.Scaled(1 / rotateFrom.Length);
            var to = rotateTo.Scaled(1 / rotateTo.Length);
            var cos = Math.Max(-1, Math.Min(1, from.Dot(to)));
            var axis = from.Cross(to);
            if (axis.Length < 1e-10)
            {
                // Parallel vectors: no turn, or half a turn about any axis perpendicular to them.
                axis = cos > 0 ? new GfVec3d(1, 0, 0) : from.Cross(Math.Abs(from[0]) < 0.9 ? new GfVec3d(1, 0, 0) : new GfVec3d(0, 1, 0));
            }
            _quat = FromAxisAngle(axis, Math.Acos(cos));
        }

        public GfRotation(GfVec3d axis, double angle)
        {
            _quat = FromAxisAngle(axis, angle * Math.PI / 180);
        }

        internal GfRotation(GfQuatd quat) { _quat = quat; }

        public GfQuatd GetQuat() => _quat;

        private static GfQuatd FromAxisAngle(GfVec3d axis, double radians) =>
            new GfQuatd(Math.Cos(radians / 2), axis.Scaled(Math.Sin(radians / 2) / axis.Length));
    }

    public class GfMatrix4d
    {
        /// <summary>
        /// A new matrix starts as the identity in this stub, unlike USD, whose default GfMatrix4d
        /// constructor leaves the cells undefined, so there only SetIdentity or CopyFromArray gives
        /// a known starting value.
        /// </summary>
        private double[] _m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        internal double this[int row, int column] => _m[row * 4 + column];

        public void CopyFromArray(double[] values) => _m = (double[])values.Clone();

        public GfMatrix4d SetIdentity()
        {
            _m = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            return this;
        }

        public GfMatrix4d GetTranspose()
        {
            var result = new GfMatrix4d();
            for (var i = 0; i < 16; i++) result._m[i] = _m[i % 4 * 4 + i / 4];
            return result;
        }

        public GfVec3d ExtractTranslation() => new GfVec3d(_m[12], _m[13], _m[14]);

        /// <summary>The rotation of the upper 3x3 part, taken to be orthonormal.</summary>
        public GfRotation ExtractRotation()
        {
            // R is the column-vector form (the transpose of this row-vector matrix).
            double R(int i, int j) => _m[j * 4 + i];
            double w, x, y, z;
            var trace = R(0, 0) + R(1, 1) + R(2, 2);
            if (trace > 0)
            {
                var s = 0.5 / Math.Sqrt(trace + 1);
                w = 0.25 / s; x = (R(2, 1) - R(1, 2)) * s; y = (R(0, 2) - R(2, 0)) * s; z = (R(1, 0) - R(0, 1)) * s;
            }
            else if (R(0, 0) > R(1, 1) && R(0, 0) > R(2, 2))
            {
                var s = 2 * Math.Sqrt(1 + R(0, 0) - R(1, 1) - R(2, 2));
                w = (R(2, 1) - R(1, 2)) / s; x = 0.25 * s; y = (R(0, 1) + R(1, 0)) / s; z = (R(0, 2) + R(2, 0)) / s;
            }
            else if (R(1, 1) > R(2, 2))
            {
                var s = 2 * Math.Sqrt(1 + R(1, 1) - R(0, 0) - R(2, 2));
                w = (R(0, 2) - R(2, 0)) / s; x = (R(0, 1) + R(1, 0)) / s; y = 0.25 * s; z = (R(1, 2) + R(2, 1)) / s;
            }
            else
            {
                var s = 2 * Math.Sqrt(1 + R(2, 2) - R(0, 0) - R(1, 1));
                w = (R(1, 0) - R(0, 1)) / s; x = (R(0, 2) + R(2, 0)) / s; y = (R(1, 2) + R(2, 1)) / s; z = 0.25 * s;
            }
            return new GfRotation(new GfQuatd(w, new GfVec3d(x, y, z)));
        }

        /// <summary>Replaces the matrix with the rotation alone; the translation is cleared.</summary>
        public GfMatrix4d SetRotate(GfRotation rotation)
        {
            var q = rotation.GetQuat();
            double w = q.GetReal(), x = q.GetImaginary()[0], y = q.GetImaginary()[1], z = q.GetImaginary()[2];
            _m = new[]
            {
                1 - 2 * (y * y + z * z), 2 * (x * y + w * z), 2 * (x * z - w * y), 0,
                2 * (x * y - w * z), 1 - 2 * (x * x + z * z), 2 * (y * z + w * x), 0,
                2 * (x * z + w * y), 2 * (y * z - w * x), 1 - 2 * (x * x + y * y), 0,
                0, 0, 0, 1.0
            };
            return this;
        }

        /// <summary>Replaces the matrix with a uniform scaling.</summary>
        public GfMatrix4d SetScale(double scale)
        {
            _m = new[] { scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, scale, 0, 0, 0, 0, 1 };
            return this;
        }

        /// <summary>The matrix product; with row vectors, a point goes through a, then b.</summary>
        public static GfMatrix4d operator *(GfMatrix4d a, GfMatrix4d b)
        {
            var result = new GfMatrix4d();
            for (var i = 0; i < 16; i++)
                result._m[i] = Enumerable.Range(0, 4).Sum(k => a._m[i / 4 * 4 + k] * b._m[k * 4 + i % 4]);
            return result;
        }

        public override string ToString()
        {
            string Row(int r) => $"({Usda.Number(_m[r * 4])}, {Usda.Number(_m[r * 4 + 1])}, {Usda.Number(_m[r * 4 + 2])}, {Usda.Number(_m[r * 4 + 3])})";
            return $"( {Row(0)}, {Row(1)}, {Row(2)}, {Row(3)} )";
        }
    }

    /// <summary>Camera projection data; apertures and focal length in tenths of a scene unit, as in USD.</summary>
    public class GfCamera
    {
        public enum FOVDirection { FOVHorizontal, FOVVertical }

        private const float DefaultHorizontalAperture = 20.955f;

        internal GfMatrix4d Transform { get; set; } = new GfMatrix4d();
        internal string Projection { get; set; } = "perspective";
        internal float HorizontalAperture { get; set; } = DefaultHorizontalAperture;
        internal float VerticalAperture { get; set; } = 15.2908f;
        internal float FocalLength { get; set; } = 50f;

        public void SetPerspectiveFromAspectRatioAndFieldOfView(float aspectRatio, float fieldOfView, FOVDirection direction,
            float horizontalAperture = DefaultHorizontalAperture)
        {
            Projection = "perspective";
            HorizontalAperture = horizontalAperture;
            VerticalAperture = horizontalAperture / aspectRatio;
            var aperture = direction == FOVDirection.FOVHorizontal ? HorizontalAperture : VerticalAperture;
            FocalLength = (float)(aperture / (2 * Math.Tan(fieldOfView * Math.PI / 360)));
        }

        public void SetOrthographicFromAspectRatioAndSize(float aspectRatio, float orthographicSize, FOVDirection direction)
        {
            Projection = "orthographic";
            var aperture = orthographicSize * 10;
            HorizontalAperture = direction == FOVDirection.FOVHorizontal ? aperture : aperture * aspectRatio;
            VerticalAperture = direction == FOVDirection.FOVVertical ? aperture : aperture / aspectRatio;
        }
    }
}
