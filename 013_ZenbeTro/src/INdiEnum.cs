/*
 * Wraps a native object through three IUnknown-based methods: start, stop, and a read of a source
 * list returned as one string. All three act on the same native object, and nothing in this
 * declaration enforces an order between them, so any order the object needs must be kept by
 * callers.
 */
namespace ZenbeTro
{
  using DefaultMemberAttribute = System.Reflection.DefaultMemberAttribute;
  using System;
  using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
  using ComDefaultInterfaceAttribute = System.Runtime.InteropServices.ComDefaultInterfaceAttribute;
  using DispIdAttribute = System.Runtime.InteropServices.DispIdAttribute;
  using InterfaceTypeAttribute = System.Runtime.InteropServices.InterfaceTypeAttribute;
  using TypeLibTypeAttribute = System.Runtime.InteropServices.TypeLibTypeAttribute;
  using ComVisibleAttribute = System.Runtime.InteropServices.ComVisibleAttribute;
  using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
  using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
  using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
  using InAttribute = System.Runtime.InteropServices.InAttribute;
  using OutAttribute = System.Runtime.InteropServices.OutAttribute;
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using ComInterfaceType = System.Runtime.InteropServices.ComInterfaceType;
  using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

  /// <summary>
  /// Methods bind by position after IUnknown's slots, so EnumStart, EnumStop and EnumGetList must
  /// stay in this order.
  /// </summary>
  [ComImport, Guid("C6B0E939-487D-4A1E-8BD2-A7BBFF1E9FD9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface INdiEnum
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void EnumStart();

    [MethodImpl(MethodImplOptions.InternalCall)]
    void EnumStop();

    /// <summary>
    /// The callee allocates the BSTR; the marshaler copies it into a managed string and frees it,
    /// so callers never handle the native buffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void EnumGetList([Out] [MarshalAs(UnmanagedType.BStr)] out string source_list);
  }

}
