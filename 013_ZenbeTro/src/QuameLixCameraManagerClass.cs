/*
 * Wraps a creatable COM object whose six methods carry DispIds 1 to 6, so they can be reached
 * through late-bound dispatch as well as through the listed interfaces. Construction activates the
 * COM class with this Guid, and every string argument crosses as a BSTR. A failure HRESULT from
 * any call surfaces as a managed exception.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("A45F5100-4436-493D-8FB6-6802A478219C")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixCameraManagerClass : IXSplitCameraManager, QuameLixCameraManager {
        
        /// <summary>
        /// Id and FriendlyName are marshalled as separate BSTRs, while UnregisterCamera takes only
        /// Id.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterCamera([In()] [MarshalAs(UnmanagedType.BStr)] string Id, [In()] [MarshalAs(UnmanagedType.BStr)] string FriendlyName);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UnregisterCamera([In()] [MarshalAs(UnmanagedType.BStr)] string Id);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StartManager();
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopManager();
        
        /// <summary>
        /// SetServer and SetClient each take one BSTR Channel parameter and differ only in the
        /// native method they reach.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetServer([In()] [MarshalAs(UnmanagedType.BStr)] string Channel);
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetClient([In()] [MarshalAs(UnmanagedType.BStr)] string Channel);
    }
}
