using System;
using InventorDataParser.Models;
using InventorDataParser.Parsers;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser
{
	/// <summary>
	/// Class for building <see cref="IAssembliesParser"/> with different settings
	/// </summary>
	public class AssemblyParserBuilder
	{
		/// <summary>
		/// Constructor default AssemblyParserBuilder
		/// </summary>
		public AssemblyParserBuilder()
		{
			// The tree and parser made here are the ones handed to every parser this builder
			// builds, so each Build shares them with earlier ones.
			_assembliesTree = new AssembliesTree();
			_assemblyParser = new AssemblyParser();
		}

		/// <summary>
		/// Set function for extracting and constructing <see cref="InventorMaterialXRaw"/> from Inventor part internal data
		/// </summary>
		/// <param name="extractor">Function for extracting and constructing  <see cref="InventorMaterialXRaw"/> from Inventor part internal data</param>
		/// <returns>Instance of <see cref="AssemblyParserBuilder"/></returns>
		public AssemblyParserBuilder SetMaterialXParser(Func<object, InventorMaterialXRaw> extractor)
		{
			// Stored on the shared parser, so it also reaches parsers built before this call.
			_assemblyParser.MaterialXExtractor = extractor;
			return this;
		}

		/// <summary>
		/// Building of <see cref="IAssembliesParser"/> with seted in builder parameters
		/// </summary>
		/// <returns>Instance of <see cref="IAssembliesParser"/> with seted parameters</returns>
		public IAssembliesParser Build()
		{
			// Unlike the other setters, no null check is done here; the parser constructor
			// replaces a null tree or parser with a new one.
			return new InventorAssemblyParser(_assembliesTree, _assemblyParser);
		}

		private readonly AssembliesTree _assembliesTree;
		private readonly AssemblyParser _assemblyParser;
	}
}
