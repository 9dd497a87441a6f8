/*
 * Writes Inventor lighting into a USD stage under a scope prim at the section path. A parser turns
 * the given parameters into one optional environment light and a list of distant lights. The
 * environment light becomes a dome light with optional HDR texture, scale, rotation and exposure.
 * Each distant light becomes a distant light prim with angle, intensity, color and a rotation. As
 * in the other sections, the stage is fetched lazily and Update brackets a full Convert with an
 * update helper.
 */
using System;
using System.Collections.Generic;
using UsdDataConverter.Enums;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.ParseParameters;
using UsdDataConverter.Models.UsdModels;
using pxr;
using UsdDataConverter.Models.InventorData;

namespace UsdDataConverter.Models.SceneSections
{
    class LightsSection
    {

        private readonly Lazy<UsdStage> _stage;
        private readonly Func<UpdateHelper> _getUpdateHelper;
        private readonly ILightsParser _dataParser;
        private readonly LightsParseParams _parseParams;

        public LightsSection(UsdStageManger stageManager, UpdateHelperConstructor updaterConstructor, string sectionPath, 
            ILightsParser dataParser, LightsParseParams parseParams)
        {
            SectionPath = sectionPath;
            _dataParser = dataParser;
            _parseParams = parseParams;
            // The stage is requested only on first access of Stage. The lambda relies on
            // SectionPath having been assigned above.
            _stage = new Lazy<UsdStage>(() => stageManager.GetStage(SectionPath, true));
            _getUpdateHelper = () => updaterConstructor.ConstructHelper(Stage, SectionPath);
        }

        public string SectionPath { get; }

        public UsdStage Stage => _stage.Value;

        public void Update()
        {
            Logger.Debug("Update section by path: " + SectionPath);
            var updateHelper = _getUpdateHelper();
            // Convert runs between PreUpdate and PostUpdate on a freshly built helper.
            updateHelper.PreUpdate();
            Convert();
            updateHelper.PostUpdate();
        }

        public void Convert(IProgressReporter progressReporter = null)
        {
            Logger.Debug("Fill USD Lighting Section");
            var lights = _dataParser.Parse(_parseParams);

            var weakStage = new UsdStageWeakPtr(Stage);
            // The scope is defined outside the try, so failures here are not wrapped.
            UsdGeomScope.Define(weakStage, new SdfPath(SectionPath));

            try
            {
                AddEnvironmentLight(weakStage, lights.EnvironmentLight);
                AddDistantLight(weakStage, lights.DistantLights);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Any error from adding lights is logged and rethrown wrapped, keeping the
                // original as inner exception.
                throw new Exception("Problem with Inventor lighting environments", e);
            }
        }

        private void AddDistantLight(UsdStageWeakPtr weakStage, IList<DistantLight> distantLights)
        {
            // One counter spans all distant lights, whatever their type. Two lights of types A and
            // B become A_1 and B_2, which keeps names unique.
            var lightCount = 0;
            foreach (var light in distantLights)
            {
                var usdLightName = $"{light.Type.GetName()}_{++lightCount}";
                var sdfLightPath = new SdfPath(SectionPath + "/" + UsdUtilites.GetUsdPrimName(UsdPrimType.Light, usdLightName));
                var usdDistantLight = UsdLuxDistantLight.Define(weakStage, sdfLightPath);

                usdDistantLight.CreateAngleAttr(new VtValue(light.Angle));
                usdDistantLight.CreateIntensityAttr(new VtValue(light.Intensity));

                // The same prim is reopened through the generic light schema to set color and
                // transform.
                var usdRawDistantLight = UsdLuxLight.Get(weakStage, sdfLightPath);

                var lightColor = new GfVec3f(light.ColorRed, light.ColorGreen, light.ColorBlue);
                // The rotation turns the light's OriginAxis onto its Direction, with both axes
                // copied component by component.
                var transformationMatrix = new GfMatrix4d().SetIdentity()
                    .SetRotate(new GfRotation(
                        new GfVec3d(light.OriginAxis.X, light.OriginAxis.Y, light.OriginAxis.Z),
                        new GfVec3d(light.Direction.X, light.Direction.Y, light.Direction.Z)));

                usdRawDistantLight.CreateColorAttr(new VtValue(lightColor));
                usdRawDistantLight.AddTransformOp().Set(transformationMatrix);
            }
        }

        private void AddEnvironmentLight(UsdStageWeakPtr weakStage, EnvironmentLight light)
        {

            // With no environment light, no dome prim is created.
            if (light == null) return;

            var envLightPath = new SdfPath(SectionPath + "/environment");
            var usdEnvLight = UsdLuxDomeLight.Define(weakStage, envLightPath);
            if (light.HdrInfo != null)
            {
                usdEnvLight.CreateTextureFileAttr(new VtValue(new SdfAssetPath(light.HdrInfo.FileFullPath)));
                // A vertical cross image is flagged as such; any other HDR is left to automatic
                // format detection.
                usdEnvLight.CreateTextureFormatAttr(new VtValue(new TfToken(light.HdrInfo.IsVerticalCross ? "cubeMapVerticalCross" : "automatic")));
            }

            var rawUsdEnvLight = UsdLuxLight.Get(weakStage, envLightPath);

            // SetScale replaces the matrix, so the scale and the rotation are made apart and multiplied.
            var transformationMatrix = new GfMatrix4d().SetScale(light.ImageBasedLightingScale) *
                new GfMatrix4d().SetRotate(new GfRotation(GfVec3d.ZAxis(), light.ImageBasedLightingRotation));
            // The combined scale and Z-axis rotation is written as a single transform op before
            // the exposure is set.
            rawUsdEnvLight.AddTransformOp().Set(transformationMatrix);
            rawUsdEnvLight.CreateExposureAttr(new VtValue(light.Exposure));
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    }
}
