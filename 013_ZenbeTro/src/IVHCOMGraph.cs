/*
 * Declares a dual interface to a native media graph object. It carries the same typed property
 * accessors as IVHCOMConfigMap, followed by setup from XML strings, per-index video and audio
 * format queries, dialogs shown against a window handle, named interface get and set, event
 * polling with a timeout, registration of split procs by category and source id, and cloning.
 * Vtable binding follows declaration order, so the property members come first and the graph
 * members follow in the listed order, whatever their DispIds.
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
  using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
  using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
  using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
  using InAttribute = System.Runtime.InteropServices.InAttribute;
  using OutAttribute = System.Runtime.InteropServices.OutAttribute;
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using TypeLibTypeFlags = System.Runtime.InteropServices.TypeLibTypeFlags;
  using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

  /// <summary>
  /// Because the interface is dual and has no InterfaceType attribute, early-bound calls use slots
  /// after IDispatch's and late-bound calls use the DispIds.
  /// </summary>
  [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("02A7052F-505C-430B-9DB1-DAE057FF1835")]
  public interface IVHCOMGraph : IVHCOMPropertyMap
  {
    /// <summary>
    /// The property block from here through put_PropertyMap matches IVHCOMConfigMap member for
    /// member, with DispIds 202 to 212; inserting or reordering a member would shift every later
    /// vtable slot.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(202)]
    uint get_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(202)]
    void set_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(203)]
    long get_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(203)]
    void set_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop, long pVal);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
    ulong get_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
    void set_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
    [return: MarshalAs(UnmanagedType.BStr)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
    string get_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
    void set_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In][MarshalAs(UnmanagedType.BStr)] string pVal);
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
    [MethodImpl(MethodImplOptions.InternalCall), DispId(212)]
    void put_PropertyMap([In][MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
    /// <summary>
    /// PreInit, Init and Reconnect each send an XML string as a BSTR; their DispIds 1 to 3 are the
    /// lowest in the interface, yet their slots come after the whole property block.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
    void PreInit([In][MarshalAs(UnmanagedType.BStr)] string bstrXML);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
    void Init([In][MarshalAs(UnmanagedType.BStr)] string bstrXML);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
    void Reconnect([In][MarshalAs(UnmanagedType.BStr)] string bstrXML);
    /// <summary>
    /// ulNo is unsigned, so no negative index can be passed, and the format comes back as an
    /// IVHCOMMediaType wrapper around a COM interface pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
    IVHCOMMediaType get_VideoFormat([In] uint ulNo);
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
    IVHCOMMediaType get_AudioFormat([In] uint ulNo);
    /// <summary>
    /// The window handle travels as a 64-bit integer, as in IOverlayLock.Init, so an IntPtr needs
    /// ToInt64() first.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
    void ShowDialog([In][MarshalAs(UnmanagedType.BStr)] string bstrId, long wnd);
    /// <summary>
    /// The result arrives as a bare IUnknown object; casting it to a specific COM interface makes
    /// the runtime call QueryInterface, and the cast throws InvalidCastException if the query
    /// fails.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
    object get_Interface([In][MarshalAs(UnmanagedType.BStr)] string bstrId, ulong dwData);
    /// <summary>
    /// Shares DispId 9 with get_Interface as the write side of the same member, taking the same
    /// bstrId and dwData arguments plus the object as an IUnknown pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
    void set_Interface([In][MarshalAs(UnmanagedType.BStr)] string bstrId, ulong dwData, [In][MarshalAs(UnmanagedType.IUnknown)] object ppv);
    /// <summary>
    /// The event code and its two 64-bit parameters come back through out arguments; if the native
    /// side returns a failing HRESULT, the call throws and does not fill them.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
    void get_Event(out int lEventCode, out long lParam1, out long lParam2, [In] int msTimeout);
    /// <summary>
    /// Registration takes category, source id and name, while UnregisterVHSplitProc below takes
    /// only category and source id, so szName plays no part in unregistering.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
    void RegisterVHSplitProc([In][MarshalAs(UnmanagedType.BStr)] string category, [In][MarshalAs(UnmanagedType.BStr)] string szSrcId, [In][MarshalAs(UnmanagedType.BStr)] string szName);
    [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
    void UnregisterVHSplitProc([In][MarshalAs(UnmanagedType.BStr)] string category, [In][MarshalAs(UnmanagedType.BStr)] string szSrcId);
    /// <summary>
    /// Takes the same arguments as ShowDialog plus an int Flags value, under its own DispId 22.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(22)]
    void ShowDialog2([In][MarshalAs(UnmanagedType.BStr)] string bstrId, long wnd, int Flags);
    /// <summary>
    /// Returns the copy typed as IVHCOMGraph, so every member here, including Clone itself, can be
    /// called on the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    [MethodImpl(MethodImplOptions.InternalCall), DispId(23)]
    IVHCOMGraph Clone();
  }
}
