using UsdDataConverter.Interfaces;

namespace InventorDataParser.Parsers
{
	/// <summary>
	/// Class for working with Inventor's document data
	/// </summary>
	public class DataParsers : IInventorDataParser
	{
		/// <summary>
		/// Instance of <see cref="IAssembliesParser"/>
		/// </summary>
		public IAssembliesParser AssembliesParser { get; }

		/// <summary>
		/// Instance of <see cref="ILightsParser"/>
		/// </summary>
		public ILightsParser LightsParser { get; }

		/// <summary>
		/// Instance of <see cref="ICameraParser"/>
		/// </summary>
		public ICameraParser CameraParser { get; }

		/// <summary>
		/// Internal so instances come only from the builder.
		/// </summary>
		internal DataParsers(
			IAssembliesParser assemblyParser, 
			ILightsParser lightsParser,
			ICameraParser cameraParser)
		{
			AssembliesParser = assemblyParser;
			LightsParser = lightsParser;
			CameraParser = cameraParser;
		}
	}
}
