using Inventor;
using InventorDataParser.Utilities;
using NLog;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Parsers
{
	/// <summary>
	/// Class for parsing Inventor's camera settings
	/// </summary>
	internal class InventorCameraParser : ICameraParser
	{
		/// <summary>
		/// Parse Inventor's camera settings from <paramref name="inventor"/> the moment when method has been called
		/// </summary>
		/// <param name="inventor">Instance of <see cref="Inventor.Application"/></param>
		/// <returns>Detected camera settings as <see cref="InventorCamera"/></returns>
		public InventorCamera Parse(Inventor.Application inventor)
		{
			// Updating first makes the camera reflect the view at the moment of the call.
			inventor.ActiveView.Update();
			View activeView = inventor.ActiveView;
			Camera camera = activeView.Camera;
			double[] transform = InventorUtilities.GetCameraTransform(camera);
			camera.GetExtents(out double extentsLow, out double extentsHigh);
			// A zero view height gives an infinite aspect ratio rather than an exception.
			return new InventorCamera((float) camera.PerspectiveAngle, (float) activeView.Width / (float) activeView.Height,
				extentsLow, extentsHigh, camera.Perspective, transform);
		}		
	}
}
