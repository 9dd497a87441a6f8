/*
 * An immutable 3D point with exact value equality, which converts to a single-precision USD
 * vector. Its coordinates can't change after construction, so its hash stays stable while it is a
 * key.
 */
using pxr;

namespace UsdDataConverter.Models
{
    public class Point3d
    {
        #region constructor

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        #endregion

        #region Props

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        #endregion

        #region obj override

        public override bool Equals(object obj)
        {
            // All three coordinates are compared with exact double equality. GetHashCode hashes
            // the same triple, so equal points hash alike.
            if (obj is Point3d anotherPoint && X == anotherPoint.X && Y == anotherPoint.Y && Z == anotherPoint.Z) { return true; }
            return false;
        }

        public override int GetHashCode()
        {
            return (X, Y, Z).GetHashCode();
        }

        #endregion

        #region Internal methods

        internal GfVec3f ToPxrGfVec3f()
        {
            // Each coordinate is narrowed to float, which keeps only about seven significant
            // digits.
            return new GfVec3f((float)X, (float)Y, (float)Z);
        }

        #endregion
    }
}
