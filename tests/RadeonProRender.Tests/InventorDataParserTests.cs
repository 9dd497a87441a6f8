/*
 * Checks the Inventor parsers on documents opened through Documents: the assembly tree, the
 * matching of render styles and MaterialX to mesh items, the lights, and the HDR environment
 * reader. Parsers come from the builder classes, some given a MaterialX extractor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Inventor;
using InventorDataParser;
using InventorDataParser.Parsers;
using InventorDataParser.Utilities;
using InventorDataParser_v27;
using UsdDataConverter.Enums;
using UsdDataConverter.Models.ParseParameters;
using Xunit;

namespace RadeonProRender.Tests
{
    public class InventorDataParserTests
    {
        [Fact]
        public void TreeHoldsOneHeaderPerAssemblyDeepestFirst()
        {
            var root = Documents.Open("Samples/Robot.iam");
            var tree = new AssemblyParserBuilder().Build().ConstructAssembliesTree(root, root.FullFileName);

            // Nodes come deepest first, so Arm precedes its parent Robot and the root comes last;
            // names are folder/file paths, and layer names are the same paths with a leading
            // slash.
            var nodes = tree.GetSortedNodesByDepth();
            Assert.Equal(new[] { "Robot/Arm/Arm", "Robot/Robot" }, nodes.Select(n => n.Name));
            Assert.Equal(new[] { "/Robot/Arm/Arm", "/Robot/Robot" }, nodes.Select(n => n.LayerName));
            Assert.True(nodes[1].IsRoot);
        }

        [Fact]
        public void RenderStyleIsMatchedByTextureNameOrByColourWithinOnePercent()
        {
            var root = Documents.Open("Data/Styles.iam");
            var parser = new AssemblyParserBuilder().SetMaterialXParser(new InventorMaterialXParser("").ExtractMaterialX).Build();
            // Parses only the root node of the tree; Styles.iam yields one solid body, whose mesh
            // items are compared in order.
            var meshes = parser.Parse(parser.ConstructAssembliesTree(root, root.FullFileName).Root).SolidBodies.Single().MeshesData;

            // The textured item is blue too, but only its texture counts; 196 is 4/255 off blue.
            Assert.Equal(new[] { "Wood", "Blue", null, null }, meshes.Select(m => m.RenderStyle?.Name));
            // The third item matches no style but still gets a MaterialX.
            Assert.Equal("Other", meshes[2].MaterialX.Name);
            // Neither style nor MaterialX: the item is kept, for the material of its own colour.
            Assert.Null(meshes[3].MaterialX);
            // Its colour carries over as the texture's diffuse colour, the byte 90 scaled to
            // 90/255.
            Assert.Equal(90 / 255f, meshes[3].Texture.DiffuseColor[0]);
        }

        [Fact]
        public void LightsAreKeptByKindAndUnsupportedOnesAreSkipped()
        {
            var root = Documents.Open("Data/Styles.iam");
            var parser = new InventorDataParserBuilder().Build().LightsParser;

            // The two parameter sets differ only in the third and sixth flags; each yields one
            // distant light of the matching type, and neither produces an environment light.
            var cameraLights = parser.Parse(new LightsParseParams(null, root.ActiveLightingStyle, true, false, false, false));
            var staticLights = parser.Parse(new LightsParseParams(null, root.ActiveLightingStyle, false, false, false, true));

            var light = Assert.Single(cameraLights.DistantLights);
            Assert.Equal(DistantLightType.CameraLight, light.Type);
            Assert.Equal(45f, light.Angle);
            Assert.Equal(1f, light.Intensity);
            Assert.Equal(DistantLightType.StaticLight, Assert.Single(staticLights.DistantLights).Type);
            Assert.Null(cameraLights.EnvironmentLight);
        }

        [Fact]
        public void EnvironmentLightReadsTheHdrBesideTheProjectFileAndFailsWithoutIt()
        {
            var root = Documents.Open("Samples/Robot.iam");
            var parser = new InventorDataParserBuilder().Build().LightsParser;
            var parameters = new LightsParseParams(null, root.ActiveLightingStyle, false, true, true, false);

            var hdr = parser.Parse(parameters).EnvironmentLight.HdrInfo;
            Assert.EndsWith("Studio.hdr", hdr.FileFullPath);
            Assert.Equal(8, hdr.IBLWidth);

            ((Inventor.Application)root.ActiveLightingStyle.Application).FileLocations.FileLocationsFile = Path.Combine(Path.GetTempPath(), "None.ipj");
            Assert.Equal("Problem with Inventor lights", Assert.Throws<Exception>(() => parser.Parse(parameters)).Message);
        }

        [Fact]
        public void HdrReaderReadsDottedOffsetsInAnyCultureAndRejectsAMissingImageAndAnUnknownExtension()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var xml = Path.Combine(folder, "Env.xml");
            File.WriteAllText(xml, "<Environment Reflection=\"Env.hdr\" OriginOffsetX=\"1.5\" />");
            File.WriteAllText(Path.Combine(folder, "Env.hdr"), "");
            var culture = CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so reading 1.5 shows the
            // offset is parsed independently of culture; the finally restores the culture for
            // later code on this thread.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(1.5, InventorHdrReader.ReadHdr(folder, "Env").OffsetX); }
            finally { CultureInfo.CurrentCulture = culture; }

            // An absent reflection image, an image with an unsupported extension, and an absent
            // XML file each throw their own exception type.
            File.WriteAllText(xml, "<Environment Reflection=\"Env.png\" />");

            Assert.Throws<FileNotFoundException>(() => InventorHdrReader.ReadHdr(folder, "Env"));
            File.WriteAllText(Path.Combine(folder, "Env.png"), "");
            Assert.Throws<FileLoadException>(() => InventorHdrReader.ReadHdr(folder, "Env"));
            Assert.Throws<FileNotFoundException>(() => InventorHdrReader.ReadHdr(folder, "Missing"));
        }
    }
}
