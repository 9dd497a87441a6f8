// Stand-in for Autodesk Inventor's interop enumerations (the host CAD system is not available
// here): only the members the add-in and its libraries use. The OGS values and the light types
// carry Inventor's numbers.
namespace Inventor
{
    public enum DocumentTypeEnum
    {
        kUnknownDocumentObject = 12289,
        kPartDocumentObject = 12290,
        kAssemblyDocumentObject = 12291,
        kDrawingDocumentObject = 12292,
    }

    public enum LightTypeEnum
    {
        kModelSpaceLight = 52993,
        kViewSpaceLight = 52994,
        kGroundPlaneSpaceLight = 52995,
    }

    public enum OGSMaterialStringTypeEnum
    {
        kNoneOGSMaterialStringType = 122881,
        kProteinSchemeStringType = 122882,
        kMaterialXStringType = 122883,
    }

    public enum StyleSourceTypeEnum { kPartRenderStyle, kOverrideRenderStyle }

    public enum CachedGraphicsOptionsEnum { kCachedGraphicsFoundForExpress, kCachedGraphicsNotFoundForExpress }

    public enum InterfaceStyleEnum { kRibbonInterface, kTraditionalInterface }

    public enum CommandBarTypeEnum { kRegularCommandBar }

    public enum CommandTypesEnum { kShapeEditCmdType, kQueryOnlyCmdType, kFilePropertyEditCmdType, kNonShapeEditCmdType }

    public enum ButtonDisplayEnum { kDisplayTextInLearningMode, kAlwaysDisplayText, kNoTextWithIcon }

    public enum EventTimingEnum { kBefore, kAfter, kAbort }

    public enum HandlingCodeEnum { kEventNotHandled, kEventHandled, kEventCanceled }
}
