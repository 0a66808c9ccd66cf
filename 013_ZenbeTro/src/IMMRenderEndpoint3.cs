/*
 * Extends the callback-setting endpoint interface with enumeration of audio clients on the same
 * native object: GetCount reports how many there are and Item fetches one by index.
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

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("10246B73-E1A0-480A-80FD-5D7657B0A719")]
  public interface IMMRenderEndpoint3 : IMMRenderEndpoint2
  {
    /// <summary>
    /// This is redeclared with new because COM import interfaces take no vtable slots from their
    /// base interfaces, so SetCallback must stay first for GetCount and Item to reach their slots.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    new void SetCallback([In] [MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback2 _callback);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetCount(ref uint pcAudioClients);

    /// <summary>
    /// The ref parameter sends the variable's current reference in and replaces it with the
    /// returned client, so a variable holding null sends a null pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Item(uint nAudioClient, [MarshalAs(UnmanagedType.Interface)] ref IAudioClient ppClient);
  }
}
