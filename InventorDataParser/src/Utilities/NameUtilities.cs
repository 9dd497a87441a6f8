using System;
using System.Linq;
using UsdDataConverter.Utilities;

namespace InventorDataParser.Utilities
{
	/// <summary>
	/// Names and relative folder paths for the USD files of the assemblies.
	/// </summary>
	internal static class NameUtilities
	{
		/// <summary>
		/// Cleans a material name the way prim names are cleaned, so it can key the material cache.
		/// </summary>
		public static string ClearMaterialName(string materialName) => NameUtilites.GetClearNameToUsd(materialName);

		/// <summary>
		/// Path from one folder to another, both given relative to the export root with '/':
		/// ("A", "A/B") gives "B", ("A/D", "A/B/C") gives "../B/C".
		/// </summary>
		public static string GetRelativePath(string fromFolder, string toFolder)
		{
			var from = fromFolder.Split('/');
			var to = toFolder.Split('/');
			int common = GetCommonFoldersCount(from, to);
			return string.Join("/", Enumerable.Repeat("..", from.Length - common).Concat(to.Skip(common)));
		}

		/// <summary>
		/// Count of leading folders the two paths share.
		/// </summary>
		public static int GetCommonFoldersCount(string[] firstFolders, string[] secondFolders)
		{
			int count = 0;
			while (count < Math.Min(firstFolders.Length, secondFolders.Length) && firstFolders[count] == secondFolders[count])
				count++;
			return count;
		}
	}
}
