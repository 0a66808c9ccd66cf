/*
 * Declares the managed views of a native render engine's COM interfaces, so that each call goes
 * straight through the runtime's COM wrapper to the native object and no state is kept on the
 * managed side. IVHCOMRenderEngine is a dual interface: it carries typed property-map accessors
 * plus calls for setup, resizing, rendering, locking and adding objects, and its AddObject hands
 * back an IVHCOMRenderEngineObject. That object interface repeats the property-map accessors, adds
 * a Config string, and takes or returns raw 64-bit values and IUnknown pointers.
 * IVHCOMRenderEngineExtSrc2 accepts a frame as a width, a height and a 64-bit data address.
 * IVHCOMRenderEngineObjectSource is IUnknown-only, so callers can reach it through its vtable but
 * not through IDispatch. Window handles, data pointers and times all cross the boundary as long
 * values, and the native side decides what they mean.
 */
namespace ZenbeTro
{
    
    
    /// <remarks>
    ///     <para>Title: IVHCOMRenderEngine Interface</para>
    ///     <para>Description: IVHCOMRenderEngine Interface Definition.</para>
    /// </remarks>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2A6A1E16-2E87-464A-A1EF-ECFC9ACFEFFB")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IVHCOMRenderEngine : IVHCOMPropertyMap
    {
        
        /// <summary>
        /// The inherited property-map members are listed again with new because a ComImport
        /// interface's vtable follows only its own declaration order. Native calls land by slot
        /// position, so moving, removing or inserting any member above the engine's own methods
        /// would shift every later call onto a different native function. Through IDispatch the
        /// getter is reached with DISPID 202 and the property-get flag. A failing HRESULT is thrown
        /// as a COMException rather than returned, because PreserveSig is not set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(202)]
        new uint get_PropertyU32([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// This setter shares DISPID 202 with the getter above, as IDispatch property get and put
        /// do, and the invoke flag tells them apart. The value is an unsigned 32-bit integer, 0 to
        /// 4294967295, so C# code holding -1 in an int has to cast it explicitly, and it then
        /// arrives as 4294967295.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(202)]
        new void set_PropertyU32([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] uint pVal);
        
        /// <summary>
        /// Signed 64-bit read under DISPID 203. The name string is marshalled to a BSTR for the
        /// duration of the call. The result range is -9223372036854775808 to 9223372036854775807,
        /// and that differs from the unsigned variant two members below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(203)]
        new long get_Property64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Writes a signed 64-bit value under DISPID 203, paired with the getter above. The long is
        /// passed by value, so nothing the callee does changes the caller's variable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(203)]
        new void set_Property64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] long pVal);
        
        /// <summary>
        /// Unsigned 64-bit read under DISPID 204, covering 0 to 18446744073709551615. A value above
        /// 9223372036854775807 fits here but would not fit the signed getter above without a
        /// wrapping cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(204)]
        new ulong get_PropertyU64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Unsigned 64-bit write paired with the getter under DISPID 204. As with every vtable
        /// member here, the slot position depends on this line staying between the signed 64-bit
        /// setter and the string getter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(204)]
        new void set_PropertyU64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] ulong pVal);
        
        /// <summary>
        /// The returned BSTR is turned into a managed string, and the interop marshaler frees the
        /// native copy. A null BSTR comes back as null rather than as an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(205)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        new string get_PropertyStr([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Both the property name and the value are marshalled as BSTRs that live only for the
        /// call. Passing null for the value sends a null BSTR, and how that is read is up to the
        /// native object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(205)]
        new void set_PropertyStr([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);
        
        /// <summary>
        /// Unlike the scalar pairs, the rectangle read and write have separate DISPIDs, 206 and
        /// 207, so IDispatch sees two plain methods, not one property. The four out ints are filled
        /// by the callee, and if the call fails they must not be trusted because the exception
        /// replaces the return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(206)]
        new void get_PropertyRect([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        
        /// <summary>
        /// Takes four Int32 edges by value in the order left, top, right, bottom, for example 10,
        /// 20, 110, 70. Swapping arguments compiles silently because every parameter has the same
        /// type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(207)]
        new void put_PropertyRect([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int left, [System.Runtime.InteropServices.In()] int top, [System.Runtime.InteropServices.In()] int right, [System.Runtime.InteropServices.In()] int bottom);
        
        /// <summary>
        /// Returns a two-int size through out parameters under DISPID 208. Its put counterpart has
        /// its own DISPID, 209, which is the same split as the rectangle pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(208)]
        new void get_PropertySize([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        
        /// <summary>
        /// Sends cx then cy by value. The slot sits between the size getter and the point getter,
        /// and that order must match the native vtable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(209)]
        new void put_PropertySize([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int cx, [System.Runtime.InteropServices.In()] int cy);
        
        /// <summary>
        /// Point read with DISPID 210, filling x and y through out parameters. As with the other
        /// out-parameter getters, the values are only meaningful when the call returns without
        /// throwing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(210)]
        new void get_PropertyPoint([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int x, out int y);
        
        /// <summary>
        /// Point write with DISPID 211. Together with the rectangle and size methods, it makes
        /// three geometry pairs that each use two DISPIDs, unlike the scalar and string pairs,
        /// which share one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(211)]
        new void put_PropertyPoint([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y);
        
        /// <summary>
        /// Passes another property map as a COM interface pointer. A managed implementation of
        /// IVHCOMPropertyMap would be exposed to the native side through a COM-callable wrapper.
        /// This is the last redeclared slot before the engine's own methods, whose DISPIDs start
        /// again at 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(212)]
        new void put_PropertyMap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ZenbeTro.IVHCOMPropertyMap pMap);
        
        /// <summary>
        ///     <para>Init() Method</para>
        /// </summary>
        /// <param name="wnd">
        ///     <para>Parameter: System.Int64 wnd</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Init</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void Init([System.Runtime.InteropServices.In()] long wnd);
        
        /// <summary>
        ///     <para>AddObject() Method</para>
        /// </summary>
        /// <param name="bstrObject">
        ///     <para>Parameter: System.String bstrObject</para>
        /// </param>
        /// <param name="pData">
        ///     <para>Parameter: System.Int64 pData</para>
        /// </param>
        /// <returns>
        ///     <para>ZenbeTro.IVHCOMRenderEngineObject</para>
        /// </returns>
        /// <remarks>
        ///     <para>Title: AddObject</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ZenbeTro.IVHCOMRenderEngineObject AddObject([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrObject, [System.Runtime.InteropServices.In()] long pData);
        
        /// <summary>
        ///     <para>Reset() Method</para>
        /// </summary>
        /// <param name="wnd">
        ///     <para>Parameter: System.Int64 wnd</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Reset</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void Reset([System.Runtime.InteropServices.In()] long wnd);
        
        /// <summary>
        ///     <para>Resize() Method</para>
        /// </summary>
        /// <param name="left">
        ///     <para>Parameter: System.Int32 left</para>
        /// </param>
        /// <param name="top">
        ///     <para>Parameter: System.Int32 top</para>
        /// </param>
        /// <param name="right">
        ///     <para>Parameter: System.Int32 right</para>
        /// </param>
        /// <param name="bottom">
        ///     <para>Parameter: System.Int32 bottom</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Resize</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        void Resize([System.Runtime.InteropServices.In()] int left, [System.Runtime.InteropServices.In()] int top, [System.Runtime.InteropServices.In()] int right, [System.Runtime.InteropServices.In()] int bottom);
        
        /// <summary>
        ///     <para>Render() Method</para>
        /// </summary>
        /// <param name="llRenderTime">
        ///     <para>Parameter: System.Int64 llRenderTime</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Render</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        void Render([System.Runtime.InteropServices.In()] long llRenderTime);
        
        /// <summary>
        ///     <para>SetAvgFrameTime() Method</para>
        /// </summary>
        /// <param name="llFrameTime">
        ///     <para>Parameter: System.Int64 llFrameTime</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: SetAvgFrameTime</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        void SetAvgFrameTime([System.Runtime.InteropServices.In()] long llFrameTime);
        
        /// <summary>
        ///     <para>Lock() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: Lock</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        void Lock();
        
        /// <summary>
        ///     <para>Unlock() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: Unlock</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        void Unlock();
        
        /// <summary>
        ///     <para>Resize2() Method</para>
        /// </summary>
        /// <param name="left">
        ///     <para>Parameter: System.Int32 left</para>
        /// </param>
        /// <param name="top">
        ///     <para>Parameter: System.Int32 top</para>
        /// </param>
        /// <param name="right">
        ///     <para>Parameter: System.Int32 right</para>
        /// </param>
        /// <param name="bottom">
        ///     <para>Parameter: System.Int32 bottom</para>
        /// </param>
        /// <param name="backWidth">
        ///     <para>Parameter: System.Int32 backWidth</para>
        /// </param>
        /// <param name="backHeight">
        ///     <para>Parameter: System.Int32 backHeight</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Resize2</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        void Resize2([System.Runtime.InteropServices.In()] int left, [System.Runtime.InteropServices.In()] int top, [System.Runtime.InteropServices.In()] int right, [System.Runtime.InteropServices.In()] int bottom, [System.Runtime.InteropServices.In()] int backWidth, [System.Runtime.InteropServices.In()] int backHeight);
        
        /// <summary>
        ///     <para>AddRenderContext() Method</para>
        /// </summary>
        /// <param name="ppEngine">
        ///     <para>Parameter: ZenbeTro.VHCOMRenderEngine3 ppEngine</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: AddRenderContext</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        void AddRenderContext([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out ZenbeTro.VHCOMRenderEngine3 ppEngine);

    }

    /// <remarks>
    ///     <para>Title: IVHCOMRenderEngineExtSrc2 Interface</para>
    ///     <para>Description: IVHCOMRenderEngineExtSrc2 Interface Definition</para>
    /// </remarks>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("F5DB27CF-EF1A-4E2E-8C26-B477AB4C2F11")]
    public interface IVHCOMRenderEngineExtSrc2
    {
        
        /// <summary>
        ///     <para>SendFrame() Method</para>
        /// </summary>
        /// <param name="width">
        ///     <para>Parameter: System.UInt32 width</para>
        /// </param>
        /// <param name="height">
        ///     <para>Parameter: System.UInt32 height</para>
        /// </param>
        /// <param name="ptrData">
        ///     <para>Parameter: System.Int64 ptrData</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: SendFrame</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void SendFrame([System.Runtime.InteropServices.In()] uint width, [System.Runtime.InteropServices.In()] uint height, [System.Runtime.InteropServices.In()] long ptrData);
    }

    /// <remarks>
    ///     <para>Title: IVHCOMRenderEngineObject Interface</para>
    ///     <para>Description: IVHCOMRenderEngineObject Interface Definition</para>
    /// </remarks>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("CE19786A-CC2D-46FD-8985-F50F17E278EA")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IVHCOMRenderEngineObject : IVHCOMConfigMap
    {
        
        /// <summary>Get/Set: Property32</summary>
        [System.Runtime.CompilerServices.IndexerName("Property32")]
        [System.Runtime.InteropServices.DispId(201)]
        new int this[[System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop]
        {
            // The IndexerName attribute turns this indexer's accessors into get_Property32 and
            // set_Property32, so C# code writes obj["name"] while COM sees DISPID 201. The getter
            // takes the name as a BSTR and returns a signed 32-bit int.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(201)]
            get;
            // The setter of the Property32 indexer also uses DISPID 201. The In attribute on the
            // value marks it as passed in only, so nothing is copied back after the call.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(201)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        
        /// <summary>
        /// IVHCOMRenderEngineObject also redeclares the property-map members with new so that its
        /// vtable begins with them in this exact order. An unsigned 32-bit read under DISPID 202
        /// comes right after the indexer accessors.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(202)]
        new uint get_PropertyU32([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Unsigned 32-bit write sharing DISPID 202 with the read above, again told apart only by
        /// the IDispatch invoke flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(202)]
        new void set_PropertyU32([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] uint pVal);
        
        /// <summary>
        /// Signed 64-bit read. Here, as in the engine interface, it uses DISPID 203, so late-bound
        /// callers use the same numbers on both interfaces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(203)]
        new long get_Property64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Signed 64-bit write, by value. A failing HRESULT raises an exception instead of
        /// returning silently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(203)]
        new void set_Property64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] long pVal);
        
        /// <summary>
        /// Unsigned 64-bit read. Values above long.MaxValue, such as 18446744073709551615, are
        /// returned intact here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(204)]
        new ulong get_PropertyU64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// Unsigned 64-bit write paired with the read above under DISPID 204.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(204)]
        new void set_PropertyU64([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] ulong pVal);
        
        /// <summary>
        /// String read. The marshaler converts the returned BSTR into a managed string and frees
        /// the native BSTR, so callers release nothing themselves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(205)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        new string get_PropertyStr([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop);
        
        /// <summary>
        /// String write. Both BSTR arguments are allocated for the call and released afterwards, so
        /// the native object has to copy the value if it wants to keep it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(205)]
        new void set_PropertyStr([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);
        
        /// <summary>
        /// Rectangle read filling four out ints under DISPID 206. The geometry read and write do
        /// not share a DISPID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(206)]
        new void get_PropertyRect([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        
        /// <summary>
        /// Rectangle write under DISPID 207, taking left, top, right and bottom by value in that
        /// order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(207)]
        new void put_PropertyRect([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int left, [System.Runtime.InteropServices.In()] int top, [System.Runtime.InteropServices.In()] int right, [System.Runtime.InteropServices.In()] int bottom);
        
        /// <summary>
        /// Size read into cx and cy through out parameters under DISPID 208.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(208)]
        new void get_PropertySize([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        
        /// <summary>
        /// Size write under DISPID 209. Its position after the size read is part of the fixed slot
        /// order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(209)]
        new void put_PropertySize([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int cx, [System.Runtime.InteropServices.In()] int cy);
        
        /// <summary>
        /// Point read into x and y under DISPID 210.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(210)]
        new void get_PropertyPoint([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, out int x, out int y);
        
        /// <summary>
        /// Point write under DISPID 211, passing x and y by value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(211)]
        new void put_PropertyPoint([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Prop, [System.Runtime.InteropServices.In()] int x, [System.Runtime.InteropServices.In()] int y);
        
        /// <summary>
        /// Accepts a property-map interface pointer. Because slots follow declaration order, the
        /// Config accessors declared next take the vtable positions after this method, and only
        /// then come UpdateObject and the other members with their own DISPIDs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(212)]
        new void put_PropertyMap([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ZenbeTro.IVHCOMPropertyMap pMap);
        
        /// <summary>Get/Set: Config</summary>
        [System.Runtime.InteropServices.DispId(200)]
        new string Config
        {
            // The Config getter uses DISPID 200 and returns a BSTR converted to a managed string.
            // The native BSTR is freed by the marshaler after the conversion.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(200)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // The Config setter shares DISPID 200 with the getter. The value goes in only, as a
            // BSTR that exists for the length of the call, and a null string arrives as a null
            // BSTR.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(200)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        ///     <para>UpdateObject() Method</para>
        /// </summary>
        /// <param name="bstrObject">
        ///     <para>Parameter: System.String bstrObject</para>
        /// </param>
        /// <param name="pData">
        ///     <para>Parameter: System.Int64 pData</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: UpdateObject</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void UpdateObject([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrObject, [System.Runtime.InteropServices.In()] long pData);
        
        /// <summary>
        ///     <para>GetCurrentImage() Method</para>
        /// </summary>
        /// <returns>
        ///     <para>System.Int64</para>
        /// </returns>
        /// <remarks>
        ///     <para>Title: GetCurrentImage</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        long GetCurrentImage();
        
        /// <summary>Set: Interface</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void set_Interface([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrId, [System.Runtime.InteropServices.In()] ulong dwData, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object ppv);
        
        /// <summary>Get: Interface</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object get_Interface([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrId, [System.Runtime.InteropServices.In()] ulong dwData);
    }

    /// <remarks>
    ///     <para>Title: IVHCOMRenderEngineObjectSource Interface</para>
    ///     <para>Description: IVHCOMRenderEngineObjectSource Interface Definition</para>
    /// </remarks>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("49F0C625-A381-4BB0-9041-637DB3D04511")]
    [System.Runtime.InteropServices.ComImport()]
    public interface IVHCOMRenderEngineObjectSource
    {
        
        /// <summary>
        ///     <para>SetHost() Method</para>
        /// </summary>
        /// <param name="pHost">
        ///     <para>Parameter: ZenbeTro.IVHCOMRenderEngineObjectSourceHost pHost</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: SetHost</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetHost([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ZenbeTro.IVHCOMRenderEngineObjectSourceHost pHost);
        
        /// <summary>
        ///     <para>Init() Method</para>
        /// </summary>
        /// <param name="xml">
        ///     <para>Parameter: System.String xml</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Init</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string xml);
        
        /// <summary>
        ///     <para>Finalize() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: Finalize</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Finalize();
        
        /// <summary>
        ///     <para>UpdateParams() Method</para>
        /// </summary>
        /// <param name="params_xml">
        ///     <para>Parameter: System.String params_xml</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: UpdateParams</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateParams([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string params_xml);
        
        /// <summary>
        ///     <para>GetRenderMode() Method</para>
        /// </summary>
        /// <param name="pRenderMode">
        ///     <para>Parameter: ZenbeTro.VHCOMRenderEngineRenderMode* pRenderMode</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: GetRenderMode</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetRenderMode(out VHCOMRenderEngineRenderMode pRenderMode);
        
        /// <summary>
        ///     <para>Render() Method</para>
        /// </summary>
        /// <param name="RenderTime">
        ///     <para>Parameter: System.Int64 RenderTime</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: Render</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Render([System.Runtime.InteropServices.In()] long RenderTime);
        
        /// <summary>
        ///     <para>Reset() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: Reset</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Reset();
        
        /// <summary>
        ///     <para>RenderNextFrame() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: RenderNextFrame</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RenderNextFrame();
        
        /// <summary>
        ///     <para>UpdateSize() Method</para>
        /// </summary>
        /// <param name="width">
        ///     <para>Parameter: System.Int32 width</para>
        /// </param>
        /// <param name="height">
        ///     <para>Parameter: System.Int32 height</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: UpdateSize</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateSize([System.Runtime.InteropServices.In()] int width, [System.Runtime.InteropServices.In()] int height);
        
        /// <summary>
        ///     <para>IsFitToCanvas() Method</para>
        /// </summary>
        /// <remarks>
        ///     <para>Title: IsFitToCanvas</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void IsFitToCanvas();
        
        /// <summary>
        ///     <para>ScreenToObject() Method</para>
        /// </summary>
        /// <param name="pt">
        ///     <para>Parameter: ZenbeTro.tagPOINT* pt</para>
        /// </param>
        /// <remarks>
        ///     <para>Title: ScreenToObject</para>
        /// </remarks>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ScreenToObject([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref tagPOINT pt);
    }
}
