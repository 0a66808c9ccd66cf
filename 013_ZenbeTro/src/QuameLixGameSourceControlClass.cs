/*
 * Wraps a creatable COM object, and the runtime forwards its calls through the listed interfaces.
 * Connect is the only method here that takes a callback object, and get_Connected returns a uint
 * read from the native object. The remaining methods pass numbers, a window handle, a path string
 * or an array to the native side, and a failure HRESULT from any of them becomes an exception.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("DB9F325D-652F-4460-8DBB-2F68E7778C4D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixGameSourceControlClass : IXSplitGameSourceControl, QuameLixGameSourceControl {
        
        /// <summary>
        /// pCB is wrapped in a COM callable wrapper so the native object can call back into managed
        /// code, and UniqueID crosses as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Connect([In()] uint pid, [In()] [MarshalAs(UnmanagedType.BStr)] string UniqueID, [In()] [MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceControlCB pCB);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint get_Connected();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HookInput([In()] uint inp);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnhookInput([In()] uint inp);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ControlWindow([In()] ulong HWND);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetupCursor([In()] uint CursorId);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetupSysCursor([In()] uint CursorId);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadCursorsDll([In()] [MarshalAs(UnmanagedType.BStr)] string CursorsDll);
        
        /// <summary>
        /// The managed System.Array is marshalled as a SAFEARRAY, which carries its element type
        /// and bounds to the native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HookGraphics([In()] System.Array Offsets);
        
        /// <summary>
        /// FrameTime may be omitted, in which case 0 is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LimitFrameRate([In()] long FrameTime = 0);
    }
}
