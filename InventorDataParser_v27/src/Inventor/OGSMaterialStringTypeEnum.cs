/*
 * Defines the formats a render item's material string can be requested in; the parser requests
 * only kMaterialXStringType.
 */
namespace Inventor
{


#pragma warning disable 1591

	[System.Runtime.InteropServices.GuidAttribute("5D456FFB-A5F9-40E2-878B-99450C4F6A7D")]
	[System.Runtime.InteropServices.TypeIdentifierAttribute("D98A091D-3A0F-4C3E-B36E-61F62068D488", "Inventor.OGSMaterialStringTypeEnum")]
	public enum OGSMaterialStringTypeEnum
	{
		kNoneOGSMaterialStringType = 122881,
		kProteinSchemeStringType = 122882,
		kMaterialXStringType = 122883,
	}

#pragma warning restore 1591
}
