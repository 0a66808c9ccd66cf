/*
 * Declares a COM interface through which managed code hands a render callback object to a native
 * endpoint object, with SetCallback as the only vtable slot after IUnknown's three.
 */
namespace ZenbeTro
{
  using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
  using InterfaceTypeAttribute = System.Runtime.InteropServices.InterfaceTypeAttribute;
  using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
  using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
  using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
  using InAttribute = System.Runtime.InteropServices.InAttribute;
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using ComInterfaceType = System.Runtime.InteropServices.ComInterfaceType;
  using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

  /// <summary>
  /// The Guid is the IID that QueryInterface receives when a COM object is cast to this interface;
  /// if the object does not support it, the cast throws InvalidCastException.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DF9F9C2D-A7D4-466C-8D97-58A62542C889")]
  public interface IMMRenderEndpoint2
  {
    /// <summary>
    /// The callback is passed as a COM interface pointer, and a failing HRESULT surfaces as an
    /// exception because the method is not PreserveSig.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetCallback([In] [MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback2 _callback);
  }
}
