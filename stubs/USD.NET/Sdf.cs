// Stand-in for USD's Sdf/Tf/Vt value types and diagnostics of the USD.NET binding (not served by
// any registry): paths, tokens, asset paths, value type names, arrays and VtValue, and the global
// diagnostic handler that USD reports its errors to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace pxr
{
    public class DiagnosticHandler
    {
        private static DiagnosticHandler _global;

        public static void SetGlobalHandler(DiagnosticHandler handler) => _global = handler;

        public virtual void OnError(string msg) { }
        public virtual void OnFatalError(string msg) { }
        public virtual void OnInfo(string msg) { }
        public virtual void OnWarning(string msg) { }

        /// <summary>
        /// Only errors ever reach the handler from this stub, through OnError; USD also reports
        /// warnings, which go to OnWarning, so a handler sees fewer calls here than with the real
        /// binding.
        /// </summary>
        internal static void Error(string msg) => _global?.OnError(msg);
    }

    public class TfToken
    {
        public TfToken(string text) { Text = text; }
        internal string Text { get; }
        public override string ToString() => Text;
    }

    public class SdfAssetPath
    {
        public SdfAssetPath(string path) { Path = path; }
        internal string Path { get; }
        public override string ToString() => $"@{Path}@";
    }

    /// <summary>An absolute prim path; an ill-formed one is reported and becomes the empty path.</summary>
    public class SdfPath
    {
        /// <summary>
        /// Only absolute prim paths such as /World/Part_1 match this pattern; relative paths and
        /// property paths such as /World.size, which USD accepts as valid, are reported here and
        /// turn into the empty path.
        /// </summary>
        private static readonly Regex Valid = new Regex(@"^/([A-Za-z_][A-Za-z0-9_]*(/[A-Za-z_][A-Za-z0-9_]*)*)?$");
        private readonly string _text;

        public SdfPath(string path)
        {
            _text = path != null && Valid.IsMatch(path) ? path : "";
            if (_text.Length == 0) DiagnosticHandler.Error($"Ill-formed SdfPath <{path}>");
        }

        internal bool IsEmpty => _text.Length == 0;
        internal string Name => _text.Substring(_text.LastIndexOf('/') + 1);
        internal SdfPath Parent => new SdfPath(_text.LastIndexOf('/') == 0 ? "/" : _text.Substring(0, _text.LastIndexOf('/')));
        internal bool IsRoot => _text == "/";

        public SdfPath AppendElementString(string element) => new SdfPath(IsRoot ? "/" + element : _text + "/" + element);

        public override string ToString() => _text;
        public static implicit operator string(SdfPath path) => path._text;
        public override bool Equals(object obj) => obj is SdfPath other && other._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
    }

    public class SdfValueTypeName
    {
        internal SdfValueTypeName(string name) { Name = name; }
        internal string Name { get; }
    }

    public static class SdfValueTypeNames
    {
        public static readonly SdfValueTypeName Asset = new SdfValueTypeName("asset");
        public static readonly SdfValueTypeName Float = new SdfValueTypeName("float");
        public static readonly SdfValueTypeName Float2 = new SdfValueTypeName("float2");
        public static readonly SdfValueTypeName Int = new SdfValueTypeName("int");
        public static readonly SdfValueTypeName String = new SdfValueTypeName("string");
        public static readonly SdfValueTypeName Token = new SdfValueTypeName("token");
        public static readonly SdfValueTypeName Color3f = new SdfValueTypeName("color3f");
        public static readonly SdfValueTypeName Float3 = new SdfValueTypeName("float3");
        public static readonly SdfValueTypeName TexCoord2fArray = new SdfValueTypeName("texCoord2f[]");
    }

    public class VtValue
    {
        private VtValue(object value, bool _) { Value = value; }
        public VtValue(TfToken value) : this(value, true) { }
        public VtValue(SdfAssetPath value) : this(value, true) { }
        public VtValue(float value) : this(value, true) { }
        public VtValue(GfVec3f value) : this(value, true) { }
        public VtValue(VtIntArray value) : this(value, true) { }
        public VtValue(VtVec3fArray value) : this(value, true) { }
        public VtValue(VtQuathArray value) : this(value, true) { }

        internal object Value { get; }

        public static implicit operator VtValue(float value) => new VtValue(value);
        public static implicit operator VtValue(int value) => new VtValue(value, true);
        public static implicit operator VtValue(string value) => new VtValue(value, true);
        public static implicit operator VtValue(GfVec3f value) => new VtValue(value);
        public static implicit operator VtValue(GfMatrix4d value) => new VtValue(value, true);
        public static implicit operator VtValue(VtVec2fArray value) => new VtValue(value, true);
    }

    public class VtArray<T> : List<T>
    {
        public void push_back(T item) => Add(item);
        public override string ToString() => "[" + string.Join(", ", this.Select(item => Usda.Value(item))) + "]";
    }

    public class VtIntArray : VtArray<int> { }
    public class VtVec2fArray : VtArray<GfVec2f> { }
    public class VtVec3fArray : VtArray<GfVec3f> { }

    public class VtQuathArray : VtArray<GfQuath>
    {
        public VtQuathArray() { }
        public VtQuathArray(int size) { AddRange(Enumerable.Repeat(new GfQuath(0, 0, 0, 1), size)); }

        /// <summary>Fills the array from memory holding four halves an element (x, y, z, real).</summary>
        public void CopyFromArray(IntPtr source)
        {
            var halves = new short[Count * 4];
            Marshal.Copy(source, halves, 0, halves.Length);
            for (var i = 0; i < Count; i++)
                this[i] = new GfQuath(Half(halves[4 * i]), Half(halves[4 * i + 1]), Half(halves[4 * i + 2]), Half(halves[4 * i + 3]));
        }

        private static float Half(short bits)
        {
            int exponent = (bits >> 10) & 0x1f, mantissa = bits & 0x3ff;
            var value = exponent == 0 ? mantissa * Math.Pow(2, -24)
                : exponent == 31 ? (mantissa == 0 ? double.PositiveInfinity : double.NaN)
                : (1 + mantissa / 1024.0) * Math.Pow(2, exponent - 15);
            return (float)((bits & 0x8000) != 0 ? -value : value);
        }
    }

    public class StdUInt8Vector : List<byte>
    {
        public StdUInt8Vector(IEnumerable<byte> bytes) : base(bytes) { }
    }

    public class UsdTimeCode
    {
        public UsdTimeCode(double time) { Time = time; }
        internal double Time { get; }
    }

    public enum LayerFormat { FormatUsda, FormatUsdc }

    internal static class Usda
    {
        public static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);
        public static string Number(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>A value as .usda text writes it.</summary>
        public static string Value(object value)
        {
            switch (value)
            {
                case null: return "None";
                case float f: return Number(f);
                case double d: return Number(d);
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case TfToken t: return Value(t.Text);
                case IEnumerable<string> tokens: return "[" + string.Join(", ", tokens.Select(Value)) + "]";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
