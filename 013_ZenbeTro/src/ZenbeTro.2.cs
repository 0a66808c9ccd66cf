/*
 * Declares managed views of COM interfaces for device enumeration, a media type value, named-pipe
 * messaging and a property map, so that .NET code can call native objects and be called back by
 * them. Each interface is ComImport with runtime-supplied bodies, so a call goes through the
 * runtime's COM wrapper to the native method in the same slot. Declaration order, signatures and
 * Guid attributes must therefore match the native definitions exactly. The pipe types are linked
 * by their signatures: the manager builds a server around a server callback, builds a connection
 * around a connection callback, and builds messages that a connection can queue. A server callback
 * receives a new-pipe object through which a connection callback can be supplied, and is later
 * handed the started connection.
 */
namespace ZenbeTro
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;


    /**
     * Enumerator of devices
     */
    [ComImport, Guid("D8FED85B-A323-4476-97A6-84820665A8BD"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVHCOMMediaEnum
    {

        /// <summary>
        /// Because the interface is dual, a late-bound caller reaches this method by DispId 4,
        /// while an early-bound call uses its position as the first slot after the IDispatch
        /// methods. Inserting a member above it would shift every later slot. The device is picked
        /// by the unsigned index num.
        /// </summary>
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev get_Dev([In] uint num);

        /// <summary>
        /// Unlike get_Dev, this method takes a name marshaled as a BSTR as well as the index. Both
        /// are passed to the native side unchanged.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev get_DevName([In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In] uint num);

        /// <summary>
        /// Returns nothing. With default interop signatures, a failing HRESULT from the native side
        /// surfaces as a managed exception rather than a return code.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveDevName([In, MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// Takes the same kind of BSTR key that SearchByDisp accepts.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveDevDisp([In, MarshalAs(UnmanagedType.BStr)] string bstrDisp);

        /// <summary>
        /// Takes a name as a BSTR, the same kind of key that RemoveDevName and SearchByName take.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LeaveOnlyName([In, MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// Each SearchBy method takes one key whose type matches a property of IVHCOMMediaEnumDev:
        /// strings for the name, disp and DirectSound keys, and uint for the ACM, wave-in and
        /// wave-out ids.
        /// </summary>
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByDisp([In, MarshalAs(UnmanagedType.BStr)] string bstrDisp);

        /// <summary>
        /// AcmId crosses as a plain uint, the same type that DevAcmId returns.
        /// </summary>
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByAcmId([In] uint AcmId);

        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByName([In, MarshalAs(UnmanagedType.BStr)] string bstrName);

        /// <summary>
        /// WaveInId has the same unsigned type as DevWaveInId, so a value read from one device can
        /// be passed straight back here.
        /// </summary>
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByWaveInId([In] uint WaveInId);

        [DispId(13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByWaveOutId([In] uint WaveOutId);

        /// <summary>
        /// The GUID travels as a BSTR string, not as System.Guid, so the caller must format it as
        /// text before the call.
        /// </summary>
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMMediaEnumDev SearchByDirectSoundGuid([In, MarshalAs(UnmanagedType.BStr)] string Guid);
    }


    /**
     * Item in a device list
     */
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("39175EB4-6C59-4FA4-ADE1-FFD8EB133DA4")]
    public interface IVHCOMMediaEnumDev
    {
        /// <summary>
        /// The device item exposes only getters, so managed code cannot change a device through
        /// this wrapper. DispIds 1 to 7 follow declaration order, which is also the vtable order
        /// after IDispatch.
        /// </summary>
        [DispId(1)]
        string DevName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        string DevDispID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Returned as a BSTR and converted to a managed string by the marshaler.
        /// </summary>
        [DispId(3)]
        string DevCategory { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The three numeric ids are unsigned 32-bit values and pair with the matching SearchBy
        /// methods on IVHCOMMediaEnum.
        /// </summary>
        [DispId(4)]
        uint DevAcmId { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        [DispId(5)]
        uint DevWaveInId { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }

        [DispId(6)]
        uint DevWaveOutId { [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        /// <summary>
        /// The DirectSound key comes back as a string, matching the string parameter of
        /// SearchByDirectSoundGuid.
        /// </summary>
        [DispId(7)]
        string DevDirectSoundGuid { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }


    /**
     * Interface of media type object
     */
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("721F5FD8-56A8-4F43-906E-C33D0FF1AA94")]
    public interface IVHCOMMediaType
    {
        /// <summary>
        /// A 64-bit signed value whose getter and setter share DispId 1. Through IDispatch they are
        /// therefore the get and put sides of a single property.
        /// </summary>
        [DispId(1)]
        long MediaType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [param: In] set; }
    }


    /**
     * Interface for Pipes
     */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6AC1E9C4-0460-41FC-946F-30D9F95BC7EE")]
    public interface IVHCOMPipesConn
    {
        /// <summary>
        /// The interface is IUnknown-based, so there is no dispatch id and calls go only by vtable
        /// position, with Start in the first slot after IUnknown. bReconnect is a raw 32-bit int
        /// rather than a marshaled bool, so the caller chooses the exact value sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start([In, MarshalAs(UnmanagedType.BStr)] string PipeName, [In] uint Timeout, [In] int bReconnect);

        /// <summary>
        /// Takes the pipe name and reconnect flag like Start, but has no Timeout argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartAsync([In, MarshalAs(UnmanagedType.BStr)] string PipeName, [In] int bReconnect);

        /// <summary>
        /// bNoWait is a plain int flag, like the one on IVHCOMPipesServer.Stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop([In] int bNoWait);

        /// <summary>
        /// Accepts a message object of the type produced by IVHCOMPipesManager.CreateMsg.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void QueueMsg([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesMsg pMsg);

        /// <summary>
        /// Only the number pData is marshaled, not the bytes it points to. It must therefore
        /// already be an address usable by native code, such as unmanaged memory or a pinned
        /// buffer, with lData as its length.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void QueueMsgData([In, ComAliasName("ZenbeTro.LONG_PTR")] long pData, [In] int lData);

        /// <summary>
        /// Takes no arguments; ResumePipe is its counterpart in the next slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PausePipe();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ResumePipe();
    }


    /**
     * Callback for events on a pipe connection
     */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0892B33F-D95C-4000-B843-B0F68EE92507")]
    public interface IVHCOMPipesConnCB
    {
        /// <summary>
        /// The data arrives in the same address-and-length form that QueueMsgData takes. A managed
        /// implementation has to read the bytes from that address itself, for example with
        /// Marshal.Copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ProcessMessage([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConn pConn, [In, ComAliasName("ZenbeTro.LONG_PTR")] long pData, [In] int lData);

        /// <summary>
        /// Each event carries the connection it concerns, so one callback object can serve several
        /// connections and tell them apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnConnected([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConn pConn);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnDisconnected([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConn pConn);

        /// <summary>
        /// Receives both the connection and the message, whose contents can be read through
        /// IVHCOMPipesMsg.GetData.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnMessageSending([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConn pConn, [In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesMsg pMsg);
    }


    /**
     * Collection of pipe connections
     */
    [ComImport, Guid("22F9868C-7B55-4750-A7FE-AD539003E9D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVHCOMPipesConnCollection
    {
        /// <summary>
        /// Picks a connection by unsigned index. A collection of this type is what
        /// IVHCOMPipesServerCB.OnCustomCmd receives.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMPipesConn GetConnection([In] uint n);
    }


    /**
     * Interface for Pipe communication management, access point
     */
    [ComImport, Guid("E57A8CF0-A7CC-497B-A457-186F8BB0B23B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVHCOMPipesManager
    {
        /// <summary>
        /// bInitCOM is a raw int flag, and InBufSize and OutBufSize are passed unchanged as
        /// unsigned values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMPipesServer CreateServer([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesServerCB pCB, [In] int bInitCOM, [In] uint InBufSize, [In] uint OutBufSize);

        /// <summary>
        /// The same InitCOM and ReadPriority settings also appear as get/put pairs on
        /// IVHCOMPipesServerCB_NewPipe, next to the connection callback.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMPipesConn CreateConn([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConnCB pCB, [In] int bInitCOM, [In] int bReadPriority);

        /// <summary>
        /// Wraps an address and length into a message object that QueueMsg accepts and that GetData
        /// and SetData later read and replace.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMPipesMsg CreateMsg([In, ComAliasName("ZenbeTro.LONG_PTR")] long pData, [In] int lData);
    }


    /**
     * Interface for messages in the Pipe message queue
     */
    [ComImport, Guid("BB49294A-1F64-47EB-BA27-9FF13802E112"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVHCOMPipesMsg
    {
        /// <summary>
        /// The native side writes both out parameters. ppData comes back as a pointer-sized number,
        /// not as managed data.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetData([ComAliasName("ZenbeTro.LONG_PTR")] out long ppData, out int lData);

        /// <summary>
        /// Replaces the message's address and length using the same long-and-int pair as CreateMsg.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetData([In, ComAliasName("ZenbeTro.LONG_PTR")] long pData, [In] int lData);
    }


    /**
     * Interface for a pipe server
     */
    [ComImport, Guid("B6111256-884B-4138-810A-C190C45AC33F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVHCOMPipesServer
    {
        /// <summary>
        /// The server Start takes only a pipe name, with no timeout or reconnect flag as on
        /// IVHCOMPipesConn.Start.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start([In, MarshalAs(UnmanagedType.BStr)] string PipeName);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop([In] int bNoWait);

        /// <summary>
        /// The same uint command value reaches IVHCOMPipesServerCB.OnCustomCmd together with a
        /// collection of connections.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CustomCmd([In] uint cmd);
    }


    /**
     * Pipe server callback
     */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("8F370ED7-9E5F-46A5-B202-9712AE58F86A")]
    public interface IVHCOMPipesServerCB
    {
        /// <summary>
        /// Hands over a new-pipe object whose put_CB lets the implementation supply the
        /// IVHCOMPipesConnCB for that pipe.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnNewPipe([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesServerCB_NewPipe pConnSpecs);

        /// <summary>
        /// Delivers the IVHCOMPipesConn for a pipe the server has started.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnNewPipeStarted([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConn pConn);

        /// <summary>
        /// Pairs the command number with an IVHCOMPipesConnCollection whose connections can be
        /// fetched by index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnCustomCmd([In] uint cmd, [In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConnCollection pCollection);
    }


    /**
     * Callback for NewPipe event
     */
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("2C217952-FD7D-4333-AC41-9159218A1B18")]
    public interface IVHCOMPipesServerCB_NewPipe
    {
        /// <summary>
        /// Accessors are declared as separate get_ and put_ methods, not C# properties. Since the
        /// interface has no dispatch ids, their vtable order of CB, InitCOM, ReadPriority, getter
        /// before setter, must stay exactly as written.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        IVHCOMPipesConnCB get_CB();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_CB([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPipesConnCB pCB);

        /// <summary>
        /// The explicit I4 marshaling keeps the value a 32-bit integer on both sides.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int get_InitCOM();    
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_InitCOM([In, MarshalAs(UnmanagedType.I4)] int lValue);

        /// <summary>
        /// ReadPriority has the same form as the bReadPriority int that
        /// IVHCOMPipesManager.CreateConn takes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int get_ReadPriority();    
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_ReadPriority([In, MarshalAs(UnmanagedType.I4)] int lValue);
    }


    /**
     * Interface for properties map handling 
     */
    [ComImport, Guid("BFF2E722-A665-48A0-B6AE-D3DD42477070"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVHCOMPropertyMap
    {
        /// <summary>
        /// Every property is addressed by a BSTR key. Each scalar getter and setter share one
        /// DispId, here 202, so through IDispatch they form one member, while early-bound calls go
        /// by their adjacent vtable slots.
        /// </summary>
        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);

        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);

        /// <summary>
        /// Signed and unsigned 64-bit accessors are distinct members, DispId 203 versus 204, so the
        /// caller picks the interpretation.
        /// </summary>
        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);

        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);

        [DispId(204)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);

        [DispId(204)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);

        /// <summary>
        /// The string value is marshaled as a BSTR in both directions.
        /// </summary>
        [DispId(205)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);

        [DispId(205)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

        /// <summary>
        /// The rectangle comes back through four out ints in left, top, right, bottom order. Unlike
        /// the scalar pairs, its getter and setter have separate DispIds, 206 and 207.
        /// </summary>
        [DispId(206)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);

        [DispId(207)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.I4)] int left, [In, MarshalAs(UnmanagedType.I4)] int top, [In, MarshalAs(UnmanagedType.I4)] int right, [In, MarshalAs(UnmanagedType.I4)] int bottom);

        /// <summary>
        /// The size is read through two out ints. It is set through put_PropertySize, which has its
        /// own DispId 209.
        /// </summary>
        [DispId(208)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);

        [DispId(209)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.I4)] int cx, [In, MarshalAs(UnmanagedType.I4)] int cy);

        /// <summary>
        /// Uses the same two-out-int pattern as the size getter, and has a separately numbered
        /// put_PropertyPoint.
        /// </summary>
        [DispId(210)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);

        [DispId(211)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.I4)] int x, [In, MarshalAs(UnmanagedType.I4)] int y);

        /// <summary>
        /// Takes another IVHCOMPropertyMap as input. No matching getter is declared.
        /// </summary>
        [DispId(212)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void put_PropertyMap([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
    }
}
