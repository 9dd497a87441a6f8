/*
 * Builds a flat lookup of the assemblies reachable in an Inventor scene graph, keyed by assembly
 * identifier. Construct clears the lookup and adds a depth-0 header for the given root. FillTree
 * then walks sub scene nodes recursively, adding a header for each assembly node and descending
 * only through assemblies. Each header's folder path is built from its parent's folder, and its
 * USD paths are derived from that folder. Callers then query by identifier or get all headers
 * ordered deepest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UsdDataConverter.Interfaces;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser.Models
{
    internal partial class AssembliesTree : IInventorAssembliesTree
    {
        public AssembliesTree() 
        {
           _assemblyNodes = new Dictionary<InventorAssemblyIdentifier, InventorAssemblyHeader>();
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region IInventorAssembliesTree

        public InventorAssemblyHeader Root => _root;

        public int TreeSize => _assemblyNodes.Count;

        public InventorAssemblyHeader this[InventorAssemblyIdentifier identifier]
        {
            // Returns null rather than throwing for an identifier that is not in the tree.
            get { return _assemblyNodes.ContainsKey(identifier) ? _assemblyNodes[identifier] : null;}
        }

        public void Clear()
        {
            _assemblyNodes.Clear();
        }

        public IReadOnlyList<InventorAssemblyHeader> GetSortedNodesByDepth() 
        {
            var res = _assemblyNodes.Values.ToList();
            // Orders by Depth descending, so depths 0, 2, 1 come out as 2, 1, 0 and nested
            // assemblies come before the assemblies that contain them.
            res.Sort((l, r) => l.Depth < r.Depth ? 1 : l.Depth > r.Depth ? -1 : 0);
            return res.AsReadOnly();
        }

        public bool IsContains(InventorAssemblyIdentifier identifier) 
        {
            return _assemblyNodes.ContainsKey(identifier);
        }

        public void Construct(Inventor.OGSSceneNode root, string rootFullFileName)
        {
            Logger.Debug("Fill assembly tree");
            _assemblyNodes.Clear();
            // The root gets depth 0 and an empty domain, so its folder is just its file name; its
            // children start at depth 1 under that folder.
            _root = ConstructAssemblyHeader(root, rootFullFileName, 0, "");
            _assemblyNodes.Add(_root.Identifier, _root);
            FillTree(root, _root.FolderName, 1);
        }

        #endregion
        #region Private

        /// <summary>
        /// Overload that takes the file path from the scene node's own document.
        /// </summary>
        private InventorAssemblyHeader ConstructAssemblyHeader(
            Inventor.OGSSceneNode sceneNode, 
            int nodeDepth, 
            string domainFileName="")
        {
            return ConstructAssemblyHeader(
                sceneNode, sceneNode.Document.FullFileName, nodeDepth, domainFileName);
        }

        private InventorAssemblyHeader ConstructAssemblyHeader(
            Inventor.OGSSceneNode sceneNode, 
            string fullFileName,
            int nodeDepth=0, 
            string domainFileName="")
        {
            // Example: root C:\x\Main.iam gives folder Main, relative path Main/Main and prim path
            // /Main/Main; a child Sub.iam under it gives Main/Sub, Main/Sub/Sub and /Main/Sub/Sub.
            string clearFileName = System.IO.Path.GetFileNameWithoutExtension(fullFileName);
            var folderName = (!string.IsNullOrEmpty(domainFileName))
                ? $"{domainFileName}/{clearFileName}"
                : clearFileName;
            string relativeUsdPath = $"{folderName}/{clearFileName}";
            string usdPrimPath = $"/{relativeUsdPath}";

            // The cast needs an assembly document; FillTree checks the type before calling, while
            // the root's type is up to the caller of Construct.
            var doc = (Inventor.AssemblyDocument)sceneNode.Document;
            string internalName = doc.InternalName;

            return new InventorAssemblyHeader(
                doc,
                sceneNode,
                relativeUsdPath, 
                usdPrimPath,
                folderName,
                internalName, 
                nodeDepth, 
                nodeDepth==0);
        }

        private void FillTree(Inventor.OGSSceneNode sceneNode, string parentNodePath, int depth)
        {
            if (sceneNode == null || sceneNode.SubSceneNodes == null) 
            {
                return;
            }

            foreach (Inventor.OGSSceneNode node in sceneNode.SubSceneNodes)
            {
                // Part nodes and nodes without a document are neither added nor descended into.
                if (node.Document != null && node.Document.DocumentType == Inventor.DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    var data = ConstructAssemblyHeader(node, depth, parentNodePath);
                    // An assembly reached more than once keeps the header from its first visit,
                    // but each occurrence is still descended into, with its own folder path.
                    if (!_assemblyNodes.ContainsKey(data.Identifier))
                    {
                        _assemblyNodes.Add(data.Identifier, data);
                    }
                    FillTree(node, data.FolderName, depth + 1);
                }
            }
        }

        #endregion
    }
}
