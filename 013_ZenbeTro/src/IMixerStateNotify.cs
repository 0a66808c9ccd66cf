/*
 * Declares a dispatch-only callback interface for mixer service start and stop notices, together
 * with two delegate types whose signatures match its two methods. Calls go through
 * IDispatch::Invoke by DispId, so DispIds and not declaration order bind each method.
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
  using ComImportAttribute = System.Runtime.InteropServices.ComImportAttribute;
  using ComInterfaceType = System.Runtime.InteropServices.ComInterfaceType;
  using TypeLibTypeFlags = System.Runtime.InteropServices.TypeLibTypeFlags;

  /// <summary>
  /// Matches OnServiceStarted: one int status argument and no return value; ComVisible(false) keeps
  /// the delegate out of the COM-visible types.
  /// </summary>
  [ComVisible(false)]
  public delegate void IMixerStateNotify_OnServiceStartedEventHandler([In] int status);
  [ComVisible(false)]
  public delegate void IMixerStateNotify_OnServiceStoppedEventHandler();

  /// <summary>
  /// With InterfaceIsIDispatch the object needs no vtable beyond IDispatch, and changing a DispId
  /// would send the call to a different member or to none.
  /// </summary>
  [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable), Guid("AEE9DB3A-4B49-49A9-8441-33C930DD20E5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IMixerStateNotify
  {
    [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
    void OnServiceStarted([In] int status);

    /// <summary>
    /// Takes no arguments, so the Invoke call for DispId 2 carries an empty argument list.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
    void OnServiceStopped();
  }
}
