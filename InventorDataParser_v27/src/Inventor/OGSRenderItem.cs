/*
 * Declares a late-bound COM dispatch interface over a render item. It exposes the item's texture
 * filename and one call that returns a material description string, plus an item name, in the
 * requested format.
 */
namespace Inventor
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

#pragma warning disable 1591

	[ComImport]
	[Guid("429D036C-4F9D-4F72-9F77-AB5789FCC6E9")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[System.Runtime.InteropServices.TypeIdentifierAttribute()]
	public interface OGSRenderItem
	{
		[DispId(100705549)]
		string TextureFilename
		{
			[DispId(100705549)]
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Both outputs are BSTRs. The parser reads the first as MaterialX text and keeps the
		/// second as the surface shader name.
		/// </summary>
		[DispId(100705554)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void GetMaterialString([In] OGSMaterialStringTypeEnum sType, [Out, MarshalAs(UnmanagedType.BStr)] out string materialX, [Out, MarshalAs(UnmanagedType.BStr)] out string itemName);
	}
#pragma warning restore 1591
}
