using System;
using Inventor;
using InventorDataParser.Utilities;
using InventorDataParser.Models;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Parsers
{
	/// <summary>
	/// Class for parsing Inventor's assembly to USD hierarchy
	/// </summary>
	internal class InventorAssemblyParser : IAssembliesParser
	{
		private readonly AssembliesTree _assembliesTree;
		private readonly AssemblyParser _assemblyParser;
		private readonly PathFinder _pathFinder;

		/// <summary>
		/// Constructor for initializing instance of <see cref="InventorAssemblyParser"/>
		/// </summary>
		/// <param name="assembliesTree">Instance of <see cref="AssembliesTree"/></param>
		/// <param name="assemblyParser">Instance of <see cref="AssemblyParser"/></param>
		internal InventorAssemblyParser(AssembliesTree assembliesTree = null, AssemblyParser assemblyParser = null)
		{
			// A null tree or parser is replaced, so the fields are never null.
			_assembliesTree = assembliesTree ?? new AssembliesTree();
			_assemblyParser = assemblyParser ?? new AssemblyParser();
			_pathFinder = new PathFinder();
		}

		/// <summary>
		/// Construct <see cref="AssembliesTree"/> after extracting data from Inventor's document
		/// </summary>
		/// <param name="assemblyDocument">Instance of Inventor's assembly</param>
		/// <param name="rootFileName">Path to Inventor root file</param>
		/// <returns>Instance of <see cref="AssembliesTree"/></returns>
		public IInventorAssembliesTree ConstructAssembliesTree(AssemblyDocument assemblyDocument, string rootFileName)
		{
			// The tree must exist before the path finder reads its root folder.
			_assembliesTree.Construct(assemblyDocument.TopOGSSceneNode, rootFileName);
			_assemblyParser.DefaultRenderStyle = InventorUtilities.FindDefaultRenderStyle(assemblyDocument);
			_pathFinder.Construct(_assembliesTree);
			return _assembliesTree;
		}

		/// <summary>
		/// Parse Assembly to USD assembly
		/// </summary>
		/// <param name="assemblyHandler">Handler to some of Inventor's tree node with parent assmbly</param>
		/// <returns>Parsed to USD <see cref="InventorAssembly"/></returns>
		/// <exception cref="NullReferenceException">Thrown when there is no <see cref="AssembliesTree"/></exception>
		public InventorAssembly Parse(InventorAssemblyHeader assemblyHandler)
		{
			// The field is never null after construction, so this check never fires; Parse still
			// needs ConstructAssembliesTree called first for the path finder.
			if (_assembliesTree == null) {
				throw new NullReferenceException("You should construct AssemblyTree before");
			}
			// A new constructor per call ties material paths to this assembly's identifier.
			return _assemblyParser.Parse(assemblyHandler, _pathFinder, new MaterialXConstructor(_pathFinder, assemblyHandler.Identifier));
		}
	}
}
