// Stand-in for Autodesk Inventor's transient geometry and view objects: plain values with the
// members the add-in and its libraries call.
using System;

namespace Inventor
{
    /// <summary>4x4 matrix in Inventor's layout: column vectors, translation in the fourth column.</summary>
    public class Matrix
    {
        private readonly double[] _cells;

        internal Matrix(double[] cells) { _cells = (double[])cells.Clone(); }

        /// <summary>Cells row by row, as Inventor hands them out.</summary>
        public void GetMatrixData(ref double[] matrixData) => Array.Copy(_cells, matrixData, 16);

        public double get_Cell(int row, int column) => _cells[(row - 1) * 4 + column - 1];

        public void set_Cell(int row, int column, double value) => _cells[(row - 1) * 4 + column - 1] = value;
    }

    public class Point
    {
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class Vector
    {
        public Vector(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector Copy() => new Vector(X, Y, Z);

        public void Normalize()
        {
            var length = Math.Sqrt(X * X + Y * Y + Z * Z);
            X /= length; Y /= length; Z /= length;
        }

        public Vector CrossProduct(Vector other) =>
            new Vector(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
    }

    public class UnitVector : Vector
    {
        public UnitVector(double x, double y, double z) : base(x, y, z) { Normalize(); }
        public Vector AsVector() => new Vector(X, Y, Z);
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class Camera
    {
        public Point Eye { get; set; }
        public Point Target { get; set; }
        public UnitVector UpVector { get; set; }
        public bool Perspective { get; set; }
        public double PerspectiveAngle { get; set; }
        internal double ExtentsWidth { get; set; }
        internal double ExtentsHeight { get; set; }

        public void GetExtents(out double width, out double height)
        {
            width = ExtentsWidth;
            height = ExtentsHeight;
        }
    }

    public class View
    {
        internal View(Camera camera, int width, int height) { Camera = camera; Width = width; Height = height; }
        public Camera Camera { get; }
        public int Width { get; }
        public int Height { get; }
        /// <summary>Redraws the view; the stand-in has nothing to draw.</summary>
        public void Update() { }
    }

    public class TransientGeometry
    {
        public Matrix CreateMatrix() => new Matrix(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
    }
}
