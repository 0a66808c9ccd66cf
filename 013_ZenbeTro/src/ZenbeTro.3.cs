/*
 * Declares managed wrappers for COM coclasses and two enums, so .NET code can create native
 * render, crop/resize and split-process objects and call them through their interfaces. Each class
 * is ComImport with a fixed Guid, so constructing it with new asks COM to create the object for
 * that CLSID. Each extern InternalCall method has no managed body, and the runtime forwards the
 * call to the native object. Two classes expose the same typed property accessors, looked up by a
 * name passed as a BSTR. The others pass frames or format lists to native code as raw addresses.
 */
namespace ZenbeTro
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterface None means no class interface is generated for COM clients, so the object is
    /// reached only through the interfaces listed after the colon.
    /// </summary>
    [Guid("74E8E6AA-2EC2-489C-9016-10FDD3DDB00E"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class VHCOMRenderEngine3ObjectBkgRemClass : IVHCOMConfigMap, VHCOMRenderEngine3ObjectBkgRem
    {
        /// <summary>
        /// Each scalar property is keyed by a name string marshalled as a BSTR. Its getter and
        /// setter share one DispId (202 here), which is how a dispatch property pairs its get and
        /// put, and SpecialName marks the get_/set_ pair as accessors.
        /// </summary>
        [DispId(202), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(202), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
        [DispId(203), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(203), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);
        [DispId(204), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(204)]
        public virtual extern void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(205), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [SpecialName, DispId(205), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [MarshalAs(UnmanagedType.BStr), In] string pVal);
        /// <summary>
        /// Rectangle, size and point values come back through out parameters, so each getter and
        /// putter is a plain method with its own DispId (206 to 211) rather than one shared
        /// property id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(206)]
        public virtual extern void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        [DispId(207), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
        [DispId(208), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        [DispId(209), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(210)]
        public virtual extern void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
        [DispId(211), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
        /// <summary>
        /// 0xd4 is 212, the next id after 211. The map is marshalled as an interface pointer, not
        /// copied into managed values.
        /// </summary>
        [DispId(0xd4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertyMap([MarshalAs(UnmanagedType.Interface), In] IVHCOMPropertyMap pMap);
    }

    /// <summary>
    /// A creatable coclass that accepts frames from managed code through a single method.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, Guid("8609880D-2E99-4AEB-AF2F-58B7DCB46A8A"), ClassInterface(ClassInterfaceType.None)]
    public class VHCOMRenderEngineExtSrc2Class : IVHCOMRenderEngineExtSrc2, VHCOMRenderEngineExtSrc2
    {
        /// <summary>
        /// ptrData is an address carried in a 64-bit integer, so the marshaller neither copies nor
        /// pins the buffer. The caller must keep that memory valid and unmoved until the call
        /// returns, and must size it to match width and height.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void SendFrame([In] uint width, [In] uint height, [In] long ptrData);
    }

    /// <summary>
    /// No explicit values are assigned, so members count up from zero in declaration order: Default
    /// is 0 and PremulDependent is 5. Reordering or inserting members changes the numbers that
    /// reach native code.
    /// </summary>
    public enum VHCOMRenderEngineRenderMode
    {
        eRenderMode_Default,
        eRenderMode_Alpha,
        eRenderMode_NoAlpha,
        eRenderMode_PremulAlpha,
        eRenderMode_SepAlpha,
        eRenderMode_PremulDependent
    }

    /// <summary>
    /// A coclass reached through three interfaces, whose format methods take native data by address
    /// rather than as marshalled arrays.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("65014ED9-3651-483A-94AA-0DDDE28B6154"), ComImport]
    public class VHCOMSplitProcSourceClass : IVHSplitProcSource, VHCOMSplitProcSource, IXSplitFileSourceFilter
    {
        /// <summary>
        /// pFormats is a pointer-sized address, aliased to ULONG_PTR. FormatCount tells the native
        /// side how many entries to read from it, so the count must not exceed what the buffer at
        /// that address holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetSupportedFormats([In, ComAliasName("ZenbeTro.ULONG_PTR")] ulong pFormats, [In] uint FormatCount);
        /// <summary>
        /// Takes one address in the same raw form as pFormats, so the same lifetime rule applies to
        /// the memory behind it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetDefaultFormat([ComAliasName("ZenbeTro.ULONG_PTR"), In] ulong pFormat);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RunPanel();
    }

    /// <summary>
    /// Exposes the same name-keyed accessors with the same DispIds as
    /// VHCOMRenderEngine3ObjectBkgRemClass, so code written against IVHCOMConfigMap can configure
    /// either object the same way.
    /// </summary>
    [Guid("6978EC4B-C2B1-4A35-B6C3-977E3E8421D0"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class VHCropResizeClass : IVHCOMConfigMap, VHCropResize
    {
        [DispId(202), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(202)]
        public virtual extern void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(203)]
        public virtual extern long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(203), SpecialName]
        public virtual extern void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);
        [DispId(204), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [SpecialName, DispId(204), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(205)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(205), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [MarshalAs(UnmanagedType.BStr), In] string pVal);
        [DispId(206), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(207)]
        public virtual extern void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
        [DispId(208), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        [DispId(209), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
        [DispId(210), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
        [DispId(211), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
        [DispId(0xd4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void put_PropertyMap([MarshalAs(UnmanagedType.Interface), In] IVHCOMPropertyMap pMap);
    }

    /// <summary>
    /// Only one member is declared, so 0 and every other value have no name in this enum, though
    /// casts from any integer still compile.
    /// </summary>
    public enum VHSplitProcSourceFlags
    {
        NoRgbFlip = 2
    }

    /// <summary>
    /// A creatable coclass that takes frames through one method with DispId 5.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("3ACAC5A8-0139-46CB-B0F8-8F5558B75EC2"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class VHSplitProcTargetClass : IVHSplitProcTarget, VHSplitProcTarget
    {
        /// <summary>
        /// Start and Stop travel as 64-bit values, and pData is an address held in a long, so the
        /// marshaller neither copies nor pins the buffer. lData goes alongside it as a 32-bit int,
        /// and the caller must keep the memory valid until the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        public virtual extern void SendFrame([In] long Start, [In] long Stop, [In] long pData, [In] int lData);
    }
}
