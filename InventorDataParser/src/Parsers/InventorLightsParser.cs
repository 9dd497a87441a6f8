/*
 * Turns an Inventor lighting style into an InventorLights value made of an optional environment
 * light and a list of distant lights. Parse maps each light's Inventor type to a camera or static
 * light type. It keeps the light only when the parameters enable that type and the light is on,
 * then rescales its angle, intensity and color. A failure on a single light is logged and that
 * light is skipped, while any other failure is logged and rethrown wrapped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Inventor;
using InventorDataParser.Utilities;
using UsdDataConverter.Enums;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.ParseParameters;
using NLog;

namespace InventorDataParser.Parsers
{
	/// <summary>
	/// Class for extracting Inventor's document lights
	/// </summary>
	internal class InventorLightsParser : ILightsParser
	{
		/// <summary>
		/// Scales ambience into the light angle; for example, ambience 0.5 gives 45.
		/// </summary>
		private const double MAX_ANGLE = 90.0;
		/// <summary>
		/// A factor of 1.0, so intensity stays light intensity times style brightness.
		/// </summary>
		private const double FROM_PERCENT = 1.0;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Parse Inventor's lights considering some of parameters
		/// </summary>
		/// <param name="parameters">Instance of <see cref="LightsParseParams"/> with determined settings for parsing</param>
		/// <returns>Instance of <see cref="InventorLights"/></returns>
		/// <exception cref="Exception">Thrown when something went wrong</exception>
		public InventorLights Parse(LightsParseParams parameters)
		{
			Inventor.LightingStyle lightingStyle = parameters.LightingStyle;

			InventorLights lights;
			try {
				EnvironmentLight environmentLight = null;
				if (parameters.UseEnvLight) {
					environmentLight = ExtractEnvironmentLight(lightingStyle, parameters.UseHdrImage);
				}
				
				List<DistantLight> distantLights = new List<DistantLight>();
				foreach (Light light in lightingStyle.Lights) {
					// The unsupported-type exceptions from ConvertFromInventorLight or IsLightUsed
					// land in the catch here, so the loop just moves on to the next light.
					try {
						DistantLightType lightType = InventorUtilities.ConvertFromInventorLight(light.LightType);
						if (InventorUtilities.IsLightUsed(lightType, parameters) && light.On) {
							DistantLight distantLight = ExtractDistantLight(light, lightType, lightingStyle.Ambience, lightingStyle.Brightness);
							distantLights.Add(distantLight);
						}
					}
					catch (Exception ex) {
						Logger.Error(ex, "Problem to process Inventor's camera or static lights");
					}
				}

				lights = new InventorLights(environmentLight, distantLights); 
			}
			catch (Exception ex) {
				Logger.Error(ex);
				// The original exception is kept as the inner exception, so callers still see the
				// cause.
				throw new Exception("Problem with Inventor lights", ex);
			}

			return lights;
		}

		/// <summary>
		/// Color channels go from 0–255 to 0–1; for example, red 128 becomes about 0.502.
		/// </summary>
		private static DistantLight ExtractDistantLight(Light light, DistantLightType type, 
			double ambience, double brightness)
		{
			Color lightColor = light.Color;

			return new DistantLight(type,
				new Point3d(
					x: 0, 
					y: 0, 
					z: -1),
				new Point3d(
					x: light.Direction.X, 
					y: light.Direction.Y, 
					z: light.Direction.Z),
				angle: (float)(MAX_ANGLE * ambience),
				intensity: (float)(light.Intensity * brightness * FROM_PERCENT),
				colorRed: (float)(lightColor.Red / 255.0),
				colorGreen: (float)(lightColor.Green / 255.0),
				colorBlue: (float)(lightColor.Blue / 255.0));
		}

		private static EnvironmentLight ExtractEnvironmentLight(LightingStyle lightingStyle, bool isHdrImageUsed)
		{
			HdrInfo inventorHdr = null;
			// Unless both conditions hold, inventorHdr stays null and the environment light is
			// built without an image.
			if (isHdrImageUsed && lightingStyle.ImageBasedLightingShowImage) {
				string path = ((Inventor.Application)lightingStyle.Application).FileLocations.FileLocationsFile;
				string environmentName = lightingStyle.ImageBasedLightingSourceInternalName;
				// With the file locations file in directory D and environment name E, ReadHdr
				// looks for D\Environments\E\E.xml.
				inventorHdr = InventorHdrReader.ReadHdr(Path.GetDirectoryName(path) + "\\Environments\\" + environmentName,
					environmentName);
			}
			// Exposure is divided by 100, so 50 becomes 0.5.
			return new EnvironmentLight(inventorHdr, 
				lightingStyle.ImageBasedLightingRotation,
				lightingStyle.ImageBasedLightingScale,
				(float)(lightingStyle.Exposure / 100.0f),
				lightingStyle.ShadowDensity,
				lightingStyle.ShadowSoftness,
				lightingStyle.AmbientShadowIntensity);
		}

	}
}
