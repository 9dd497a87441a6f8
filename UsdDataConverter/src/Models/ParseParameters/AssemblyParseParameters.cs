/*
 * Bundles an Inventor assembly document, the root assembly's file name and a default render style
 * for parsing.
 */
using Inventor;
using UsdDataConverter.Interfaces;

namespace UsdDataConverter.Models.ParseParameters
{
    public class AssemblyParseParameters
    {
        public AssemblyDocument Assembly { get; set; }
        public string RootAssemblyFilename { get; set; }
        public RenderStyle DefaultRenderStyle { get; set; }
    }
}
