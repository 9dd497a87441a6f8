/*
 * Checks where InventorMaterialXHelper puts the include for a library folder holding one .mtlx
 * file: on the line right after the opening materialx tag, tab-indented, with the file's full
 * path.
 */
using System;
using System.IO;
using InventorDataParser_v27.Models;
using Xunit;

namespace RadeonProRender.Tests
{
    public class MaterialXTests
    {
        [Fact]
        public void LibraryIncludesGoRightAfterTheMaterialxLine()
        {
            var library = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Lib")).FullName;
            File.WriteAllText(Path.Combine(library, "Base.mtlx"), "<materialx />");

            var lines = new InventorMaterialXHelper(library)
                .AddIncludesWithAdskMatLib("<?xml version=\"1.0\"?>\n<materialx version=\"1.38\">\n  <nodegraph />\n</materialx>")
                .Split('\n');

            // TrimEnd drops any carriage return, so the check holds for either line ending.
            Assert.Equal($"\t<xi:include href=\"{Path.Combine(library, "Base.mtlx")}\" />", lines[2].TrimEnd('\r'));
            Assert.Equal("  <nodegraph />", lines[3].TrimEnd('\r'));
        }
    }
}
