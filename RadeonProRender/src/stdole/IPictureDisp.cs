/*
 * COM import of the OLE picture dispatch interface, so managed code can read a picture's Handle
 * through IDispatch late binding.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace stdole
{
    [ComImport]
    [Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    [DefaultMember("Handle")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPictureDisp
    {
        /// <summary>
        /// Dispatch id 0 makes Handle the interface's default value property.
        /// </summary>
        [DispId(0)]
        int Handle { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }
    }
}
