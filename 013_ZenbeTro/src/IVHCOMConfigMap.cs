/*
 * Declares a dual interface of typed named properties. Each getter or setter takes a property name
 * as a BSTR and reads or writes a 32-bit unsigned, 64-bit signed or unsigned, string, rectangle,
 * size or point value, and put_PropertyMap accepts a whole property map. IVHCOMGraph repeats the
 * same member list with the same DispIds.
 */
namespace ZenbeTro
{
  using System;
  using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
  using TypeLibTypeAttribute = System.Runtime.InteropServices.TypeLibTypeAttribute;
  using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
  using DispIdAttribute = System.Runtime.InteropServices.DispIdAttribute;
  using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
  using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
  using InAttribute = System.Runtime.InteropServices.InAttribute;
  using TypeLibTypeFlags = System.Runtime.InteropServices.TypeLibTypeFlags;
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

  /// <summary>
  /// Derives from IVHCOMPropertyMap, but as a COM import interface it takes vtable slots only from
  /// the members declared here, in declaration order after IDispatch's.
  /// </summary>
  [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("1772CE4B-3075-42E3-9582-B5CA4339B127")]
  public interface IVHCOMConfigMap : IVHCOMPropertyMap
  {
    /// <summary>
    /// Getter and setter share a DispId, so when they are called by dispatch the invoke kind and
    /// not the id separates the read from the write.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(202)]
    uint get_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(202)]
    void set_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
    /// <summary>
    /// Values cross as 64-bit signed integers; for example 5000000000 survives a round trip here
    /// but would not fit the 32-bit member.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(203)]
    long get_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(203)]
    void set_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop, long pVal);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
    ulong get_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
    void set_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
    /// <summary>
    /// The returned BSTR is copied into a managed string and then freed by the marshaler.
    /// </summary>
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
    string get_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
    void set_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In][MarshalAs(UnmanagedType.BStr)] string pVal);
    /// <summary>
    /// Unlike the scalar members, rectangle, size and point use separate DispIds for get and put
    /// (206/207, 208/209 and 210/211), and their getters return the parts through out ints instead
    /// of a struct.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(206)]
    void get_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(207)]
    void put_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(208)]
    void get_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(209)]
    void put_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(210)]
    void get_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(211)]
    void put_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
    /// <summary>
    /// The map is passed as a COM interface pointer, so any object implementing IVHCOMPropertyMap
    /// can be supplied.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(212)]
    void put_PropertyMap([In][MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
  }
}
