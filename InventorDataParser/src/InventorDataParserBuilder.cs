using System;
using InventorDataParser.Parsers;
using UsdDataConverter.Interfaces;

namespace InventorDataParser
{
	/// <summary>
	/// Class for building <see cref="IInventorDataParser"/> with different settings
	/// </summary>
	public class InventorDataParserBuilder : IInventorDataParserBuilder
	{
		/// <summary>
		/// Constructor default DataParsersBuilder
		/// </summary>
		public InventorDataParserBuilder()
		{
			// Defaults are in place so Build works with no setter called; setters only replace
			// them.
			_assembliesParser = new InventorAssemblyParser();
			_lightsParser = new InventorLightsParser();
			_cameraParser = new InventorCameraParser();
		}

		/// <summary>
		/// Set builder's <see cref="IAssembliesParser"/>
		/// </summary>
		/// <param name="parser">Instance of <see cref="IAssembliesParser"/></param>
		/// <returns>Instance of <see cref="InventorDataParserBuilder"/></returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="parser"/> is null</exception>
		public InventorDataParserBuilder SetAssemblyParser(IAssembliesParser parser)
		{
			// The message string lands in the exception's parameter-name slot, not its message.
			_assembliesParser = parser ?? throw new ArgumentNullException("Can't set null assembly parser");
			return this;
		}
		
		/// <summary>
		/// Set builder's <see cref="ILightsParser"/>
		/// </summary>
		/// <param name="parser">Instance of <see cref="ILightsParser"/></param>
		/// <returns>Instance of <see cref="InventorDataParserBuilder"/></returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="parser"/> is null</exception>
		public InventorDataParserBuilder SetLightsParser(ILightsParser parser)
		{
			_lightsParser = parser ?? throw new ArgumentNullException("Can't set null lights parser");
			return this;
		}
		
		/// <summary>
		/// Set builder's <see cref="ICameraParser"/>
		/// </summary>
		/// <param name="parser">Instance of <see cref="ICameraParser"/></param>
		/// <returns>Instance of <see cref="InventorDataParserBuilder"/></returns>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="parser"/> is null</exception>
		public InventorDataParserBuilder SetCameraParser(ICameraParser parser)
		{
			_cameraParser = parser ?? throw new ArgumentNullException("Can't set null camera parser");
			return this;
		}

		/// <summary>
		/// Build instance of <see cref="IInventorDataParser"/>
		/// </summary>
		/// <returns>Instance of <see cref="IInventorDataParser"/></returns>
		public IInventorDataParser Build()
		{
			// The built object holds these references, so changing the builder afterwards does not
			// affect it.
			return new DataParsers(_assembliesParser, _lightsParser, _cameraParser);
		}

		/// <summary>
		/// Never null after construction, since every setter rejects null.
		/// </summary>
		private IAssembliesParser _assembliesParser;
		private ILightsParser _lightsParser;
		private ICameraParser _cameraParser;
	}
}
