using System;
using System.Collections.Generic;
using System.Linq;
using UsdDataConverter.Models.ParseParameters;
using Inventor;
using NLog;
using UsdDataConverter.Enums;

namespace InventorDataParser.Utilities
{
	/// <summary>
	/// Static class that contains most of useful Inventor-specific Utilities
	/// </summary>
	internal static class InventorUtilities
	{
		/// <summary>
		/// Process Inventor's camera to USD transform matrix
		/// </summary>
		/// <param name="camera">Inventor's camera</param>
		/// <returns>Transform matrix of camera in USD style</returns>
		public static double[] GetCameraTransform(Camera camera)
		{
			Point eye = camera.Eye;
			Point target = camera.Target;
			UnitVector upVec = camera.UpVector;

			// Copy keeps the up vector intact while its fields are overwritten with the
			// eye-minus-target direction.
			Vector directionVec = upVec.AsVector().Copy();
			directionVec.X = eye.X - target.X;
			directionVec.Y = eye.Y - target.Y;
			directionVec.Z = eye.Z - target.Z;
			directionVec.Normalize();

			// Up crossed with the backward direction gives the camera's right axis, matching
			// row-major USD rows: right, up, back, translation.
			Vector rightVec = upVec.AsVector().CrossProduct(directionVec);

			// Rows are basis vectors and the last row is the eye position, with 1 in its final
			// column.
			return new[] { rightVec.X, rightVec.Y, rightVec.Z, 0.0,
				upVec.X,    upVec.Y,    upVec.Z,    0.0,
				directionVec.X, directionVec.Y, directionVec.Z, 0.0,
				eye.X,      eye.Y,      eye.Z,      1.0 };
		}

		/// <summary>
		/// Find Inventor's default <see cref="RenderStyle"/>
		/// </summary>
		/// <param name="rootAssembly">Instance of Inventor's assembly represents a root assebmly</param>
		/// <returns>Instance of Inventor's default <see cref="RenderStyle"/></returns>
		public static RenderStyle FindDefaultRenderStyle(AssemblyDocument rootAssembly)
		{
			foreach (RenderStyle renderStyle in rootAssembly.RenderStyles) {
				if (renderStyle.Name == DEFAULT_RENDER_STYLE_NAME) {
					return renderStyle;
				}
			}

			// Returns null when no style has the default name, and callers then carry a null
			// default style.
			return null;
		}
		
		/// <summary>
		/// Check <see cref="DistantLightType"/> relevance with out of <see cref="LightsParseParams"/>
		/// </summary>
		/// <param name="lightType">Suggested light type</param>
		/// <param name="parameters">Instance of <see cref="LightsParseParams"/></param>
		/// <returns>Result of check</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when unsupported <see cref="DistantLightType"/> has been suggested</exception>
		public static bool IsLightUsed(DistantLightType lightType, LightsParseParams parameters)
		{
			return lightType switch
			{
				DistantLightType.StaticLight => parameters.UseStaticLights,
				DistantLightType.CameraLight => parameters.UseCameraLights,
				_ => throw new ArgumentOutOfRangeException("Unsupported lighting type")
			};
		}

		/// <summary>
		/// Convert Inventor's <see cref="LightTypeEnum"/> to usd's <see cref="DistantLightType"/>
		/// </summary>
		/// <param name="inventorLight">Instance of Inventor's <see cref="LightTypeEnum"/></param>
		/// <returns>Converted <see cref="DistantLightType"/></returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when unsupported <see cref="LightTypeEnum"/> given</exception>
		public static DistantLightType ConvertFromInventorLight(LightTypeEnum inventorLight)
		{
			// View-space and model-space lights both become camera lights; only ground-plane
			// lights count as static.
			return inventorLight switch
			{
				LightTypeEnum.kViewSpaceLight => DistantLightType.CameraLight,
				LightTypeEnum.kModelSpaceLight => DistantLightType.CameraLight,
				LightTypeEnum.kGroundPlaneSpaceLight => DistantLightType.StaticLight,
				_ => throw new ArgumentOutOfRangeException("Unsapported Inventor light")
			};
		}

		/// <summary>
		/// Keyed by occurrence name, each entry lists the distinct face styles of one part
		/// occurrence in first-seen order.
		/// </summary>
		public static Dictionary<string, List<RenderStyle>> ExtractRenderStyles(AssemblyDocument document,
			RenderStyle defaultStyle)
		{
			var result = new Dictionary<string, List<RenderStyle>>();
			
			foreach (ComponentOccurrence occurrence in document.ComponentDefinition.Occurrences) {
				// Only top-level part occurrences are read; a repeated name keeps its first entry.
				if (occurrence.DefinitionDocumentType != DocumentTypeEnum.kPartDocumentObject ||
				    result.ContainsKey(occurrence.Name)) {
					continue;
				}

				var partStyles = new List<RenderStyle>();
				foreach (SurfaceBody surfaceBody in occurrence.SurfaceBodies) {
					foreach (Face face in surfaceBody.Faces) {
						// On a failed lookup the face falls back to the default style, so one bad
						// face does not stop the part.
						RenderStyle faceStyle = defaultStyle;
						try {
							faceStyle = face.GetRenderStyle(out StyleSourceTypeEnum _);
						}
						catch (System.Runtime.InteropServices.COMException ex) {
							Logger.Error(ex, $"{occurrence.Name}.{surfaceBody.Name} throw exception after face.GetRendreStyle()");
						}

						if (!partStyles.Contains(faceStyle) ) {
							partStyles.Add(faceStyle);
						}
					}
				}

				// A part with no faces still gets the default style, so every listed part has at
				// least one entry.
				if (!partStyles.Any()) {
					partStyles.Add(defaultStyle);
				}
		
				result.Add(occurrence.Name, partStyles);
			}
			
			return result;
		}

		/// <summary>
		/// Same keying as the style map: first occurrence of a name wins, subassemblies are
		/// skipped.
		/// </summary>
		public static Dictionary<string, Matrix> ExtractPartTransformation(AssemblyDocument document)
		{
			var result = new Dictionary<string, Matrix>();
			foreach (ComponentOccurrence occurrence in document.ComponentDefinition.Occurrences) {
				if (occurrence.DefinitionDocumentType == DocumentTypeEnum.kPartDocumentObject &&
				    !result.ContainsKey(occurrence.Name)) {
					result.Add(occurrence.Name, occurrence.Transformation);
				}
			}
			return result;
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private const string DEFAULT_RENDER_STYLE_NAME = "Generic";
	}
}
