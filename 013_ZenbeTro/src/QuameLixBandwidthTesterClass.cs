/*
 * Wraps a creatable COM object: `new` activates the class with this Guid, and the runtime forwards
 * every extern method to the native object, turning a failing HRESULT into an exception. With
 * ClassInterfaceType.None no class interface is exposed, so callers reach the object through the
 * two interfaces listed. A callback object handed to put_Callback is what the native side can call
 * back into.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("20C0910E-E028-4176-ADF3-21F096D6247D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixBandwidthTesterClass : IXSplitBandwidthTester, QuameLixBandwidthTester {
        
        /// <summary>
        /// Url crosses as a BSTR that the marshaller builds and frees around the call; if
        /// byterateLimit is omitted, 0 is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Start([In()] [MarshalAs(UnmanagedType.BStr)] string Url, [In()] uint byterateLimit = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Stop();
        
        /// <summary>
        /// The native object fills all four values in one call, and none of them is computed on the
        /// managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetStats(out long LastRecvBandwidth, out long LastSendBandwidth, out long AvgRecvBandwidth, out long AvgSendBandwidth);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_Callback([In()] [MarshalAs(UnmanagedType.Interface)] IXSplitBandwidthTesterCB pCB);
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitBandwidthTesterCB get_Callback();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RTMP_SendCmd([In()] [MarshalAs(UnmanagedType.BStr)] string bstrCmd);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int RTMP_ReserveAsync();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RTMP_StartTest();
    }
}
