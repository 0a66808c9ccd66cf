/*
 * Wraps a creatable COM object whose methods mostly return text, through out BSTR parameters or a
 * BSTR return value, which the runtime copies into managed strings and frees. The DispIds are 1, 2
 * and 5 to 8, skipping 3 and 4. Calls go to the native object through the listed interfaces.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("89786ADD-D780-4686-A834-13FC06151A7A")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixHelpersClass : IXSplitHelpers, QuameLixHelpers {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCameraUsedProcessListForMoniker([In()] [MarshalAs(UnmanagedType.BStr)] string Moniker, [MarshalAs(UnmanagedType.BStr)] out string List);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetAssociatedAudioSourceForVideo([In()] [MarshalAs(UnmanagedType.BStr)] string VideoMoniker, [MarshalAs(UnmanagedType.BStr)] out string AudioMoniker);
        
        /// <summary>
        /// One call fills both Speed and SpeedStr, giving the result as an int and as text.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetUSBDeviceConnectionSpeed([In()] [MarshalAs(UnmanagedType.BStr)] string Moniker, out int Speed, [MarshalAs(UnmanagedType.BStr)] out string SpeedStr);
        
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string ReadVST3Effects([In()] [MarshalAs(UnmanagedType.BStr)] string Module);
        
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RedoMp4([In()] [MarshalAs(UnmanagedType.BStr)] string File, [In()] [MarshalAs(UnmanagedType.BStr)] string Timestamps);
        
        /// <summary>
        /// ppszInstancePath is an LPWStr, not a BSTR: the marshaller copies it and releases the
        /// native buffer with CoTaskMemFree, so the native side must allocate it with the COM task
        /// allocator.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDeviceInstancePath([In()] [MarshalAs(UnmanagedType.BStr)] string szMoniker, [MarshalAs(UnmanagedType.LPWStr)] out string ppszInstancePath);
    }
}
