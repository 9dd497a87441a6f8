using System.Text;

namespace UsdDataConverter.Utilities
{
    public static class NameUtilites
    {
        /// <summary>
        /// A USD prim name holds letters, digits and '_' and starts with no digit: any other
        /// character becomes '_' ("Bolt:1" gives "Bolt_1"), a leading digit gets '_' before it.
        /// </summary>
        public static string GetClearNameToUsd(string name)
        {
            var clearName = new StringBuilder(name.Length + 1);
            foreach (var symbol in name)
                clearName.Append(symbol < 128 && char.IsLetterOrDigit(symbol) || symbol == '_' ? symbol : '_');
            if (clearName.Length == 0 || char.IsDigit(clearName[0]))
                clearName.Insert(0, '_');
            return clearName.ToString();
        }

        /// <summary>
        /// The name a layer was added under: the relative assembly path as an absolute prim path,
        /// "A/B/B" gives "/A/B/B".
        /// </summary>
        public static string GetLayerName(this string relativePath) => "/" + relativePath;
    }
}
