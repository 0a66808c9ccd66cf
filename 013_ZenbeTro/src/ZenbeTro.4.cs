/*
 * Declares managed views of native COM components, along with their enums, structs and callbacks,
 * so the program can create and drive those components through interop. The two classes are
 * runtime-implemented: constructing one asks COM to create the object whose CLSID is the class
 * Guid, and each extern call is forwarded to that object. Settings go in as strings, integers,
 * rectangles, sizes and points keyed by a property name. Events come back through the dispatch
 * interface, whose methods the delegate types mirror. Enum values and struct layouts reach native
 * code unchanged, so their numbers and field order must match what the native side expects.
 */
namespace ZenbeTro
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Values are read and written by name through typed accessors. The runtime supplies every
    /// body, so nothing here checks the name or the value before it reaches the native object.
    /// </summary>
    [TypeLibType(2), ComImport, ClassInterface(ClassInterfaceType.None), Guid("CDA6068C-1E61-4991-9914-FC6C218CBAE4")]
    public class QuameLixStreamScheduleClass : IVHCOMConfigMap, QuameLixStreamSchedule
    {
        /// <summary>
        /// Rectangle, size and point values come back through out parameters and use one DispId per
        /// direction (rectangles read with 0xce and write with 0xcf). The scalar accessors instead
        /// share one DispId per read and write pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xce)]
        public virtual extern void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd0)]
        public virtual extern void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        /// <summary>
        /// Takes an interface pointer instead of a value, so pMap is passed as its COM interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd4)]
        public virtual extern void put_PropertyMap([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd2)]
        public virtual extern void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd3)]
        public virtual extern void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcf)]
        public virtual extern void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd1)]
        public virtual extern void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
        /// <summary>
        /// set_PropertyStr and get_PropertyStr share DispId 0xcd and carry SpecialName, which marks
        /// them as the write and read accessors of one indexed dispatch property. The U32, 64 and
        /// U64 pairs follow the same pattern with 0xca, 0xcb and 0xcc.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0xcd)]
        public virtual extern void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xca), SpecialName]
        public virtual extern uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xca), SpecialName]
        public virtual extern void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcb), SpecialName]
        public virtual extern long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcb), SpecialName]
        public virtual extern void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcc), SpecialName]
        public virtual extern ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcc), SpecialName]
        public virtual extern void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
        /// <summary>
        /// The marshaller turns the returned BSTR into a managed string and frees the native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0xcd)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);
    }

    /// <summary>
    /// Codec and configuration are exchanged as whole strings, and the Get methods return them
    /// through out parameters rather than return values.
    /// </summary>
    [TypeLibType(2), ClassInterface(ClassInterfaceType.None), Guid("9076EA1C-18D7-4B57-8AD6-C99ADB8EE83D"), ComImport]
    public class QuameLixVideoEncoderDSClass : IVideoEncoderConfig, QuameLixVideoEncoderDS, IVideoEncoderKeyframe
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCodec([In, MarshalAs(UnmanagedType.BStr)] string Codec);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCodec([MarshalAs(UnmanagedType.BStr)] out string Codec);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetConfig([In, MarshalAs(UnmanagedType.BStr)] string Config);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetConfig([MarshalAs(UnmanagedType.BStr)] out string Config);
        /// <summary>
        /// Mode and Timestamp are passed through unchanged; nothing here defines which Mode values
        /// are accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void InsertKeyframe([In] int Mode, [In] long Timestamp);
    }

    /// <summary>
    /// Passed as a plain int: 0 selects shared mode and 1 selects exclusive mode.
    /// </summary>
    public enum _AUDCLNT_SHAREMODE
    {
        AUDCLNT_SHAREMODE_SHARED = 0,
        AUDCLNT_SHAREMODE_EXCLUSIVE = 1
    }

    /// <summary>
    /// Each member is a distinct 32-bit identifier, not a bit flag, so values must not be OR'd
    /// together and must match the native codes exactly.
    /// </summary>
    public enum _BMDDisplayMode
    {
        bmdModeNTSC = 0x6e747363,
        bmdModeNTSC2398 = 0x6e743233,
        bmdModePAL = 0x70616c20,
        bmdModeNTSCp = 0x6e747370,
        bmdModePALp = 0x70616c70,
        bmdModeHD1080p2398 = 0x32337073,
        bmdModeHD1080p24 = 0x32347073,
        bmdModeHD1080p25 = 0x48703235,
        bmdModeHD1080p2997 = 0x48703239,
        bmdModeHD1080p30 = 0x48703330,
        bmdModeHD1080i50 = 0x48693530,
        bmdModeHD1080i5994 = 0x48693539,
        bmdModeHD1080i6000 = 0x48693630,
        bmdModeHD1080p50 = 0x48703530,
        bmdModeHD1080p5994 = 0x48703539,
        bmdModeHD1080p6000 = 0x48703630,
        bmdModeHD720p50 = 0x68703530,
        bmdModeHD720p5994 = 0x68703539,
        bmdModeHD720p60 = 0x68703630,
        bmdMode2k2398 = 0x326b3233,
        bmdMode2k24 = 0x326b3234,
        bmdMode2k25 = 0x326b3235,
        bmdMode2kDCI2398 = 0x32643233,
        bmdMode2kDCI24 = 0x32643234,
        bmdMode2kDCI25 = 0x32643235,
        bmdMode4K2160p2398 = 0x346b3233,
        bmdMode4K2160p24 = 0x346b3234,
        bmdMode4K2160p25 = 0x346b3235,
        bmdMode4K2160p2997 = 0x346b3239,
        bmdMode4K2160p30 = 0x346b3330,
        bmdMode4K2160p50 = 0x346b3530,
        bmdMode4K2160p5994 = 0x346b3539,
        bmdMode4K2160p60 = 0x346b3630,
        bmdMode4kDCI2398 = 0x34643233,
        bmdMode4kDCI24 = 0x34643234,
        bmdMode4kDCI25 = 0x34643235,
        bmdModeUnknown = 0x69756e6b
    }

    public enum _BMDFrameFlags
    {
        bmdFrameFlagDefault = 0,
        bmdFrameFlagFlipVertical = 1,
        bmdFrameContainsHDRMetadata = 2,
        /// <summary>
        /// -2147483648 is 0x80000000 read as a signed int, the top bit. It combines with the low
        /// flags: FlipVertical with HDR metadata is 3, and adding this flag gives 0x80000003.
        /// </summary>
        bmdFrameHasNoInputSource = -2147483648
    }

    /// <summary>
    /// Like the display modes, these are whole identifiers compared as values, not bits to combine.
    /// </summary>
    public enum _BMDPixelFormat
    {
        bmdFormat8BitYUV = 0x32767579,
        bmdFormat10BitYUV = 0x76323130,
        bmdFormat8BitARGB = 0x20,
        bmdFormat8BitBGRA = 0x42475241,
        bmdFormat10BitRGB = 0x72323130,
        bmdFormat12BitRGB = 0x52313242,
        bmdFormat12BitRGBLE = 0x5231324c,
        bmdFormat10BitRGBXLE = 0x5231306c,
        bmdFormat10BitRGBX = 0x52313062,
        bmdFormatH265 = 0x68657631,
        bmdFormatDNxHR = 0x41566468
    }

    /// <summary>
    /// Bit flags: a drop-frame timecode with a field mark is 1 | 2 = 3, and Default (0) sets
    /// neither.
    /// </summary>
    public enum _BMDTimecodeFlags
    {
        bmdTimecodeFlagDefault = 0,
        bmdTimecodeIsDropFrame = 1,
        bmdTimecodeFieldMark = 2
    }

    public enum _BMDTimecodeFormat
    {
        bmdTimecodeRP188VITC1 = 0x72707631,
        bmdTimecodeRP188VITC2 = 0x72703132,
        bmdTimecodeRP188LTC = 0x72706c74,
        bmdTimecodeRP188Any = 0x72703138,
        bmdTimecodeVITC = 0x76697463,
        bmdTimecodeVITCField2 = 0x76697432,
        bmdTimecodeSerial = 0x73657269
    }

    /// <summary>
    /// A dispatch-only callback interface. Native code invokes its methods by DispId 1 to 6, so the
    /// ids, not the declaration order, bind each call.
    /// </summary>
    [ComImport, Guid("C991C9D7-BDDD-4666-82D0-C98604B0579C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType((short) 4096)]
    public interface _IXSplitGameSourceBufferEvents
    {
        /// <summary>
        /// Only this event and OnGameSubscribed carry data; the other four are bare notifications.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void OnGameConnected([In] uint pid, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void OnGameDisconnected();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void OnGameSubscribed([In] ulong Handle);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnGameUnsubscribed();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnGameDataReceiving();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnDumpCompleted();
    }

    /// <summary>
    /// Each delegate mirrors one method of the event interface, with the same parameters and
    /// marshalling, so a handler can be attached per event. ComVisible(false) keeps the delegates
    /// out of the assembly's COM view.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnDumpCompletedEventHandler();

    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnGameConnectedEventHandler([In] uint pid, [In, MarshalAs(UnmanagedType.BStr)] string UniqueID);

    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnGameDataReceivingEventHandler();

    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnGameDisconnectedEventHandler();

    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnGameSubscribedEventHandler([In] ulong Handle);

    [ComVisible(false)]
    public delegate void _IXSplitGameSourceBufferEvents_OnGameUnsubscribedEventHandler();

    /// <summary>
    /// Plain int values: 0 for pull and 1 for push.
    /// </summary>
    public enum __MIDL___MIDL_itf_CalbeNixCOM_0000_0051_0001
    {
        MMCapturePullMode = 0,
        MMCapturePushMode = 1
    }

    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0319_0001
    {
        AUDIO_RESAMPLE_TYPE_UNKNOWN = 0,
        AUDIO_RESAMPLE_TYPE_FFMPEG = 1,
        AUDIO_RESAMPLE_TYPE_DMO = 2
    }

    /// <summary>
    /// Packs several fields into one flag word: bits 0 to 7 hold the channels, bits 12 to 15 the
    /// sample format, bits 16 to 19 the bits per sample, and single high bits hold options. For
    /// 16-bit stereo PCM the word is 0x1000 | 0x20000 | 2 = 0x21002, and masking it with
    /// FORMAT_MASK 0xf000 yields 0x1000, which is PCM.
    /// </summary>
    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0319_0002
    {
        /// <summary>
        /// ALL and MASK are both 0xff, so any channel count in the low byte matches the mask.
        /// </summary>
        AUDIO_RESAMPLE_FLAGS_CHANNEL_ALL = 0xff,
        AUDIO_RESAMPLE_FLAGS_CHANNEL_MASK = 0xff,
        AUDIO_RESAMPLE_FLAGS_CHANNEL_MONO = 1,
        AUDIO_RESAMPLE_FLAGS_CHANNEL_STEREO = 2,
        AUDIO_RESAMPLE_FLAGS_EXTENSIBLE = 0x1000000,
        /// <summary>
        /// FORMAT_ALL equals PCM | IEEE (0x1000 | 0x2000).
        /// </summary>
        AUDIO_RESAMPLE_FLAGS_FORMAT_ALL = 0x3000,
        AUDIO_RESAMPLE_FLAGS_FORMAT_IEEE = 0x2000,
        AUDIO_RESAMPLE_FLAGS_FORMAT_MASK = 0xf000,
        AUDIO_RESAMPLE_FLAGS_FORMAT_PCM = 0x1000,
        /// <summary>
        /// BPS_ALL is 0x10000 + 0x20000 + 0x40000, covering 8, 16 and 24 bits. BPS_32 at 0x80000
        /// lies outside it but inside BPS_MASK.
        /// </summary>
        AUDIO_RESAMPLE_FLAGS_BPS_ALL = 0x70000,
        AUDIO_RESAMPLE_FLAGS_BPS_MASK = 0xf0000,
        AUDIO_RESAMPLE_FLAGS_BPS_8 = 0x10000,
        AUDIO_RESAMPLE_FLAGS_BPS_16 = 0x20000,
        AUDIO_RESAMPLE_FLAGS_BPS_24 = 0x40000,
        AUDIO_RESAMPLE_FLAGS_BPS_32 = 0x80000,
        /// <summary>
        /// These option bits sit above every mask, so setting them leaves the channel, format and
        /// depth fields unchanged.
        /// </summary>
        AUDIO_RESAMPLE_FLAGS_SAME_AS_INPUT = 0x2000000,
        AUDIO_RESAMPLE_FLAGS_SKIP_VALIDATION = 0x4000000
    }

    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0322_0001
    {
        /// <summary>
        /// AUTO is 0, and the other modes are the separate bits 1, 2 and 4.
        /// </summary>
        COPY_MODE_AUTO = 0,
        COPY_MODE_INPUT = 1,
        COPY_MODE_OUTPUT = 2,
        COPY_MODE_LIVE = 4
    }

    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0322_0002
    {
        DECODING_MODE_AUTO = 0,
        DECODING_MODE_CPU = 1,
        DECODING_MODE_GPU = 2,
        /// <summary>
        /// MULTITHREADED is its own bit, so GPU | MULTITHREADED gives 6.
        /// </summary>
        DECODING_MODE_MULTITHREADED = 4
    }

    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0322_0003
    {
        /// <summary>
        /// 0xff sets every bit of the low byte, including 0x80, which no named codec member uses.
        /// </summary>
        MF_DECODER_SUPPORT_ALL = 0xff,
        MF_DECODER_SUPPORT_VP8 = 1,
        MF_DECODER_SUPPORT_VP9 = 2,
        MF_DECODER_SUPPORT_MJPEG = 4,
        MF_DECODER_SUPPORT_H264 = 8,
        MF_DECODER_SUPPORT_HEVC = 0x10,
        /// <summary>
        /// Each codec is one bit, so VP9 with AV1 is 0x02 | 0x20 = 0x22.
        /// </summary>
        MF_DECODER_SUPPORT_AV1 = 0x20,
        MF_DECODER_SUPPORT_MPEG4 = 0x40
    }

    public enum __MIDL___MIDL_itf_CalbeNixCOM_0001_0322_0004
    {
        /// <summary>
        /// Two independent bits, so both together are 3.
        /// </summary>
        MF_ALPHA_DECODING_ENABLED = 1,
        MF_ALPHA_CONTINUE_ON_FAILURE = 2
    }

    /// <summary>
    /// Pack=1 removes padding, so the fixed fields take exactly 18 bytes and pExtraBytes follows at
    /// offset 18.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1), ComConversionLoss]
    public struct tWAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        /// <summary>
        /// Under the WAVEFORMATEX rules this equals nSamplesPerSec times nBlockAlign: for 48000 Hz
        /// stereo 16-bit audio, 48000 × 4 = 192000.
        /// </summary>
        public uint nAvgBytesPerSec;
        /// <summary>
        /// Bytes per sample frame, nChannels × wBitsPerSample / 8. For stereo 16-bit audio that is
        /// 2 × 16 / 8 = 4.
        /// </summary>
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        /// <summary>
        /// Counts the extra format bytes that follow the fixed fields, and is 0 when there are
        /// none.
        /// </summary>
        public ushort cbSize;
        /// <summary>
        /// Only the pointer is marshalled, not the bytes it addresses.
        /// </summary>
        [ComConversionLoss]
        public IntPtr pExtraBytes;
    }

    /// <summary>
    /// Two 32-bit ints, x then y, in 8 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }
}
