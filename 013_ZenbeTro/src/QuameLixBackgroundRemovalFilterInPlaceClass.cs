/*
 * Lets managed code create and drive a native COM object through a runtime callable wrapper.
 * Constructing the class activates the COM class named by its Guid, and the runtime forwards each
 * extern method to the matching method of the interfaces the class implements.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("BBFFB4AA-9618-4230-9F80-00D7116E5083")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class QuameLixBackgroundRemovalFilterInPlaceClass : IXSplitBackgroundRemovalFilter, QuameLixBackgroundRemovalFilterInPlace {
        
        /// <summary>
        /// MediaType and Data go to the native side as plain 64-bit integers, and the runtime
        /// neither converts nor tracks whatever they refer to; SetForegroundImage passes its pair
        /// the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBackgroundImage([In()] [ComAliasName("ZenbeTro.ULONG_PTR")] ulong MediaType, [In()] [ComAliasName("ZenbeTro.ULONG_PTR")] ulong Data);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetForegroundImage([In()] [ComAliasName("ZenbeTro.ULONG_PTR")] ulong MediaType, [In()] [ComAliasName("ZenbeTro.ULONG_PTR")] ulong Data);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ProbeDevices();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void TerminateDeviceProbes();
    }
}
