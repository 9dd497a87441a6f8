/*
 * A mutable 2D point with exact value equality, which converts to USD double-precision or
 * single-precision vectors.
 */
using pxr;

namespace UsdDataConverter.Models
{
    public class Point2d
    {
        #region constructor

        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        #endregion

        #region Props

        /// <summary>
        /// X and Y can be set, so changing a point that is already a hash key changes its hash, and
        /// later lookups miss it.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }

        #endregion

        #region obj override

        /// <summary>
        /// Both coordinates are compared with exact double equality, so 0.1+0.2 and 0.3 are
        /// unequal. GetHashCode hashes the same pair, so equal points give equal hashes.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Point2d anotherPoint && X == anotherPoint.X && Y == anotherPoint.Y) { return true; }
            return false;
        }

        public override int GetHashCode()
        {
            return (X, Y).GetHashCode();
        }

        #endregion

        #region Internal methods

        internal GfVec2d ToPxrGfVec2d()
        {
            return new GfVec2d(X, Y);
        }
        internal GfVec2f ToPxrGfVec2f()
        {
            // Narrowing to float keeps only about seven significant digits.
            return new GfVec2f((float)X, (float)Y);
        }

        #endregion
    }
}
