/*
 * Groups what was gathered for one Inventor assembly: a header naming the document, its scene node
 * and its output layer and folder, prototypes keyed by string, and solid bodies.
 */
using Inventor;
using System.Collections.Generic;

namespace UsdDataConverter.Models.InventorData
{
    public class InventorAssembly
    {
        public InventorAssembly(Dictionary<string, InventorPrototype> prototypes, IList<InventorSolidBody> solidBodies, InventorAssemblyHeader header)
        {
            // The dictionary and list are kept by reference, so later changes by the caller show
            // through these properties.
            Prototypes = prototypes;
            SolidBodies = solidBodies;
            Header = header;
        }

        public Dictionary<string, InventorPrototype> Prototypes { get; }
        public IList<InventorSolidBody> SolidBodies { get; }
        public InventorAssemblyHeader Header { get; }
    }

    public class InventorAssemblyHeader
    {
        public InventorAssemblyHeader(AssemblyDocument document, OGSSceneNode sceneNode, string name, string layerName, string folderName, string documentId, int depth, bool isRoot)
        {
            Name = name;
            Depth = depth;
            IsRoot = isRoot;
            LayerName = layerName;
            FolderName = folderName;
            Id = documentId;
            Document = document;
            SceneNode = sceneNode;
            // The identifier comes from sceneNode.Document, not from the document argument, so
            // sceneNode must be non-null or construction fails here.
            Identifier = InventorAssemblyIdentifier.Create(sceneNode.Document); 
        }

        public InventorAssemblyIdentifier Identifier { get; }
        public string LayerName { get; }

        public string FolderName { get; }
        public string Name { get; }
        public string Id { get; }
        public int Depth { get; }
        public bool IsRoot { get; }
        public AssemblyDocument Document { get; }
        public OGSSceneNode SceneNode { get; }
    }
}
