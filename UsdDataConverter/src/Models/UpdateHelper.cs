/*
 * Brackets an edit of one prim on a USD stage. PreUpdate removes the prim at the stored path so it
 * can be rebuilt, and PostUpdate tells the layer provider that the named layer was edited. Call
 * PreUpdate before rewriting and PostUpdate after.
 */
using pxr;
using UsdDataConverter.Models.IPC;

namespace UsdDataConverter.Models
{
    public class UpdateHelper
    {
        private readonly LayerProvider _layerProvider;
        private readonly UsdStage _stage;
        private readonly SdfPath _primPath;
        private readonly string _layerName;

        /// <summary>
        /// The string overload turns the prim name straight into an SdfPath, so the name must be a
        /// valid path string.
        /// </summary>
        public UpdateHelper(LayerProvider layerProvider, UsdStage stage, string layerName, string primName) : this(layerProvider, stage, layerName, new SdfPath(primName)) { }
        public UpdateHelper(LayerProvider layerProvider, UsdStage stage, string layerName, SdfPath primPath)
        {
            _layerProvider = layerProvider;
            _stage = stage;
            _layerName = layerName;
            _primPath = primPath;
        }

        public void PostUpdate()
        {
            _layerProvider.OnLayerEdit(_layerName);
        }

        public void PreUpdate()
        {
            _stage.RemovePrim(_primPath);
        }
    }
}
