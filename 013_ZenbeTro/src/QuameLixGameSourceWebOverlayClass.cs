/*
 * Wraps a creatable COM object with several connect variants, from Connect with a process id and
 * handle up to ChannelConnect, each adding parameters: flags, size, a custom callback, a unique id
 * and a channel id. Layer and frame results come back as interface pointers that the runtime wraps
 * for managed use, and the coordinate calls write their results through ref or out ints. Every
 * call is forwarded to the native object through the listed interfaces, and a failure HRESULT
 * becomes an exception.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("5247CFAE-966E-4D7B-A795-C3094033BABD")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixGameSourceWebOverlayClass : IXSplitGameSourceWebOverlay, QuameLixGameSourceWebOverlay {
        
        /// <summary>
        /// pSource is marshalled as an IUnknown pointer rather than a specific interface, and HWND
        /// crosses as a 64-bit signed value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Init([In()] long HWND, [In()] [MarshalAs(UnmanagedType.IUnknown)] object pSource);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Connect([In()] uint pid, [In()] ulong hHandle);
        
        /// <summary>
        /// Flags takes values from QuameLixGameSourceWebOverlayConnectFlags; width and height are
        /// unsigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Connect2([In()] uint pid, [In()] ulong hHandle, [In()] uint Flags, [In()] uint width, [In()] uint height, [In()] [MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB);
        
        /// <summary>
        /// ConnectCustom takes the callback first and the size after it, with no process id or
        /// handle, and the managed callback reaches native code through a COM callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ConnectCustom([In()] [MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In()] uint width, [In()] uint height);
        
        /// <summary>
        /// Returns the native layer interface wrapped as a managed object, and the native reference
        /// is held until the wrapper is released by collection or Marshal.ReleaseComObject.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitGameSourceWebOverlayLayer AddLayer();
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitGameSourceWebOverlayFrame GetFrameMixed();
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitGameSourceWebOverlayFrame GetFrame();
        
        /// <summary>
        /// pX and pY go in with the caller's values and come back holding whatever the native side
        /// writes, so the caller's variables are overwritten in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MapCoordsScreenToOverlay([In()] [Out()] ref int pX, [In()] [Out()] ref int pY);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetOverlayCursorCoords(out int pX, out int pY);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFramerate(out float pRender, out float pCapture);
        
        /// <summary>
        /// Connect3 extends Connect2's parameter list with a trailing UniqueID BSTR, and Flags,
        /// width and height are unsigned 32-bit values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Connect3([In()] uint pid, [In()] ulong hHandle, [In()] uint Flags, [In()] uint width, [In()] uint height, [In()] [MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In()] [MarshalAs(UnmanagedType.BStr)] string UniqueID);
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitGameSourceWebOverlayLayer AddLayer2([In()] [MarshalAs(UnmanagedType.IUnknown)] object pSource);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetOriginalResolution(out uint width, out uint height);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFramerateLastUpdate(out uint pTimestamp, out uint pConnected);
        
        /// <summary>
        /// ChannelConnect takes Connect3's parameter list with a ChannelId BSTR in front.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelConnect([In()] [MarshalAs(UnmanagedType.BStr)] string ChannelId, [In()] uint pid, [In()] ulong hHandle, [In()] uint Flags, [In()] uint width, [In()] uint height, [In()] [MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In()] [MarshalAs(UnmanagedType.BStr)] string UniqueID);
        
        /// <summary>
        /// hWndBackup may be omitted, in which case 0 is sent. The two channel coordinate calls
        /// mirror MapCoordsScreenToOverlay and GetOverlayCursorCoords with ChannelId added.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelMapCoordsScreenToOverlay([In()] [MarshalAs(UnmanagedType.BStr)] string ChannelId, [In()] [Out()] ref int pX, [In()] [Out()] ref int pY, [In()] long hWndBackup = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelGetOverlayCursorCoords([In()] [MarshalAs(UnmanagedType.BStr)] string ChannelId, out int pX, out int pY, [In()] long hWndBackup = 0);
    }
}
