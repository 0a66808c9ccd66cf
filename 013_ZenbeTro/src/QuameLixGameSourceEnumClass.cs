/*
 * Wraps a creatable COM object that returns its results as strings. EnumSources and EnumUpdate
 * return BSTRs, which the runtime copies into managed strings and frees, while EnumSourcesStart
 * returns nothing.
 */
namespace ZenbeTro {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport()]
    [Guid("EE3CE4DC-3122-4B46-A1E9-91EF05F3B832")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class QuameLixGameSourceEnumClass : IXSplitGameSourceEnum, QuameLixGameSourceEnum {
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string EnumSources([In()] uint Timeout = 0);
        
        /// <summary>
        /// pid may be omitted here and in EnumUpdate, in which case 0 is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumSourcesStart([In()] uint pid = 0);
        
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string EnumUpdate([In()] uint pid = 0);
    }
}
