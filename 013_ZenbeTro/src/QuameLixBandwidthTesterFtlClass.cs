/*
 * Runtime callable wrapper for a creatable COM class with the same method set as
 * QuameLixBandwidthTesterClass but its own Guid, so construction activates a different native
 * implementation. The runtime forwards calls through the listed interfaces, and a failure HRESULT
 * becomes a managed exception rather than a return value.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("258123F1-8F4D-4728-B988-B700AE6493D3")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixBandwidthTesterFtlClass : IXSplitBandwidthTester, QuameLixBandwidthTesterFtl {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Start([In()] [MarshalAs(UnmanagedType.BStr)] string Url, [In()] uint byterateLimit = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Stop();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetStats(out long LastRecvBandwidth, out long LastSendBandwidth, out long AvgRecvBandwidth, out long AvgSendBandwidth);
        
        /// <summary>
        /// A managed callback passed here is exposed to native code through a COM callable wrapper.
        /// get_Callback hands back whatever interface the native object holds, wrapped for managed
        /// use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_Callback([In()] [MarshalAs(UnmanagedType.Interface)] IXSplitBandwidthTesterCB pCB);
        
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IXSplitBandwidthTesterCB get_Callback();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RTMP_SendCmd([In()] [MarshalAs(UnmanagedType.BStr)] string bstrCmd);
        
        /// <summary>
        /// The int is the method's native return value, and an error HRESULT throws instead of
        /// returning.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int RTMP_ReserveAsync();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RTMP_StartTest();
    }
}
