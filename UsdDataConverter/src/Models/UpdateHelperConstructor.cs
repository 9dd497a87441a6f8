/*
 * Creates UpdateHelper objects that all share one layer provider, so callers pass only the stage,
 * the layer and optionally a prim path.
 */
using pxr;
using UsdDataConverter.Models.IPC;

namespace UsdDataConverter.Models
{
    public class UpdateHelperConstructor
    {
        private readonly LayerProvider _layerProvider;
        public UpdateHelperConstructor(LayerProvider layerProvider)
        {
            _layerProvider = layerProvider;
        }

        /// <summary>
        /// With no explicit path, the layer name also serves as the prim path.
        /// </summary>
        public UpdateHelper ConstructHelper(UsdStage stage, string layerName) => new UpdateHelper(_layerProvider, stage, layerName, layerName);
        public UpdateHelper ConstructHelper(UsdStage stage, string layerName, SdfPath primPath) => new UpdateHelper(_layerProvider, stage, layerName, primPath);
    }
}
