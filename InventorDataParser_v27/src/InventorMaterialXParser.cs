/*
 * Turns a render object into an InventorMaterialXRaw. Objects that are not OGSRenderItem yield
 * null. Otherwise the item's MaterialX string is fetched, and the helper inserts include lines for
 * the library folder given to the constructor. The result is paired with the surface shader name.
 * Any exception is logged with the item's texture filename, and null is returned.
 */
using Inventor;
using InventorDataParser_v27.Models;
using NLog;
using System;
using UsdDataConverter.Models.InventorData;

namespace InventorDataParser_v27 {
  public class InventorMaterialXParser {
    private readonly InventorMaterialXHelper _materialXHelper;

    public InventorMaterialXParser(string adskMatLibPath) {
      _materialXHelper = new InventorMaterialXHelper(adskMatLibPath);
    }

    public InventorMaterialXRaw ExtractMaterialX(object obj) {
      // The pattern match both tests the type and casts, so a null obj also gives null.
      return obj is OGSRenderItem item ? ExtractMaterialXData(item) : null;
    }

    private InventorMaterialXRaw ExtractMaterialXData(OGSRenderItem renderItem) {
      InventorMaterialXRaw materialXRaw = null;
      try {
        renderItem.GetMaterialString(
                OGSMaterialStringTypeEnum.kMaterialXStringType,
                out var materialXString,
                out var surfaceShader);
        materialXString = _materialXHelper.AddIncludesWithAdskMatLib(materialXString);
        materialXRaw = new InventorMaterialXRaw(surfaceShader, materialXString);
      } catch (Exception e) {
        Logger.Error(
            $"Can't get Autodesk MaterialX data Library for the item: {renderItem.TextureFilename}\n" +
            $" Reason: {e.Message}");
        return materialXRaw;
      }
      return materialXRaw;
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
  }
}
