using System;
using System.Linq;
using InventorDataParser.Utilities;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Models
{
	/// <summary>
	/// Class for locating assemblies paths in Inventor document
	/// </summary>
	internal class PathFinder
	{
		private AssembliesTree _assembliesTree;
		private Lazy<string[]> _splitRootAssemblyPath;

		/// <summary>
		/// Construct instance of <see cref="PathFinder"/>
		/// </summary>
		/// <param name="assembliesTree">Instance of <see cref="AssembliesTree"/></param>
		public void Construct(AssembliesTree assembliesTree)
		{
			_assembliesTree = assembliesTree;
			string rootAssemblyPath = assembliesTree.Root.FolderName;
			// Lazy because the root folder is split only once, on first use, and reused for every
			// assembly.
			_splitRootAssemblyPath = new Lazy<string[]>(() => rootAssemblyPath.Split('/'));
		}

		/// <summary>
		/// Locate a position of one assmbly relatively to another
		/// </summary>
		/// <param name="assemblyIdentifier">Reference to first assembly <see cref="InventorAssemblyIdentifier"/></param>
		/// <param name="subassemblyIdentifier">Reference to second assembly <see cref="InventorAssemblyIdentifier"/></param>
		/// <returns>String which identifies the path from one assembly to another</returns>
		public string AssemblyRelativePath(
			InventorAssemblyIdentifier assemblyIdentifier,
			InventorAssemblyIdentifier subassemblyIdentifier)
		{
			// An unknown identifier gives a null path, which then goes to the helper.
			string assemblyPath = _assembliesTree[assemblyIdentifier]?.FolderName;
			string subassemblyPath = _assembliesTree[subassemblyIdentifier]?.FolderName;

			return NameUtilities.GetRelativePath(assemblyPath, subassemblyPath);
		}

		/// <summary>
		/// Locate a relative path from one assembly to root
		/// </summary>
		/// <param name="assemblyIdentifier">Reference to assembly <see cref="InventorAssemblyIdentifier"/></param>
		/// <returns>String that represents the path from assembly to root</returns>
		public string RelativePathToRoot(InventorAssemblyIdentifier assemblyIdentifier)
		{
			// Unlike the relative-path method, an unknown identifier here throws instead of giving
			// null.
			var assemblyFolders = _assembliesTree[assemblyIdentifier].FolderName.Split('/');
			int commonFoldersCount = NameUtilities.GetCommonFoldersCount(_splitRootAssemblyPath.Value, assemblyFolders);
			// One "../" per folder past the shared prefix: "a/b/c" against root "a" gives
			// "../../".
			return string.Join("", Enumerable.Repeat("../", assemblyFolders.Length - commonFoldersCount));
		}
	}
}
