/*
 * Injects XInclude references to a folder of .mtlx library files into MaterialX text. The
 * constructor scans the folder once, recursively, and every call reuses that file list. The first
 * line containing "<materialx" and all lines before it are copied line by line. The include lines
 * follow, then the rest of the text is appended unchanged.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace InventorDataParser_v27.Models {
  internal class InventorMaterialXHelper {
    /// <summary>
    /// Sum of the path lengths, used only to presize the StringBuilder. It ignores the markup
    /// around each path.
    /// </summary>
    private readonly int _adskMatLibFullSize;
    /// <summary>
    /// Stays empty when the folder is missing, so no includes are added.
    /// </summary>
    private readonly IReadOnlyList<string> _adskMatLib = new List<string>();

    public InventorMaterialXHelper(string adskMatLibPath) {
      if (Directory.Exists(adskMatLibPath)) {
        _adskMatLib = Directory.GetFiles(adskMatLibPath, "*.mtlx", SearchOption.AllDirectories).ToList();
        _adskMatLibFullSize = _adskMatLib.Sum(x => x.Length);
      } else {
        Logger.Error($"Can't find Autodesk Material Library by path: {adskMatLibPath}");
      }
    }


    public string AddIncludesWithAdskMatLib(string materialData) {
      // Null or empty input is logged and returned as is.
      if (string.IsNullOrEmpty(materialData)) {
        Logger.Error("MaterialX data shouldn't be empty");
        return materialData;
      }
      var includesLines = new StringBuilder(materialData.Length + _adskMatLibFullSize);
      var reader = new StringReader(materialData);
      var includesDone = false;
      while (!includesDone) {
        var line = reader.ReadLine();
        // If no line contains "<materialx", every line is copied with Environment.NewLine endings
        // and nothing is inserted.
        if (line == null) break;

        includesLines.AppendLine(line);
        if (line.Contains("<materialx")) {
          foreach (var includeLine in _adskMatLib) {
            includesLines.AppendLine($"\t<xi:include href=\"{includeLine}\" />");
          }
          includesDone = true;
        }
      }
      // The remaining text keeps its original line endings. ReadToEnd gives an empty string when
      // everything was already read.
      includesLines.Append(reader.ReadToEnd());
      return includesLines.ToString();
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
  }
}
