/*
 * Declares managed views of COM dual interfaces for bandwidth testing, game-source control and
 * enumeration, web overlays with their layers and frames, and buffering, plus one flags enum. No
 * member holds logic: each call goes through the COM object's vtable, so the member order of every
 * interface must match the native layout slot for slot. The overlay hands out layer and frame
 * objects, and objects implementing the callback interfaces come in through put_Callback, Connect,
 * Connect2, Connect3, ConnectCustom and ChannelConnect. PreserveSig is not applied, so a failing
 * HRESULT surfaces as a COMException and any non-void return is the native retval.
 */
namespace ZenbeTro
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security;

    [ComImport, Guid("DE82C24A-7B62-4781-89F6-5CC931570C7A"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitBandwidthTester
    {
        /// <summary>
        /// Because byterateLimit defaults to 0, a call Start(url) is compiled as Start(url, 0) at
        /// the call site.
        /// </summary>
        void Start([MarshalAs(UnmanagedType.BStr), In] string Url, [In] uint byterateLimit = 0);

        void Stop();

        void GetStats([Out] out long LastRecvBandwidth, [Out] out long LastSendBandwidth, [Out] out long AvgRecvBandwidth, [Out] out long AvgSendBandwidth);

        /// <summary>
        /// The callback accessors are plain methods, not a property, so they take two adjacent
        /// vtable slots, put first and then get; swapping these declarations would swap the native
        /// calls.
        /// </summary>
        void put_Callback([In, MarshalAs(UnmanagedType.Interface)] IXSplitBandwidthTesterCB pCB);

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitBandwidthTesterCB get_Callback();

        void RTMP_SendCmd([MarshalAs(UnmanagedType.BStr), In] string bstrCmd);

        /// <summary>
        /// The int is the retval that remains once the HRESULT is checked, not the HRESULT itself.
        /// </summary>
        int RTMP_ReserveAsync();

        void RTMP_StartTest();
    }

    [ComImport, Guid("CF1B0315-946C-4648-887F-E2554D5D4A24"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceControlCB
    {
        void OnConnected();

        void OnDisconnected();
    }

    [ComImport, Guid("25C45E65-23F5-484F-8599-D9B8DB6ADE89"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceControl
    {
        /// <summary>
        /// UniqueID crosses as a BSTR that the marshaler allocates for the call, and pCB crosses as
        /// a COM interface pointer.
        /// </summary>
        void Connect([In] uint pid, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID, [In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceControlCB pCB);

        uint get_Connected();

        void HookInput([In] uint inp);

        void UnhookInput([In] uint inp);

        void ControlWindow([In] ulong HWND);

        void SetupCursor([In] uint CursorId);

        void SetupSysCursor([In] uint CursorId);

        void LoadCursorsDll([MarshalAs(UnmanagedType.BStr), In] string CursorsDll);

        void HookGraphics([In] Array Offsets);

        /// <summary>
        /// A call LimitFrameRate() sends FrameTime as 0.
        /// </summary>
        void LimitFrameRate([In] Int64 FrameTime = 0);
    }

    [ComImport, Guid("616D78EC-6DC5-4014-B756-5E256A0C741A"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceEnum
    {
        /// <summary>
        /// The returned BSTR becomes a managed string, and the marshaler frees the native copy.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string EnumSources([In] uint Timeout = 0);

        void EnumSourcesStart([In] uint pid = 0);

        [return: MarshalAs(UnmanagedType.BStr)]
        string EnumUpdate([In] uint pid = 0);
    }

    [ComImport, Guid("5CCC509E-522E-4603-9A26-A11476D2EC3B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceWebOverlay
    {
        /// <summary>
        /// pSource is marshaled as IUnknown, so any COM-visible object can be passed here and to
        /// AddLayer2.
        /// </summary>
        void Init([In] Int64 HWND, [In, MarshalAs(UnmanagedType.IUnknown)] object pSource);

        void Connect([In] uint pid, [In] ulong hHandle);

        void Connect2([In] uint pid, [In] ulong hHandle, [In] uint Flags, [In] uint width, [In] uint height, [In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB);

        void ConnectCustom([In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In] uint width, [In] uint height);

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitGameSourceWebOverlayLayer AddLayer();

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitGameSourceWebOverlayFrame GetFrameMixed();

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitGameSourceWebOverlayFrame GetFrame();

        /// <summary>
        /// The caller loads pX and pY before the call and reads the results back from the same
        /// variables.
        /// </summary>
        void MapCoordsScreenToOverlay([In, Out] ref int pX, [In, Out] ref int pY);

        void GetOverlayCursorCoords(out int pX, out int pY);

        void GetFramerate(out float pRender, out float pCapture);

        /// <summary>
        /// Connect, Connect2, Connect3 and ChannelConnect are separate members with growing
        /// argument lists, and each keeps its own vtable slot.
        /// </summary>
        void Connect3([In] uint pid, [In] ulong hHandle, [In] uint Flags, [In] uint width, [In] uint height, [In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID);

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitGameSourceWebOverlayLayer AddLayer2([In, MarshalAs(UnmanagedType.IUnknown)] object pSource);

        void GetOriginalResolution(out uint width, out uint height);

        void GetFramerateLastUpdate(out uint pTimestamp, out uint pConnected);

        void ChannelConnect([In, MarshalAs(UnmanagedType.BStr)] string ChannelId, [In] uint pid, [In] ulong hHandle, [In] uint Flags, [In] uint width, [In] uint height, [In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayCustom pCustomCB, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID);

        /// <summary>
        /// hWndBackup defaults to 0 when the caller omits it, here and in the other Channel methods
        /// that take it.
        /// </summary>
        void ChannelMapCoordsScreenToOverlay([In, MarshalAs(UnmanagedType.BStr)] string ChannelId, [In, Out] ref int pX, [In, Out] ref int pY, [In] Int64 hWndBackup = 0);

        void ChannelGetOverlayCursorCoords([In, MarshalAs(UnmanagedType.BStr)] string ChannelId, out int pX, out int pY, [In] Int64 hWndBackup = 0);
    }

    /// <summary>
    /// ComConversionLoss marks an interface that lost type information in conversion. GetData
    /// returns a bare IntPtr with no length, so its extent can only come from what GetSize and the
    /// other members report.
    /// </summary>
    [ComImport, Guid("522175F8-27CC-440F-B26B-6A029789CE96"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComConversionLoss]
    public interface IXSplitGameSourceWebOverlayFrame
    {
        void GetSize(out uint pWidth, out uint pHeight);

        IntPtr GetData();

        uint GetType();

        uint GetTimestamp();
    }

    /// <summary>
    /// AUTO and DEFAULT share the value 2, so they compare equal, and Enum.ToString on 2 may give
    /// either name. FORCE_OFF is 0, which is also the value of an unassigned field of this type.
    /// </summary>
    public enum LIVEMODE_DETECTION_FLAGS
    {
        LIVEMODE_DETECTION_FORCE_OFF = 0,
        LIVEMODE_DETECTION_FORCE_ON = 0x1,
        LIVEMODE_DETECTION_AUTO = 0x2,
        LIVEMODE_DETECTION_DEFAULT = 0x2
    }

    [ComImport, Guid("709D124C-F003-49C2-BABB-4587ADBA3893"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceWebOverlayLayer
    {
        /// <summary>
        /// Each property takes a get slot followed by a set slot, and its DispId fixes the id used
        /// for late-bound IDispatch calls. The values travel as Int32, not bool.
        /// </summary>
        [DispId(1)]
        Int32 Order { [return: MarshalAs(UnmanagedType.I4)] get; [param: In] set; }

        [DispId(2)]
        Int32 Visible { [return: MarshalAs(UnmanagedType.I4)] get; [param: In] set; }

        [DispId(3)]
        Int32 Transparent { [return: MarshalAs(UnmanagedType.I4)] get; [param: In] set; }

        /// <summary>
        /// Position moves as four out or in integers through a get_ and put_ method pair, because a
        /// single property cannot carry four values.
        /// </summary>
        void get_Position(out Int32 pX, out Int32 pY, out Int32 pWidth, out Int32 pHeight);

        void put_Position([In] Int32 newX, [In] Int32 newY, [In] Int32 newWidth, [In] Int32 newHeight);

        [return: MarshalAs(UnmanagedType.Interface)]
        IXSplitGameSourceWebOverlayFrame GetFrame();

        void MapCoordsScreenToOverlay([In, Out] ref int pX, [In, Out] ref int pY);

        void GetOverlayCursorCoords(out int pX, out int pY);

        void ChannelMapCoordsScreenToOverlay([In, MarshalAs(UnmanagedType.BStr)] string ChannelId, [In, Out] ref int pX, [In, Out] ref int pY, [In] Int64 hWndBackup = 0);

        void ChannelGetOverlayCursorCoords([In, MarshalAs(UnmanagedType.BStr)] string ChannelId, out int pX, out int pY, [In] Int64 hWndBackup = 0);
    }

    [ComImport, Guid("6504A1E2-4214-4F51-8651-2F4DC43229C6"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitGameSourceWebOverlayCustom
    {
        /// <summary>
        /// OnFrame is the only member of this interface; an implementation receives each frame as a
        /// COM interface pointer.
        /// </summary>
        void OnFrame([In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayFrame pFrame);
    }

    /// <summary>
    /// Without an InterfaceType attribute the interface defaults to dual. The explicit DispIds
    /// govern only late-bound calls, and early-bound calls still follow the declaration order.
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("106CA39E-AE45-4327-97F6-00CC99BB74C6")]
    public interface IXSplitGameSourceBuffer
    {
        [DispId(0x60010000)]
        void SetSource([In] uint pid, [In] ulong Handle, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID);

        [DispId(0x60010001)]
        void SetBufferLength([In] uint BufferLength);

        [DispId(0x60010002)]
        void DumpBuffer([In, MarshalAs(UnmanagedType.BStr)] string TargetFile);

        [DispId(0x60010003)]
        void SetRecording([In, MarshalAs(UnmanagedType.BStr)] string TargetFile);
        
        [DispId(0x60010004)]
        void SetNdi([In, MarshalAs(UnmanagedType.BStr)] string StreamDescr);
    }
}
