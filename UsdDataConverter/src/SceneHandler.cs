/*
 * Builds and runs the geometry, lights and camera sections that turn Inventor data into USD.
 * SceneHandlerBuilder checks the parameters and creates the IPC data providers, a shared stage
 * manager and an update-helper factory, then passes them into each section. SceneHandler exposes
 * fill, export and update calls that fan out to those sections. In export-to-file mode the
 * providers are created without an address and no camera section is built, so the camera field is
 * null.
 */
using NLog;
using System;
using UsdDataConverter.Enums;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.IPC;
using UsdDataConverter.Models.ParseParameters;
using UsdDataConverter.Models.SceneSections;

namespace UsdDataConverter
{
    public class SceneHandlerBuilder
    {
        #region Fields

        private readonly IConvertParameters _convertParams;
        private readonly IpcDataProviders _ipcDataProviders;
        private readonly UsdStageManger _stageManager;
        private readonly UpdateHelperConstructor _updateHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion Fields

        #region constructor

        private SceneHandlerBuilder(IConvertParameters parameters)
        {
            _convertParams = parameters;

            // In IPC mode the providers are created with the TCP address and the IPC data format.
            // Validation runs afterwards so it can check the layer provider that results.
            _ipcDataProviders = parameters.ExportToFile ? new IpcDataProviders() : new IpcDataProviders(
                parameters.TcpAddress, (UsdDataFormat)parameters.ConverterDataParameters.IpcDataFormat);
            CheckBuildArguments(parameters, _ipcDataProviders);

            _updateHelper = new UpdateHelperConstructor(_ipcDataProviders.LayerProvider);
            _stageManager = new UsdStageManger(_ipcDataProviders.LayerProvider, exportToFile: parameters.ExportToFile);
        }

        #endregion

        #region Public methods

        public static SceneHandler BuildHandler(IConvertParameters parameters, IInventorDataParser dataParser)
        {
            // The USD diagnostic handler is installed globally before any section is built, so USD
            // messages raised during construction already reach NLog.
            pxr.DiagnosticHandler.SetGlobalHandler(new PxrInternalLogger());
            var builder = new SceneHandlerBuilder(parameters);
            Logger.Info("Start constaruct sections prototypes");
            // All sections share one stage manager, so two sections that ask for the same stage
            // path get the same stage.
            var geometrySection = builder.BuildGeometrySection(dataParser.AssembliesParser);
            var lightSection = builder.BuildLightSection(dataParser.LightsParser);
            var cameraSection = builder.BuildCameraSection(dataParser.CameraParser);

            return new SceneHandler(geometrySection, lightSection, cameraSection);
        }

        #endregion

        #region private methods

        static void CheckBuildArguments(IConvertParameters parameters, IpcDataProviders dataProviders)
        {
            if (parameters.Application is null) { throw new ArgumentNullException("Application is null"); }
            if (parameters.AssemblyDocument is null) { throw new ArgumentNullException("AssemblyDocument is null"); }
            if (string.IsNullOrEmpty(parameters.RootAssemblyFilename)) { throw new ArgumentOutOfRangeException("RootAssemblyFilename is incorrect"); }
            // A layer provider is required only when streaming over IPC. Export-to-file runs may
            // have none.
            if (!parameters.ExportToFile && dataProviders?.LayerProvider is null)
            {
                throw new ArgumentNullException("LayerProvider is null");
            }
        }

        CameraSection BuildCameraSection(ICameraParser parser)
        {
            const string cameraSectionSuffix = "InventorViewportCamera";
            var cameraPath = "/Cameras/" + cameraSectionSuffix;
            CameraSection camera = null;
            // Camera output exists only over IPC. In export mode the error is logged and null is
            // returned, not thrown, and the handler's null-conditional calls then skip the camera.
            if (_convertParams.ExportToFile)
            {
                Logger.Error("Unsupported camera usage (converting to file)");
            }
            else
            {
                camera = new CameraSection(_stageManager, _updateHelper, cameraPath, parser, _convertParams.Application);
            }

            return camera;
        }

        GeometrySection BuildGeometrySection(IAssembliesParser parser)
        {
            var geometryParameters = new GeometryStageParameters(_convertParams, _ipcDataProviders);
            return new GeometrySection(_stageManager, _updateHelper, parser, geometryParameters);
        }

        LightsSection BuildLightSection(ILightsParser parser)
        {
            const string lightSectionSuffix = "InventorViewportLights";
            var lightParams = new LightsParseParams(_convertParams);
            // Lights go at the root-level path /InventorViewportLights, while the camera goes
            // under /Cameras.
            var lightPath = "/" + lightSectionSuffix;
            return new LightsSection(_stageManager, _updateHelper, lightPath, parser, lightParams);
        }

        #endregion
    }

    public class SceneHandler : IDisposable
    {
        #region Fields

        private readonly CameraSection _camera;
        private readonly GeometrySection _geometry;
        private readonly LightsSection _lights;

        #endregion Fields

        internal SceneHandler(GeometrySection geometry, LightsSection lights, CameraSection camera)
        {
            _geometry = geometry;
            _lights = lights;
            _camera = camera;
        }

        #region public methods

        public string GeometryPath => _geometry.SectionPath;
        public string LightsPath => _lights.SectionPath;
        public string CameraPath => _camera.SectionPath;

        /// <summary>
        /// Only the geometry section is disposed; lights and camera are not.
        /// </summary>
        public void Dispose()
        {
            _geometry?.Dispose();
        }

        /// <summary>
        /// Only geometry is written to the directory, and the method always returns true.
        /// </summary>
        public bool Export(string exportDirectory)
        {
            _geometry.ExportToDirectory(exportDirectory);
            return true;
        }

        public bool FillSections(IProgressReporter progressReporter)
        {
            // Geometry is filled first, then lights, then camera. A null section, such as the
            // camera in export mode, is skipped.
            _geometry?.Fill(progressReporter);
            _lights?.Convert(progressReporter);
            _camera?.Fill(progressReporter);
            return true;
        }

        public void TryUpdateGeometry(InventorAssemblyIdentifier identifier)
        {
            // The method returns early only when geometry exists and reports the document as not
            // contained. With no geometry section the null result doesn't equal false, so lights
            // and camera are still updated.
            if (_geometry?.IsContainsDocument(identifier) == false) { return; }
            _geometry?.Update(identifier);
            _lights?.Update();
            _camera?.Update();
        }

        /// <summary>
        /// Refreshes only the view-dependent sections and leaves geometry untouched.
        /// </summary>
        public void UpdateView()
        {
            _lights?.Update();
            _camera?.Update();
        }

        #endregion
    }
}
