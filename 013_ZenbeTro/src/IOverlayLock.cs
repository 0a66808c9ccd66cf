/*
 * Declares a dual interface whose one method passes a window handle to a native object as a 64-bit
 * integer.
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

  /// <summary>
  /// With FDual and no InterfaceType attribute the runtime treats the interface as dual, so Init is
  /// the first slot after IDispatch's and can also be called by DispId 1.
  /// </summary>
  [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("6210F9A4-57F8-4291-890B-27E0D74E8FCB")]
  public interface IOverlayLock
  {
    /// <summary>
    /// A managed IntPtr handle has to be widened to fit this parameter, for example with
    /// handle.ToInt64().
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
    void Init([In] long HWND);
  }
}
