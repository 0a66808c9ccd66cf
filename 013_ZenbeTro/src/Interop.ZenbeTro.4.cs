/*
 * Declares the managed side of several native COM interfaces: audio format negotiation, a channel
 * mixer, an audio engine driven through named properties, a push-style sample source with its
 * callback, and a background-removal filter. Nothing here runs managed code. Each member is a
 * vtable or dispatch call that the runtime forwards to a native object, so the signatures,
 * attributes and member order must match the native definitions exactly. Format data goes into
 * native code as a WAVEFORMATEX passed by reference, and comes back as raw pointers that the
 * caller must read itself. Engine objects and callbacks are exchanged as interface references,
 * which ties the interfaces together.
 */
namespace ZenbeTro {

  /// <summary>
  /// InterfaceType(1) is ComInterfaceType.InterfaceIsIUnknown, so the runtime places these four
  /// methods right after the three IUnknown slots, in declaration order; inserting, removing or
  /// reordering a member shifts every later slot and calls the wrong native function. None of the
  /// methods use PreserveSig, so a failing HRESULT surfaces as an exception and a void return hides
  /// the success code.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.Guid("0A05F13C-2D0C-479E-B0C5-A49CEA5E847C")]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  [global::System.Runtime.InteropServices.ComConversionLoss()]
  public interface IWASAPIAudioProxy {

    /// <summary>
    /// OutAttribute does not make this a by-reference parameter: the IntPtr value itself is handed
    /// to native code, so the caller passes the address of pointer-sized writable memory (for
    /// example from Marshal.AllocHGlobal(IntPtr.Size)) and reads the result from it afterwards with
    /// Marshal.ReadIntPtr.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetFormat([global::System.Runtime.InteropServices.OutAttribute()] global::System.IntPtr ppwfx);

    /// <summary>
    /// The struct is passed by reference but marshaled only inward, so changes the native side
    /// makes to it are not promised to reach the caller.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetFormat([global::System.Runtime.InteropServices.InAttribute()] ref WAVEFORMATEX pwfx);

    /// <summary>
    /// The returned interface pointer is wrapped in a runtime callable wrapper typed only as
    /// IUnknown, so callers must cast it to a concrete interface before calling anything on it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetCaptureDevice([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppDevice);

    /// <summary>
    /// Same shape as GetCaptureDevice; the two differ only in which slot they occupy, so swapping
    /// their order would silently exchange the two devices.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetRenderDevice([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppDevice);
  }

  /// <summary>
  /// As an IUnknown-based import, the runtime builds this vtable only from the members declared
  /// below, not from ISharedAudio's members, so any slot the native interface inherits must already
  /// be among these declarations in native order. The C# base list only lets a reference to this
  /// interface be used where ISharedAudio is expected.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  [global::System.Runtime.InteropServices.ComConversionLoss()]
  [global::System.Runtime.InteropServices.Guid("D53B5858-D23F-4A68-8C4F-A76C94EF68A9")]
  public interface IWASAPIAudioProxyMixer : ISharedAudio
           {
    
    /// <summary>
    /// LPWStr hands native code a null-terminated UTF-16 copy that is freed when the call returns,
    /// so the native side cannot keep the pointer beyond the call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Open([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string szChannelName);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Close();
    
    /// <summary>
    /// The string goes in as a BSTR, and whatever BSTR the callee leaves in the slot comes back as
    /// a new managed string that replaces the caller's variable.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ChannelName([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string Value);
    
    /// <summary>
    /// Start and Stop take no arguments and report failure only through the HRESULT, which the
    /// runtime raises as an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Start();
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Stop();
    
    /// <summary>
    /// Uses the same pointer-out convention as IWASAPIAudioProxy.GetFormat: pass the address of a
    /// pointer-sized slot and read it after the call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetFormat([global::System.Runtime.InteropServices.OutAttribute()] global::System.IntPtr ppwfx);
    
    /// <summary>
    /// This interface has its own vtable, so this SetFormat and the proxy's SetFormat are separate
    /// entry points even though their signatures match.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetFormat([global::System.Runtime.InteropServices.InAttribute()] ref WAVEFORMATEX pwfx);
  }

  /// <summary>
  /// Only Reconfigure is declared, so under the IUnknown layout it takes the first slot after
  /// IUnknown; the IReconfigure base adds no slots to this vtable.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.Guid("73E93D2D-B9E9-410E-A1A5-E132F241012A")]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  public interface IWASAPIAudioRenderer : IReconfigure {
    
    /// <summary>
    /// The configuration text is marshaled as a BSTR that exists only for the call; a null string
    /// is passed as a null BSTR.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Reconfigure([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string _configuration);
  }

  /// <summary>
  /// With no InterfaceType attribute the import is treated as dual, so the vtable starts after
  /// IDispatch's seven slots and each member also carries a DispId for late-bound calls. Getter and
  /// setter pairs share one DispId and are marked SpecialName, which mirrors indexed properties
  /// that C# cannot express, so they are called as ordinary methods keyed by the property name.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.Guid("F5601BCB-D5D7-4922-ABB0-EBE9D823173E")]
  [global::System.Runtime.InteropServices.TypeLibType(((short)(4160)))]
  [global::System.Runtime.InteropServices.ComConversionLoss()]
  public interface IXSplitAudioEngine : IVHCOMPropertyMap {

    /// <summary>
    /// The name string selects which property is read, and the native uint result arrives as the
    /// method's return value, mapped from the trailing out parameter.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(202)]
    uint get_PropertyU32([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
    
    /// <summary>
    /// Pairs with get_PropertyU32 under DispId 202; keeping each getter directly before its setter
    /// preserves the slot order the vtable depends on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(202)]
    void set_PropertyU32([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] uint pVal);
    
    /// <summary>
    /// Signed 64-bit accessor pair under DispId 203, covering the full long range.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(203)]
    long get_Property64([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(203)]
    void set_Property64([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] long pVal);
    
    /// <summary>
    /// Uses a DispId separate from the signed pair, so the two are distinct native entry points
    /// rather than one call with two managed views.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(204)]
    ulong get_PropertyU64([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(204)]
    void set_PropertyU64([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] ulong pVal);
    
    /// <summary>
    /// Both the name and the result are BSTRs; the marshaler converts the returned BSTR to a
    /// managed string and frees it, and a null BSTR comes back as null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(205)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
    string get_PropertyStr([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(205)]
    void set_PropertyStr([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);
    
    /// <summary>
    /// Unlike the scalar accessors, the rectangle comes back through four out parameters and the
    /// method is not SpecialName, so it has its own DispId apart from put_PropertyRect.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(206)]
    void get_PropertyRect([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(207)]
    void put_PropertyRect([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] int left, [global::System.Runtime.InteropServices.InAttribute()] int top, [global::System.Runtime.InteropServices.InAttribute()] int right, [global::System.Runtime.InteropServices.InAttribute()] int bottom);
    
    /// <summary>
    /// Width and height come back as out parameters; this getter and put_PropertySize use DispIds
    /// 208 and 209 rather than one shared id.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(208)]
    void get_PropertySize([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int cx, out int cy);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(209)]
    void put_PropertySize([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] int cx, [global::System.Runtime.InteropServices.InAttribute()] int cy);
    
    /// <summary>
    /// Follows the same pattern as the size accessors, with x and y returned as out parameters.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(210)]
    void get_PropertyPoint([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int x, out int y);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(211)]
    void put_PropertyPoint([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [global::System.Runtime.InteropServices.InAttribute()] int x, [global::System.Runtime.InteropServices.InAttribute()] int y);
    
    /// <summary>
    /// Hands a whole property map to the engine in one call; the argument is marshaled as
    /// IVHCOMPropertyMap, so a managed object passed here must implement that interface for the
    /// runtime to produce a COM pointer for it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(212)]
    void put_PropertyMap([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
    
    /// <summary>
    /// No token or handle ties LockMixer to UnlockMixer, so pairing them is left to the caller;
    /// putting UnlockMixer in a finally block keeps the pair balanced when a call between them
    /// throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(0)]
    void LockMixer();
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(1)]
    void UnlockMixer();
    
    /// <summary>
    /// The setter takes the struct by reference, marshaled inward only, while get_format returns a
    /// bare pointer, so the two directions of the format property are not symmetric.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(2)]
    void set_format([global::System.Runtime.InteropServices.InAttribute()] ref WAVEFORMATEX Value);
    
    /// <summary>
    /// The returned IntPtr points at memory the marshaler neither copies nor frees; read it with
    /// Marshal.PtrToStructure&lt;WAVEFORMATEX&gt;.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(2)]
    global::System.IntPtr get_format();
    
    /// <summary>
    /// BufferSize is a signed 64-bit value and Extra is a BSTR, both passed inward only; nothing
    /// comes back except the HRESULT.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(3)]
    void SetBuffer([global::System.Runtime.InteropServices.InAttribute()] long BufferSize, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Extra);
    
    /// <summary>
    /// The object is marshaled as a raw IUnknown pointer keyed by bstrId and dwData; get_Interface
    /// shares DispId 6 and reads by the same two keys.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(6)]
    void set_Interface([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrId, [global::System.Runtime.InteropServices.InAttribute()] ulong dwData, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object ppv);
    
    /// <summary>
    /// The result comes back as an IUnknown wrapped in a runtime callable wrapper, so callers cast
    /// it to the interface they need.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [System.Runtime.CompilerServices.SpecialName()]
    [global::System.Runtime.InteropServices.DispId(6)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)]
    object get_Interface([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrId, [global::System.Runtime.InteropServices.InAttribute()] ulong dwData);
    
    /// <summary>
    /// pSource is passed as IUnknown, so any COM-visible object can be supplied, while the result
    /// is already typed as IXSplitAudioEngineObject and needs no further cast.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(8)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
    IXSplitAudioEngineObject AddObject([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrObject, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pSource);
    
    /// <summary>
    /// The handle and instance data are declared as 64-bit long with the LONG_PTR alias, so an
    /// IntPtr handle is passed as hwnd.ToInt64().
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(9)]
    void SetNotifyWindow([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.LONG_PTR")] long HWND, [global::System.Runtime.InteropServices.InAttribute()] int lMsg, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.LONG_PTR")] long lInstanceData);
    
    /// <summary>
    /// All four values come back as BSTRs converted to managed strings, so each out variable is
    /// overwritten on success, and a null BSTR yields null.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [global::System.Runtime.InteropServices.DispId(11)]
    void GetEvent([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string ObjectId, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string EffectId, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string EventName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string EventData);
  }

  /// <summary>
  /// The single Callback property is laid out as its getter followed by its setter, which take the
  /// first two slots after IUnknown in that order.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  [global::System.Runtime.InteropServices.Guid("F3FA5336-7150-48CD-B165-24F1C2B18A8A")]
  public interface IXSplitAudioEnginePushSource {

    /// <summary>
    /// The setter marshals the managed value as an IXSplitAudioEnginePushSourceCB interface
    /// pointer, so a managed callback must implement that interface to be handed over.
    /// </summary>
    [global::System.Runtime.InteropServices.DispId(1610678272)]
    IXSplitAudioEnginePushSourceCB Callback {
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;

      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      [param: global::System.Runtime.InteropServices.In()]
      [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
      set;
    }
  }

  /// <summary>
  /// Four methods in IUnknown layout; samples arrive through Process, which receives only a start
  /// address and a sample count.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.Guid("1F0E8E5A-7AD9-49EC-A898-CEE59A09AFB2")]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  [global::System.Runtime.InteropServices.ComConversionLoss()]
  public interface IXSplitAudioEnginePushSourceCB {
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Begin([global::System.Runtime.InteropServices.In()] ref WAVEFORMATEX pwfx);
    
    /// <summary>
    /// ref byte passes the address of a single byte, so passing ref buffer[0] gives native code the
    /// start of the whole array but no length; the array must hold all the data that nInSamples
    /// implies, and the address is valid only during the call.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void Process([global::System.Runtime.InteropServices.InAttribute()] ref byte Source, [global::System.Runtime.InteropServices.In()] uint nInSamples);
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void End();
    
    /// <summary>
    /// Returns a raw pointer that the marshaler neither copies nor frees; reading it as a
    /// WAVEFORMATEX is left to the caller.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    global::System.IntPtr GetMixerFormat();
  }

  /// <summary>
  /// Pointer-sized arguments are declared as ulong with the ULONG_PTR alias, so an IntPtr is
  /// converted first, for example (ulong)(long)ptr.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport()]
  [global::System.Runtime.InteropServices.Guid("58AE2524-E49E-4E26-B7E5-CDC3031CEEB4")]
  [global::System.Runtime.InteropServices.InterfaceType(1)]
  public interface IXSplitBackgroundRemovalFilter {
    
    /// <summary>
    /// MediaType and Data travel as plain integers, so the marshaler neither pins nor keeps alive
    /// anything they address; the lifetime of that memory is the caller's responsibility.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetBackgroundImage([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.ULONG_PTR")] ulong MediaType, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.ULONG_PTR")] ulong Data);
    
    /// <summary>
    /// Follows the same argument convention as SetBackgroundImage.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetForegroundImage([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.ULONG_PTR")] ulong MediaType, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.ComAliasNameAttribute("ZenbeTro.ULONG_PTR")] ulong Data);
    
    /// <summary>
    /// ProbeDevices and TerminateDeviceProbes take no arguments, and any failure shows only through
    /// the HRESULT, which the runtime turns into an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ProbeDevices();
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void TerminateDeviceProbes();
  }
}
