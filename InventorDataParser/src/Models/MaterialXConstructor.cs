using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Models
{
	/// <summary>
	/// Class for constructing <see cref="InventorMaterialX"/> from <see cref="InventorMaterialXRaw"/>
	/// </summary>
	internal class MaterialXConstructor
	{
		private readonly PathFinder _pathFinder;
		private readonly InventorAssemblyIdentifier _assemblyIdentifier;

		/// <summary>
		/// Constructor initializing instance of <see cref="MaterialXConstructor"/>
		/// </summary>
		/// <param name="pathFinder">instance of <see cref="PathFinder"/> for locating Assembly's Paths</param>
		/// <param name="assemblyIdentifier">Instance of <see cref="InventorAssemblyIdentifier"/> for which this materialX has been made</param>
		public MaterialXConstructor(PathFinder pathFinder, InventorAssemblyIdentifier assemblyIdentifier)
		{
			_pathFinder = pathFinder;
			_assemblyIdentifier = assemblyIdentifier;
		}

		/// <summary>
		/// Construct instance of <see cref="InventorMaterialX"/> from <see cref="InventorMaterialXRaw"/>
		/// </summary>
		/// <param name="rawInventorMaterial">Instance of <see cref="InventorMaterialXRaw"/></param>
		/// <returns>Instance of <see cref="InventorMaterialX"/></returns>
		public InventorMaterialX Construct(InventorMaterialXRaw rawInventorMaterial)
		{
			// Null input gives null rather than an exception.
			if (rawInventorMaterial == null) return null;
			// Material paths are made relative to the root so the converter can link from this
			// assembly's folder.
			return new InventorMaterialX(rawInventorMaterial, 
				_pathFinder.RelativePathToRoot(_assemblyIdentifier));
		}

		/// <summary>
		/// Construct instance of <see cref="InventorMaterialX"/>
		/// </summary>
		/// <param name="materialData">Inventor's material data inside of .ipt file</param>
		/// <param name="materialName">Name of material</param>
		/// <returns>Instance of <see cref="InventorMaterialX"/></returns>
		public InventorMaterialX Construct(string materialName, string materialData)
		{
			// A missing name or data yields null, so callers must handle no material.
			if (string.IsNullOrEmpty(materialName) || string.IsNullOrEmpty(materialData)) return null;
			string relativePathToRoot = _pathFinder.RelativePathToRoot(_assemblyIdentifier);
			return new InventorMaterialX(materialName, materialData, relativePathToRoot);
		}
		
	}
}
