/*
 * Converts an Inventor assembly hierarchy into one USD stage per assembly. Fill asks the parser
 * for an assemblies tree and walks its nodes sorted by depth. For each node it parses the
 * assembly, fetches a stage by layer name and fills it. It keeps each assembly and its stage keyed
 * by identifier. Update later refills one stored stage in place inside an update helper, and
 * ExportToDirectory writes every stored root layer to disk. MaterialX data is handled by a shared
 * provider, exported either to files or by IPC.
 */
using System;
using System.Collections.Generic;
using UsdDataConverter.Enums;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;
using UsdDataConverter.Models.IPC;
using UsdDataConverter.Models.UsdModels;
using UsdDataConverter.Utilities;
using Inventor;
using pxr;
using System.IO;

namespace UsdDataConverter.Models.SceneSections
{
    class GeometrySection : IDisposable
    {
        private readonly IAssembliesParser _dataParser;
        private readonly GeometryStageParameters _stageParameters;
        private readonly UsdStageManger _stageManager;
        private readonly UpdateHelperConstructor _updateHelperConstructor;
        private readonly Dictionary<InventorAssemblyIdentifier, UsdAssemblyWrapper> _usdAssemblies;
        private readonly IpcDataProviders _dataProviders;
        private IInventorAssembliesTree _assembliesTree;


        public GeometrySection(UsdStageManger stageManager, UpdateHelperConstructor helperConstructor, IAssembliesParser dataParser,
            GeometryStageParameters stageParameters)
        {
            _stageManager = stageManager;
            _updateHelperConstructor = helperConstructor;
            _dataParser = dataParser;
            _stageParameters = stageParameters;
            _dataProviders = stageParameters.IpcDataProviders;
            _usdAssemblies = new Dictionary<InventorAssemblyIdentifier, UsdAssemblyWrapper>();
        }

        /// <summary>
        /// Null until Fill has built the assemblies tree.
        /// </summary>
        public string SectionPath { get => _assembliesTree?.Root?.Name;  }

        public void Dispose()
        {
            _usdAssemblies.Clear();
            _assembliesTree?.Clear();
        }

        public void ExportToDirectory(string exportDirectory)
        {
            // Export runs only when file export is configured. Otherwise MaterialX goes out by IPC
            // during Fill and Update instead.
            if (!_stageParameters.ExportToFile) return;

            if (!Directory.Exists(exportDirectory))
                Directory.CreateDirectory(exportDirectory);

            foreach (var wrapper in _usdAssemblies.Values)
            {
                // The path is built with '/' and then converted. Directory "out", name "Gear" and
                // format text "usda" give "out/Gear.usda", which becomes "out\Gear.usda" on
                // Windows.
                var filename = (exportDirectory + "/" + wrapper.Assembly.Header.Name + "." + _stageParameters.UsdFormat.ToFileFormat()).Replace('/', Path.DirectorySeparatorChar);
                wrapper.Stage.GetRootLayer().Export(filename);
            }

            // MaterialX resources go under the root's FolderName. This reads the tree, so Fill
            // must have run first.
            _dataProviders.MaterialXProvider.ExportToDirectory(exportDirectory + "/" + _assembliesTree.Root.FolderName);   
        }

        public void Fill(IProgressReporter progressReporter)
        {
            Logger.Debug("Fill geometry scene section");
            try
            {
                _assembliesTree = _dataParser.ConstructAssembliesTree(_stageParameters.AssemblyDocument, _stageParameters.AssemblyFilename);

                Logger.Debug("Start proccess subassemblies");

                // Integer division gives the step per node. A tree of 4 gives 25, a tree over 100
                // gives 0, and a size of 0 throws DivideByZeroException.
                progressReporter?.Start(100 / _assembliesTree.TreeSize);

                // The storage path is set before any node is filled. A root folder "Car" with
                // format text "usda" gives "Car.usda_resources".
                _dataProviders
                    .MaterialXProvider
                    .ChangeStoragePath(_assembliesTree.Root.FolderName + "." + _stageParameters.UsdFormat.ToFileFormat() + "_resources");
                foreach (var header in _assembliesTree.GetSortedNodesByDepth())
                {
                    var assembly = _dataParser.Parse(header);
                    // Each node gets its own stage looked up by layer name, and the root flag is
                    // passed to the manager.
                    var stage = _stageManager.GetStage(header.LayerName, header.IsRoot);
                    GeometryUsdStageFiller.FillStage(stage, assembly, _stageParameters.UsdFormat, _dataProviders.MaterialXProvider);
                    var wrapper = new UsdAssemblyWrapper
                    {
                        Assembly = assembly,
                        Stage = stage
                    };
                    // Add throws on an identifier already present, so a second Fill without
                    // Dispose fails at the first node.
                    _usdAssemblies.Add(header.Identifier, wrapper);
                    progressReporter?.Update();
                }

                if (!_stageParameters.ExportToFile)
                {
                    _dataProviders.MaterialXProvider.ExportByIpc();
                }
            }
            finally
            {
                // Finish runs even when parsing or filling throws.
                progressReporter?.Finish();
            }
        }

        public bool IsContainsDocument(InventorAssemblyIdentifier identifier) => _assembliesTree.IsContains(identifier);

        public void Update(InventorAssemblyIdentifier assemblyIdentifier)
        {
            // Identifiers outside the tree are logged and ignored. A null tree before Fill would
            // throw here.
            if (!IsContainsDocument(assemblyIdentifier))
            {
                Logger.Warn($"Didn't find an assembly: '{assemblyIdentifier}' in '{_assembliesTree.Root.Name}'");
                return;
            }

            var usdAssembly = _usdAssemblies[assemblyIdentifier];
            var updateHelper = _updateHelperConstructor.ConstructHelper(usdAssembly.Stage, usdAssembly.Assembly.Header.Name.GetLayerName(), usdAssembly.Stage.GetDefaultPrim().GetPath());
            updateHelper.PreUpdate();
            // The header is parsed again and the wrapper's assembly replaced. The existing stage
            // is then refilled rather than recreated.
            usdAssembly.Assembly = _dataParser.Parse(usdAssembly.Assembly.Header);
            GeometryUsdStageFiller.FillStage(usdAssembly.Stage, usdAssembly.Assembly, _stageParameters.UsdFormat, _dataProviders.MaterialXProvider);
            if (!_stageParameters.ExportToFile)
            {
                _dataProviders.MaterialXProvider.ExportByIpc();
            }
            updateHelper.PostUpdate();
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Pairs a parsed assembly with its stage. Update swaps the Assembly while keeping the
        /// Stage.
        /// </summary>
        private class UsdAssemblyWrapper
        {
            public InventorAssembly Assembly { get; set; }
            public UsdStage Stage { get; set; }
        }
    }
}
