/*
 * Gives out one USD stage per path and caches each one, so repeated requests for the same path
 * return the same stage. In IPC mode each stage comes from the layer provider as a newly added
 * layer. In export-to-file mode each stage belongs to a new in-memory USD.NET scene, and the root
 * stage is also kept in its own field.
 */
using pxr;
using System.Collections.Generic;
using UsdDataConverter.Models.IPC;
using USD.NET;

namespace UsdDataConverter.Models
{
    internal class UsdStageManger
    {
        private readonly Dictionary<string, UsdStage> _stages;
        private readonly LayerProvider _layerProvider;
        private readonly bool _isExportToFile;

        private UsdStage _rootStage;

        public UsdStageManger(LayerProvider layerProvider, bool exportToFile)
        {
            _stages = new Dictionary<string, UsdStage>();
            _layerProvider = layerProvider;
            _isExportToFile = exportToFile;
        }

        public UsdStage GetStage(string stagePath, bool isRoot)
        {
            if (_stages.ContainsKey(stagePath))
            {
                return _stages[stagePath];
            }

            // In export mode the first root stage is kept. A later root request with a different
            // path returns that same stage, and no new entry is cached.
            if (_isExportToFile & isRoot) { return GetRootStage(stagePath); }

            var stage = ConstructStage(stagePath, isRoot);
            // Dictionary.Add throws on a duplicate key, but the ContainsKey check above rules that
            // out.
            _stages.Add(stagePath, stage);
            return stage;
        }

        UsdStage GetRootStage(string stagePath)
        {
            if (_rootStage != null) { return _rootStage; }

            _rootStage = ConstructStage(stagePath, true);
            _stages.Add(stagePath, _rootStage);
            return _rootStage;
        }

        UsdStage ConstructStage(string sectionPath, bool isRoot)
        {
            if (!_isExportToFile)
            {
                // The root flag is used only here. In export mode it doesn't change how the stage
                // is created.
                return _layerProvider.AddLayerAndGetStage(sectionPath, isRoot);
            }
            var scene = Scene.Create();
            return scene.Stage;
        }
    }
}
