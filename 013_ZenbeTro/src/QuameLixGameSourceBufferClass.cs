/*
 * Wraps a creatable COM object that also raises events. ComSourceInterfaces names the source
 * interface as a double-nul-terminated list, and because the class implements its _Event
 * interface, managed handlers can subscribe while the runtime wires them through COM connection
 * points. Method calls are forwarded to the native object through the listed interfaces.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("F2FBBB76-DD94-4557-8EE1-C43E09B5A065")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("ZenbeTro._IXSplitGameSourceBufferEvents\0\0")]
    public class QuameLixGameSourceBufferClass : IXSplitGameSourceBuffer, QuameLixGameSourceBuffer, _IXSplitGameSourceBufferEvents_Event {
        
        /// <summary>
        /// pid and Handle are plain unsigned 32-bit and 64-bit values, and UniqueID is a BSTR.
        /// </summary>
        [DispId(0x60020000)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetSource([In()] uint pid, [In()] ulong Handle, [In()] [MarshalAs(UnmanagedType.BStr)] string UniqueID);
        
        /// <summary>
        /// BufferLength is an unsigned 32-bit value, so a negative length cannot be expressed.
        /// </summary>
        [DispId(0x60020001)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBufferLength([In()] uint BufferLength);
        
        [DispId(0x60020002)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DumpBuffer([In()] [MarshalAs(UnmanagedType.BStr)] string TargetFile);
        
        [DispId(0x60020003)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetRecording([In()] [MarshalAs(UnmanagedType.BStr)] string TargetFile);
        
        [DispId(0x60020004)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetNdi([In()] [MarshalAs(UnmanagedType.BStr)] string StreamDescr);
    }
}
