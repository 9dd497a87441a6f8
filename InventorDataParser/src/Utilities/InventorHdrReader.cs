using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Utilities
{
	/// <summary>
	/// Static class contains methods for extracting <see cref="HdrInfo"/> from Inventor's hdr
	/// </summary>
	internal static class InventorHdrReader
	{
		/// <summary>
		/// Process path to Inventor's environment and construct <see cref="HdrInfo"/>
		/// </summary>
		/// <param name="environmentPath">Path to environment XML file, which includes necessary information</param>
		/// <param name="environmentName">Name of an xml environment file</param>
		/// <returns>environment specific parameters as <see cref="HdrInfo"/></returns>
		/// <exception cref="FileNotFoundException">Thrown when XML or HDR doesn't exists</exception>
		/// <exception cref="FileLoadException">Thrown when passed environment isn't EXR or HDR</exception>
		/// <exception cref="FormatException">Thrown when XML doesn't contain required fields</exception>
		public static HdrInfo ReadHdr(string environmentPath, string environmentName)
		{
			// Backslash joining assumes a Windows path without a trailing separator.
			string xmlPath = $"{environmentPath}\\{environmentName}.xml";
			if (!File.Exists(xmlPath)) {
				throw new FileNotFoundException($"Environment xml not found: {xmlPath}");
			}

			HdrInfo hdr = null;
			// Only the first Environment element is used; the loop stops after building it.
			using var reader = XmlReader.Create(xmlPath);
			while (reader.Read()) {
				reader.MoveToContent();
				if (reader.Name != "Environment") {
					reader.MoveToElement();
					continue;
				}

				string hdrPath = $"{environmentPath}\\{reader.GetAttribute("Reflection")}";
				// An absent attribute converts to zero rather than failing; offsets are written
				// with a dot, whatever the current culture.
				double originX = Convert.ToDouble(reader.GetAttribute("OriginOffsetX"), CultureInfo.InvariantCulture);
				double originY = Convert.ToDouble(reader.GetAttribute("OriginOffsetY"), CultureInfo.InvariantCulture);
				double originZ = Convert.ToDouble(reader.GetAttribute("OriginOffsetZ"), CultureInfo.InvariantCulture);
				int width = Convert.ToInt32(reader.GetAttribute("IBLWidth"));
				int height = Convert.ToInt32(reader.GetAttribute("IBLHeight"));
				int depth = Convert.ToInt32(reader.GetAttribute("IBLDepth"));

				if (!File.Exists(hdrPath)) {
					throw new FileNotFoundException($"HDR file not exists ({hdrPath})");
				}
				bool isExr;
				// The extension match is case-sensitive, so ".EXR" is rejected.
				switch (Path.GetExtension(hdrPath)) {
					case ".exr":
						isExr = true;
						break;
					case ".hdr":
						isExr = false;
						break;
					default:
						throw new FileLoadException($"Unsupported HDR file: {Path.GetExtension(hdrPath)}");
				}

				hdr = new HdrInfo(hdrPath, isExr, originX, originY, originZ, width, height, depth);
				break;
			}

			// Stays null when the file has no Environment element.
			return hdr;
		}
	}
}
