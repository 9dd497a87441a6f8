/*
 * Writes the current Inventor camera into a USD stage as a single camera prim. A parser first
 * reads an InventorCamera from the running application. Its transformation matrix then goes into a
 * transform op, and its projection goes in as perspective or orthographic. The stage comes from
 * the stage manager and is created lazily at the section path. Update wraps a full refill between
 * the PreUpdate and PostUpdate calls of a fresh update helper.
 */
using System;
using Inventor;
using pxr;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.IPC;
using UsdDataConverter.Models.UsdModels;

namespace UsdDataConverter.Models.SceneSections
{
    class CameraSection
    {
        private readonly Lazy<UsdStage> _stage;
        private readonly Func<UpdateHelper> _getUpdateHelper;
        private readonly Application _inventor;
        private readonly ICameraParser _dataParser;

        public CameraSection(UsdStageManger stageManager, UpdateHelperConstructor updaterConstructor, string sectionPath, ICameraParser dataParser, Application inventor)
        {
            SectionPath = sectionPath;
            _dataParser = dataParser;
            _inventor = inventor;
            // The manager is asked for the stage only on the first read of Stage, so constructing
            // the section creates no stage. The lambda reads SectionPath, which is assigned just
            // above.
            _stage = new Lazy<UsdStage>(() => stageManager.GetStage(SectionPath, true));
            // A new helper is built on every Update, bound to the stage and the section path.
            _getUpdateHelper = () => updaterConstructor.ConstructHelper(Stage, SectionPath);
        }
        public UsdStage Stage => _stage.Value;
        public string SectionPath { get; }

        public void Update()
        {
            Logger.Debug("Update section by path: " + SectionPath);
            var updateHelper = _getUpdateHelper();
            // Fill runs between PreUpdate and PostUpdate, so the helper brackets the rewrite of
            // the camera prim.
            updateHelper.PreUpdate();
            Fill();
            updateHelper.PostUpdate();
        }

        public void Fill(IProgressReporter progressReporter = null)
        {
            Logger.Debug("Fill USD Camera section");
            var camera = _dataParser.Parse(_inventor);
            FillCameraData(camera);
        }

        private void FillCameraData(InventorCamera camera)
        {
            var usdCamera = UsdGeomCamera.Define(new UsdStageWeakPtr(Stage), new SdfPath(SectionPath));
            var matrix = new GfMatrix4d();
            // Inventor's transformation values are copied directly into the 4x4 matrix and written
            // as one transform op.
            matrix.CopyFromArray(camera.Transformation);
            usdCamera.AddTransformOp().Set(matrix);

            if (camera.IsPerspective)
            {
                FillPerspectiveCamera(camera, usdCamera);
            }
            else
            {
                FillOrthographicCamera(camera, usdCamera);
            }
        }

        private void FillOrthographicCamera(InventorCamera invCamera, UsdGeomCamera usdCamera)
        {
            usdCamera.CreateProjectionAttr(new VtValue(new TfToken("orthographic")));

            var size = 0f;
            GfCamera.FOVDirection fovDirection;
            // The larger side sets the orthographic size and its direction. For width 10 and
            // height 6 the size is 10, horizontal. Equal sides also pick horizontal.
            if (invCamera.CameraWidth >= invCamera.CameraHeight)
            {
                size = (float)invCamera.CameraWidth;
                fovDirection = GfCamera.FOVDirection.FOVHorizontal;
            }
            else
            {
                size = (float)invCamera.CameraHeight;
                fovDirection = GfCamera.FOVDirection.FOVVertical;
            }

            UsdTimeCode timeCode = new UsdTimeCode(0);
            // Camera data is read and written back at time code 0, so the projection values are
            // set for that time.
            var cameraData = usdCamera.GetCamera(timeCode);
            cameraData.SetOrthographicFromAspectRatioAndSize(invCamera.AspectRatio, size, fovDirection);
            usdCamera.SetFromCamera(cameraData, timeCode);
        }

        private void FillPerspectiveCamera(InventorCamera invCamera, UsdGeomCamera usdCamera)
        {
            usdCamera.CreateProjectionAttr(new VtValue(new TfToken("perspective")));

            UsdTimeCode timeCode = new UsdTimeCode(0);
            var cameraData = usdCamera.GetCamera(timeCode);
            // Inventor's field of view is always passed as the horizontal one, whatever the aspect
            // ratio.
            cameraData.SetPerspectiveFromAspectRatioAndFieldOfView(invCamera.AspectRatio, invCamera.FieldOfView, GfCamera.FOVDirection.FOVHorizontal);
            usdCamera.SetFromCamera(cameraData, timeCode);
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
