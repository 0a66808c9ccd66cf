/*
 * Declares the COM interfaces through which managed code drives native render, mixing,
 * file-writing, split-processing, delay, grab and encoder components. The runtime implements every
 * member by calling into the COM object's vtable. All interfaces except IVHSplitProcTarget are
 * IUnknown-based, so calls bind by position. That means member order, and the get-before-set order
 * inside each property, must match the native layout, and DispId values play no part in choosing
 * the slot. Methods without PreserveSig turn a failing HRESULT into an exception, while
 * IVHMultiWriterCB hands back its raw int results. Data crosses as BSTR strings, IUnknown
 * pointers, out values and raw addresses.
 */
namespace ZenbeTro {
    /// <summary>
    /// Calls bind to vtable slots by declaration order, counted after the three IUnknown slots.
    /// Inserting, removing or reordering any method here shifts every later slot, so calls would
    /// reach the wrong native function with mismatched arguments.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("1B746F10-6F81-4040-A5D9-485035016F97")]
    public interface IVHCOMRenderEngineObjectSourceHost {
        /// <summary>
        /// The returned IUnknown pointer is wrapped in a runtime-callable wrapper typed only as
        /// object. A null native pointer comes back as null, so callers must cast or query for the
        /// interface they need.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object LockMixer();
        
        /// <summary>
        /// The native method reports only an HRESULT. A failure code is thrown as an exception, and
        /// any success code returns normally, so two different success codes cannot be told apart
        /// from managed code. The same holds for GetEnableMipmaps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CanRender();
        
        /// <summary>
        /// All three values come from one native call, so they describe the same device at the same
        /// moment. Reading them through separate calls could mix states.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetGpuDeviceInfo(out uint VendorId, out uint DeviceId, out int OptimusFlag);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetEnableMipmaps();
        
        /// <summary>
        /// The native method's trailing result pointer is surfaced as the return value. A failing
        /// HRESULT throws instead of returning a number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        long GetAvgFrameTime();
        
        /// <summary>
        /// The key travels as a BSTR. The returned BSTR is converted to a managed string and freed
        /// by the marshaller, so the caller owns nothing native afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_MixerProperty([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Property);
        
        /// <summary>
        /// These are plain methods, not a C# property, so the get/put pair is called explicitly
        /// with the same key string. put_Property on the next slot takes the key first and the
        /// value second.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_Property([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Property);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void put_Property([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Property, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void IncrementFrameCounter();
        
        /// <summary>
        /// Textures are addressed by the integer Index shared with SetIntermediateTexture. An
        /// object passed to the setter is marshalled as its IUnknown pointer, and null is sent as a
        /// null pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object GetIntermediateTexture([System.Runtime.InteropServices.In()] int Index);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetIntermediateTexture([System.Runtime.InteropServices.In()] int Index, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pD3D11Texture2D);
        
        /// <summary>
        /// One call returns both the shader resource view wrapper and its int flag for the given
        /// Index. SetRenderSRV takes the same pair back in the same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRenderSRV([System.Runtime.InteropServices.In()] int Index, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppD3D11ShaderResourceView, out int pRender);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetRenderSRV([System.Runtime.InteropServices.In()] int Index, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pD3D11ShaderResourceView, [System.Runtime.InteropServices.In()] int Render);
        
        /// <summary>
        /// The box is passed by reference, so the callee receives the address of the caller's
        /// D3D11_BOX. Because of [In], the struct is treated as input. The target view comes back
        /// through the leading out parameter, which is wrapped like other IUnknown results.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateSRV([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppTargetD3D11ShaderResourceView, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pOriginalD3D11ShaderResourceView, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pD3D11Texture2D, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pD3D11DeviceContext, [System.Runtime.InteropServices.In()] int bMipmaps, [System.Runtime.InteropServices.In()] ref D3D11_BOX pPartialCopy);
        
        /// <summary>
        /// The four edges, the Valid flag and the rotate value are read for one Index in a single
        /// call. SetRenderCoords takes the same seven values in the same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRenderCoords([System.Runtime.InteropServices.In()] int Index, out float left, out float top, out float right, out float bottom, out int Valid, out int rotate);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetRenderCoords([System.Runtime.InteropServices.In()] int Index, [System.Runtime.InteropServices.In()] float left, [System.Runtime.InteropServices.In()] float top, [System.Runtime.InteropServices.In()] float right, [System.Runtime.InteropServices.In()] float bottom, [System.Runtime.InteropServices.In()] int Valid, [System.Runtime.InteropServices.In()] int rotate);
        
        /// <summary>
        /// Native, aspect and native-alpha sizes each have a Get/Set pair over a cx, cy couple.
        /// Each getter fills both outs in one call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetCoordsNative(out int cx, out int cy);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCoordsNative([System.Runtime.InteropServices.In()] int cx, [System.Runtime.InteropServices.In()] int cy);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetCoordsAspect(out int cx, out int cy);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCoordsAspect([System.Runtime.InteropServices.In()] int cx, [System.Runtime.InteropServices.In()] int cy);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetCoordsNativeAlpha(out int cx, out int cy);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCoordsNativeAlpha([System.Runtime.InteropServices.In()] int cx, [System.Runtime.InteropServices.In()] int cy);
        
        /// <summary>
        /// Preproc and PreprocRegs each form a get/set pair of BSTR strings. The YUV-to-RGB and
        /// RGB-to-YUV register strings below have getters only in this interface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPreproc();
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetPreproc([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Preproc);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetPreprocRegs();
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetPreprocRegs([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string PreprocRegs);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetYuvToRgbRegs();
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetRgbToYuvRegs();
    }
    
    /// <summary>
    /// IUnknown-based despite the DispId attributes. Each property takes two consecutive vtable
    /// slots, getter then setter, in declaration order, so the three properties occupy six slots.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("2AA0EC6A-0801-4CD1-AE09-ADACCF884865")]
    public interface IVHFilterLoopbackMix {
        /// <summary>
        /// The DispId is recorded metadata only. Vtable calls on this interface ignore it, and
        /// changing it does not change which native slot is invoked.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610678272)]
        long DelayTime {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param : System.Runtime.InteropServices.In()]
            set;
        }
        
        [System.Runtime.InteropServices.DispId(1610678274)]
        int MixMethod {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param : System.Runtime.InteropServices.In()]
            set;
        }
        
        /// <summary>
        /// The device is exchanged as a bare IUnknown pointer. Reading it yields an object wrapper,
        /// and assigning null sends a null pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610678276)]
        object CaptureDevice {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param : System.Runtime.InteropServices.In()]
            [param : System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            set;
        }
    }
    
    /// <summary>
    /// PreserveSig is set on every member. The int methods return the native result unchanged and
    /// never throw for a failure code, so callers must inspect the value themselves. The void
    /// methods have no HRESULT at all in their native signature.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("88901150-15F7-4647-83C6-C93CF7E85AA5")]
    public interface IVHMultiWriterCB {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int filecb_open();
        
        /// <summary>
        /// Only a reference to the first byte crosses the boundary, and size states how many bytes
        /// lie at that address. Any code touching the rest of the buffer must use the address with
        /// that count, not the single byte.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int filecb_read([System.Runtime.InteropServices.In()] ref byte buf, [System.Runtime.InteropServices.In()] int size);
        
        /// <summary>
        /// Same buffer convention as filecb_read: a reference to the first byte plus a byte count
        /// in size.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int filecb_write([System.Runtime.InteropServices.In()] ref byte buf, [System.Runtime.InteropServices.In()] int size);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int filecb_close();
        
        /// <summary>
        /// The 64-bit time is passed by address rather than by value. The callee therefore reads it
        /// from the caller's variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int filecb_skipqual([System.Runtime.InteropServices.In()] ref long pTime);
        
        /// <summary>
        /// Both strings are BSTRs that the marshaller converts. With PreserveSig and a void return,
        /// nothing reports failure back to the native side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RTMP_RecvCmd([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrChannel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCmd);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RTMP_OnConnectionStatus([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrChannel, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string operation, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string msgcode, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string desc);
        
        /// <summary>
        /// The file name arrives as a BSTR, together with a 32-bit flags value and an unsigned
        /// 64-bit duration, all in one call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnNewFile([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string NewFile, [System.Runtime.InteropServices.In()] int lFlags, [System.Runtime.InteropServices.In()] ulong ullDuration);
        
        /// <summary>
        /// The error code arrives as an unsigned 32-bit value. Because the method is void with
        /// PreserveSig, it gives no result back to the native caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnDiskWriteFailure([System.Runtime.InteropServices.In()] uint ErrorCode);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("66164E9C-07BE-4354-8A78-9579365AA895")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHMultiWriterInputPinName {
        /// <summary>
        /// The name is passed as a BSTR. The marshaller frees its temporary copy after the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetName([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);
        
        /// <summary>
        /// IndexerName makes the accessors appear as get_Interface and set_Interface in metadata,
        /// while C# callers write obj[bstrId, dwData]. Both keys are passed on every get and set,
        /// and the getter and setter occupy consecutive vtable slots after SetName.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Interface")]
        [System.Runtime.InteropServices.DispId(1610678273)]
        object this[[System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrId, [System.Runtime.InteropServices.In()] ulong dwData] {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param : System.Runtime.InteropServices.In()]
            [param : System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            set;
        }
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("8D945F2C-CA2A-42BB-B176-B07026C58A34")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHMultiWriterPostrollCB {
        /// <summary>
        /// The frame buffer comes back as a raw IntPtr that the marshaller neither copies nor
        /// frees. Reading it safely depends on the width, height and pitch returned in the same
        /// call, and n selects which frame is requested.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Postroll_GetNextFrame([System.Runtime.InteropServices.In()] int n, out System.IntPtr pData, out int width, out int height, out int pitch, out int duration);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("EBCFC426-1C97-4488-81E3-9FCC467D544D")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHSplitProcSource {
        /// <summary>
        /// The formats are passed as an address held in an integer, together with a count. The
        /// memory behind pFormats must therefore stay valid at least for the duration of the call,
        /// and FormatCount must match what it holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetSupportedFormats([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.ComAliasName("ZenbeTro.ULONG_PTR")] ulong pFormats, [System.Runtime.InteropServices.In()] uint FormatCount);

        /// <summary>
        /// A single format is passed by address in the same integer form as SetSupportedFormats, so
        /// the same lifetime requirement applies.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetDefaultFormat([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.ComAliasName("ZenbeTro.ULONG_PTR")] ulong pFormat);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RunPanel();
    }
    
    /// <summary>
    /// No InterfaceType attribute is present, so the runtime treats this as a dual interface. Its
    /// vtable therefore includes the IDispatch slots before SendFrame, unlike the IUnknown-based
    /// interfaces in this namespace. TypeLibType only records type-library flags.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("03BF8FA5-2594-44BF-A35F-EB66DD423403")]
    [System.Runtime.InteropServices.TypeLibType(((short)(4288)))]
    public interface IVHSplitProcTarget {
        /// <summary>
        /// The frame data is passed as a 64-bit address with lData as its byte length, alongside
        /// start and stop times. The memory at pData must be readable for the whole call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        void SendFrame([System.Runtime.InteropServices.In()] long Start, [System.Runtime.InteropServices.In()] long Stop, [System.Runtime.InteropServices.In()] long pData, [System.Runtime.InteropServices.In()] int lData);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("0282FFAC-E6C3-48F9-BB90-8D35B6B07D7E")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHStreamDelay {
        /// <summary>
        /// The returned pointer is marshalled as the typed interface, so the result can be used as
        /// IVHStreamDelaySnapshot directly without a cast. Start is the only member that interface
        /// declares.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ZenbeTro.IVHStreamDelaySnapshot CreateSnapshot();
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("8CA3290A-3169-464F-854C-64C2D67732EA")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHStreamDelaySnapshot {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Start();
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("201EFC8A-9F44-44A3-93D9-BA1E0DEEB451")]
    public interface IVHVideoGrab {
        /// <summary>
        /// The callback is stored as a bare IUnknown. Any COM-visible object can be assigned, and
        /// reading it back yields an untyped object wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        object Callback {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param : System.Runtime.InteropServices.In()]
            [param : System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
            set;
        }
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("F7480366-9D98-4130-9BEF-4D9CB6E6E850")]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    public interface IVHVideoGrabCB {
        /// <summary>
        /// The media subtype Guid is passed by value. The pixel data is given as a reference to its
        /// first byte, with lData as the byte count for width by height pixels. Code handling the
        /// frame must use lData rather than assume a size.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnFrame([System.Runtime.InteropServices.In()] System.Guid subtype, [System.Runtime.InteropServices.In()] uint width, [System.Runtime.InteropServices.In()] uint height, [System.Runtime.InteropServices.In()] ref byte pData, [System.Runtime.InteropServices.In()] int lData);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("60BA223B-8780-4011-93F5-7926D88CF0E1")]
    public interface IVideoEncoderConfig {
        /// <summary>
        /// The codec and config strings each form a Set/Get pair. The getters return their BSTR
        /// through an out parameter instead of a return value, and the marshaller converts and
        /// frees it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCodec([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Codec);
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetCodec([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Codec);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetConfig([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Config);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetConfig([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string Config);
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.InterfaceType(((short)(1)))]
    [System.Runtime.InteropServices.Guid("80DA0EAB-28C6-4077-9661-58C999D1B714")]
    public interface IVideoEncoderKeyframe {
        /// <summary>
        /// The int Mode and the 64-bit Timestamp are both passed by value, in that order, in one
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InsertKeyframe([System.Runtime.InteropServices.In()] int Mode, [System.Runtime.InteropServices.In()] long Timestamp);
    }
}
