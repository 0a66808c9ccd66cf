/*
 * Declares an IUnknown-based interface for opening and closing a named shared audio channel and
 * reading its name back. The three methods occupy the slots after IUnknown in declaration order,
 * so reordering them would send calls to the wrong native method.
 */
namespace ZenbeTro
{
  using DefaultMemberAttribute = System.Reflection.DefaultMemberAttribute;
  using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;
  using ComDefaultInterfaceAttribute = System.Runtime.InteropServices.ComDefaultInterfaceAttribute;
  using DispIdAttribute = System.Runtime.InteropServices.DispIdAttribute;
  using InterfaceTypeAttribute = System.Runtime.InteropServices.InterfaceTypeAttribute;
  using TypeLibTypeAttribute = System.Runtime.InteropServices.TypeLibTypeAttribute;
  using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
  using MethodImplAttribute = System.Runtime.CompilerServices.MethodImplAttribute;
  using MethodImplOptions = System.Runtime.CompilerServices.MethodImplOptions;
  using InAttribute = System.Runtime.InteropServices.InAttribute;
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using ComInterfaceType = System.Runtime.InteropServices.ComInterfaceType;
  using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("A32B0DB6-06BD-4A10-A56A-C7E4A66CEF69")]
  public interface ISharedAudio
  {
    /// <summary>
    /// The name is passed as a null-terminated UTF-16 pointer and not as a BSTR, so the native side
    /// gets no length prefix.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Open([In] [MarshalAs(UnmanagedType.LPWStr)] string szChannelName);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void Close();

    /// <summary>
    /// The ref string is sent in as a BSTR and replaced by the BSTR the callee returns, so the
    /// variable's prior value also reaches the native side.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void ChannelName([MarshalAs(UnmanagedType.BStr)] ref string Value);
  }
}
