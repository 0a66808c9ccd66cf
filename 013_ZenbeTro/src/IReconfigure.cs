/*
 * Declares an IUnknown-based interface whose single method hands a configuration string to a
 * native object.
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

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("28E678B3-FBDC-472D-A77D-6828EAAB56F0")]
  public interface IReconfigure
  {
    /// <summary>
    /// The string goes over as a BSTR that is allocated for the call and freed afterwards; a null
    /// string arrives as a null BSTR, and a failing HRESULT throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Reconfigure([In] [MarshalAs(UnmanagedType.BStr)] string _configuration);
  }
}
