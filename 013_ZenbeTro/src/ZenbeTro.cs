/*
 * Declares COM interop types through which managed code calls native video-capture and audio
 * components: two creatable coclasses (a DeckLink source filter and an FF audio decoder) plus
 * IUnknown-based interfaces for DeckLink devices, frames, timecode and ancillary data, decoder
 * settings, and audio buffers, endpoints and callbacks. Managed code creates a coclass with new,
 * which runs CoCreateInstance on its Guid, then casts the object to one of these interfaces. Each
 * call then goes straight to the native vtable. A method without PreserveSig returns its HRESULT
 * as an exception on failure and hands back its result through out parameters. A PreserveSig
 * method returns its value directly and gives no error signal.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenbeTro
{
    /// <summary>
    /// The DecklinkSourceFilterClass coclass exposes the following interfaces:
    /// - DecklinkSourceFilter
    /// - IDecklinkFilterConfig
    /// </summary>
    [ComImport]
    [Guid("BD82B5E2-D4B5-4DD2-ACDF-3925A4A517E6")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class DecklinkSourceFilterClass : IDecklinkFilterConfig, DecklinkSourceFilter
    {
        /// <summary>
        /// The runtime forwards this extern body to the matching IDecklinkFilterConfig slot on the
        /// wrapped COM object, so its signature must stay identical to the interface declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Reconfigure([MarshalAs(UnmanagedType.BStr), In] string _configuration);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SelectDevice([MarshalAs(UnmanagedType.Interface), In] IDeckLink pDevice);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetSelectedDevice([MarshalAs(UnmanagedType.Interface)] out IDeckLink ppDevice);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetOutputFormat(_BMDPixelFormat _format, _BMDDisplayMode _mode);
    }

    /// <summary>
    /// The FFAudioDecoderClass coclass exposes the following interfaces:
    /// - FFAudioDecoder
    /// - IFFAudioDecoder
    /// </summary>
    [ComImport]
    [Guid("429B8C13-A9C0-421C-B9E5-D7949D320AEC")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class FFAudioDecoderClass : IFFAudioDecoder, FFAudioDecoder
    {
        /// <summary>
        /// ClassInterface None gives the class no interface of its own, so callers reach these
        /// members only through IFFAudioDecoder or FFAudioDecoder, and each signature must match
        /// IFFAudioDecoder exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void IsCodecEnabled([In] uint Codec);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void EnabledCodec([In] uint Codec, [In] bool Enable);

        /// <summary>
        /// Both arguments are passed by reference, so native code receives the addresses of the
        /// caller's two variables, and pCount is read and written back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetCodecList([In][Out] ref uint pids, [In][Out] ref int pCount);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void IsCodecSupported([In] uint Codec);
    }

    [ComImport]
    [ComConversionLoss]
    [Guid("1CB9AD4C-DBFA-4C32-B178-C2F568A703B2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudioClient
    {
        /// <summary>
        /// The two durations are REFERENCE_TIME values counted in 100-nanosecond units, so 10 ms is
        /// passed as 100000. Format and session Guid go by reference as native pointers.
        /// </summary>
        void Initialize([In] _AUDCLNT_SHAREMODE ShareMode, [In] uint StreamFlags, [In, ComAliasName("ZenbeTro.REFERENCE_TIME")] long hnsBufferDuration, [In, ComAliasName("ZenbeTro.REFERENCE_TIME")] long hnsPeriodicity, [In] ref tWAVEFORMATEX pFormat, [In] ref Guid AudioSessionGuid);

        void GetBufferSize(out uint pNumBufferFrames);

        void GetStreamLatency([ComAliasName("ZenbeTro.REFERENCE_TIME")] out long phnsLatency);

        void GetCurrentPadding(out uint pNumPaddingFrames);

        /// <summary>
        /// ppClosestMatch is passed by value as an IntPtr. The caller must supply the address where
        /// native code writes the pointer to the closest format.
        /// </summary>
        void IsFormatSupported([In] _AUDCLNT_SHAREMODE ShareMode, [In] ref tWAVEFORMATEX pFormat, [Out] IntPtr ppClosestMatch);

        /// <summary>
        /// The caller supplies the address that receives a pointer to the native format block.
        /// Freeing that block is left to the caller.
        /// </summary>
        void GetMixFormat([Out] IntPtr ppDeviceFormat);

        void GetDevicePeriod([ComAliasName("ZenbeTro.REFERENCE_TIME")] out long phnsDefaultDevicePeriod, [ComAliasName("ZenbeTro.REFERENCE_TIME")] out long phnsMinimumDevicePeriod);

        void Start();

        void Stop();

        void Reset();

        void SetEventHandle([In] IntPtr EventHandle);

        /// <summary>
        /// The interface Guid goes by reference. The returned pointer is a raw interface pointer
        /// and must be wrapped or released by the caller.
        /// </summary>
        void GetService([In] ref Guid riid, out IntPtr ppv);
    }

    [ComImport]
    [Guid("C418FBDD-0587-48ED-8FE5-640F0A14AF91")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeckLink
    {
        /// <summary>
        /// Each BStr out parameter is marshalled into a managed string, and the native BSTR is
        /// freed by the marshaller.
        /// </summary>
        void GetModelName([MarshalAs(UnmanagedType.BStr)] out string modelName);

        void GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string displayName);
    }

    [ComImport]
    [Guid("BC6CFBD3-8317-4325-AC1C-1216391E9340")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeckLinkTimecode
    {
        /// <summary>
        /// PreserveSig returns the packed value directly, so a failing call cannot be told apart
        /// from a real result.
        /// </summary>
        [PreserveSig]
        uint GetBCD();

        /// <summary>
        /// Each component comes back as a separate byte, for example 10, 30, 15 and 12 for
        /// 10:30:15:12.
        /// </summary>
        void GetComponents(out byte hours, out byte minutes, out byte seconds, out byte frames);

        void GetString([MarshalAs(UnmanagedType.BStr)] out string timecode);

        [PreserveSig]
        _BMDTimecodeFlags GetFlags();

        void GetTimecodeUserBits(out uint userBits);
    }

    [ComImport]
    [Guid("3F716FE0-F023-4111-BE5D-EF4414C05B17")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComConversionLoss]
    public interface IDeckLinkVideoFrame
    {
        /// <summary>
        /// The four getters below are PreserveSig and return their value directly instead of an
        /// HRESULT.
        /// </summary>
        [PreserveSig]
        int GetWidth();

        [PreserveSig]
        int GetHeight();

        [PreserveSig]
        int GetRowBytes();

        [PreserveSig]
        _BMDPixelFormat GetPixelFormat();

        [PreserveSig]
        _BMDFrameFlags GetFlags();

        /// <summary>
        /// The pointer refers to native frame memory that stays valid only while the frame object
        /// is alive. A frame of rows spans GetRowBytes times GetHeight bytes, for example 3840 ×
        /// 1080 = 4,147,200.
        /// </summary>
        void GetBytes(out IntPtr buffer);

        /// <summary>
        /// The timecode object returned for the chosen format is a new COM reference that the
        /// caller owns.
        /// </summary>
        void GetTimecode([In] _BMDTimecodeFormat format, [MarshalAs(UnmanagedType.Interface)] out IDeckLinkTimecode timecode);

        void GetAncillaryData([Out] IntPtr ancillary);
    }

    [ComImport]
    [Guid("732E723C-D1A4-4E29-9E8E-4A88797A0004")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeckLinkVideoFrameAncillary
    {
        /// <summary>
        /// Returns a pointer into native memory for the requested blanking line, valid only while
        /// the ancillary object lives.
        /// </summary>
        void GetBufferForVerticalBlankingLine([In] uint lineNumber, out IntPtr buffer);

        [PreserveSig]
        _BMDPixelFormat GetPixelFormat();

        [PreserveSig]
        _BMDDisplayMode GetDisplayMode();
    }

    /// <summary>
    /// COM interop builds the vtable only from members declared in this interface. Every slot,
    /// including any that logically belong to the base, must therefore be listed here in native
    /// order.
    /// </summary>
    [ComImport]
    [Guid("C620A4A6-E074-4E09-B938-A7BF14442C5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDecklinkFilterConfig : IReconfigure
    {
        /// <summary>
        /// Reconfigure takes the whole configuration as one BStr. Its position as the first slot
        /// after IUnknown must not change.
        /// </summary>
        void Reconfigure([MarshalAs(UnmanagedType.BStr), In] string _configuration);

        void SelectDevice([MarshalAs(UnmanagedType.Interface), In] IDeckLink pDevice);

        void GetSelectedDevice([MarshalAs(UnmanagedType.Interface)] out IDeckLink ppDevice);

        void SetOutputFormat(_BMDPixelFormat _format, _BMDDisplayMode _mode);
    }

    [ComImport]
    [Guid("3E29CC92-4EDB-459E-AFD6-2CD6BF388738")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDecklinkInfo
    {
        /// <summary>
        /// Both strings are LPWStr, so the returned device name is a native wide string that the
        /// marshaller frees with CoTaskMemFree.
        /// </summary>
        void GetDeckLinkDeviceNameForMoniker([MarshalAs(UnmanagedType.LPWStr), In] string szMoniker, [MarshalAs(UnmanagedType.LPWStr)] out string ppDeviceName);

        /// <summary>
        /// The enumerator comes back as a plain IUnknown object, and the caller casts it to
        /// whichever enumeration interface it expects.
        /// </summary>
        void EnumPlayoutDevices([MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);

        void EnumCaptureDevices([MarshalAs(UnmanagedType.IUnknown)] out object ppEnum);
    }

    [ComImport]
    [Guid("ADB8EBE7-19D3-4F58-98F9-5E6C3209F894")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDecklinkMediaSample2
    {
        /// <summary>
        /// Hands out the DeckLink frame behind this sample, so the frame's pixels can be read
        /// through IDeckLinkVideoFrame.
        /// </summary>
        void GetFrame([MarshalAs(UnmanagedType.Interface)] out IDeckLinkVideoFrame ppFrame);
    }

    [ComImport]
    [Guid("C277BBC3-2F1F-4BB2-9D70-05C605700897")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDecklinkSinkConfig : IReconfigure
    {
        /// <summary>
        /// Mirrors IDecklinkFilterConfig slot for slot, except that the last slot sets the input
        /// rather than the output format.
        /// </summary>
        void Reconfigure([MarshalAs(UnmanagedType.BStr), In] string _configuration);

        void SelectDevice([MarshalAs(UnmanagedType.Interface), In] IDeckLink pDevice);

        void GetSelectedDevice([MarshalAs(UnmanagedType.Interface)] out IDeckLink ppDevice);

        void SetInputFormat(_BMDPixelFormat _format, _BMDDisplayMode _mode);
    }

    [ComImport]
    [Guid("0904BE23-6043-4260-AD82-942210ADAA11")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFFAudioDecoder
    {
        void IsCodecEnabled([In] uint Codec);

        void EnabledCodec([In] uint Codec, [In] bool Enable);

        /// <summary>
        /// Same signature as the coclass member, and both must stay in step for the runtime
        /// forwarding to work.
        /// </summary>
        void GetCodecList([In][Out] ref uint pids, [In][Out] ref int pCount);

        void IsCodecSupported([In] uint Codec);
    }

    [ComImport]
    [Guid("88BE1CAE-6DA6-4F12-A69F-15CA62F03D6B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILiveModeDetection
    {
        /// <summary>
        /// On an IUnknown interface the vtable position decides which native method runs, not the
        /// DispId. Each property takes a getter slot and, if it has one, a setter slot, in
        /// declaration order.
        /// </summary>
        [DispId(0x60020000)]
        LIVEMODE_DETECTION_FLAGS LiveModeDetection { get; [param: In] set; }

        [DispId(0x60020002)]
        byte IsLive { get; }
    }

    [ComImport]
    [Guid("1BD9B229-1A69-4234-80C9-5BE6409DC0EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMFDecoderFilter
    {
        /// <summary>
        /// Properties with setters take two consecutive slots, which is why the DispIds skip by two
        /// after them.
        /// </summary>
        [DispId(0x60020000)]
        uint DecodingMode { get; [param: In] set; }

        [DispId(0x60020002)]
        uint SupportedDecoders { get; [param: In] set; }

        [DispId(0x60020004)]
        uint SystemAvailableDecoders { get; }

        [DispId(0x60020005)]
        int IsDecodingAlpha { get; }

        [DispId(0x60020006)]
        uint DecodeAlphaFlags { get; [param: In] set; }

        [DispId(0x60020008)]
        int LowLatencyMode { get; [param: In] set; }

        [DispId(0x6002000A)]
        uint CopyModeFlags { get; [param: In] set; }

        [DispId(0x6002000C)]
        uint CurrentCopyMode { get; }
    }

    /// <summary>
    /// Each property here maps to native get and put slots ahead of the three methods, so
    /// reordering members shifts every later slot.
    /// </summary>
    [ComImport]
    [Guid("AD791A9D-6B21-48E2-8D45-73EF089FE3A4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComConversionLoss]
    public interface IMMAudioBuffer
    {
        [DispId(0x60020000)]
        uint size { get; }

        [DispId(0x60020001)]
        uint frames { get; [param: In] set; }

        /// <summary>
        /// The caller supplies the address that receives a pointer to the buffer's native memory.
        /// </summary>
        void GetPointer([Out] IntPtr ppBuffer);

        void GetFormat([Out] IntPtr ppwfx);

        /// <summary>
        /// The format goes by reference, so native code reads the caller's WAVEFORMATEX in place.
        /// </summary>
        void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    [ComImport]
    [Guid("DA6DB610-358B-496B-9FA3-20390730A5B8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMAudioCaptureCallback
    {
        /// <summary>
        /// Implemented by managed code and called from native threads, so handlers must not assume
        /// the caller's thread.
        /// </summary>
        void OnBufferRequest([In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);

        /// <summary>
        /// bRunning is an int flag rather than a bool, so any nonzero value means running.
        /// </summary>
        void OnStateChanged([In] int bRunning);

        void OnFormatChanged([In] ref WAVEFORMATEX pwfx);

        void OnBufferDelivered([In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);
    }

    [ComImport]
    [Guid("91D5D986-C733-4F57-AEFF-41258119C448")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComConversionLoss]
    public interface IMMAudioEndpoint
    {
        void GetFormat([Out] IntPtr ppwfx);

        void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    [ComImport]
    [Guid("CF86AE98-57D7-4ACD-98D5-0896A4197765")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMAudioRenderCallback
    {
        void OnBufferReceived([In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);

        void OnStateChanged([In] int bRunning);

        void OnFormatChanged([In] ref WAVEFORMATEX pwfx);
    }

    [ComImport]
    [Guid("580A30F1-BF2D-4179-A759-AB8E4C19361A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMAudioRenderCallback2
    {
        /// <summary>
        /// Each notification passes the IAudioClient involved, which lets one callback serve
        /// several clients.
        /// </summary>
        void OnBufferReceived([In, MarshalAs(UnmanagedType.Interface)] IAudioClient _client, [In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);

        void OnStateChanged([In, MarshalAs(UnmanagedType.Interface)] IAudioClient _client, [In] int bRunning);

        void OnFormatChanged([In] ref WAVEFORMATEX pwfx);

        /// <summary>
        /// fVolumes goes by reference as the first of nChannels floats, so native code reads
        /// nChannels consecutive values from that address.
        /// </summary>
        void OnVolumeChanged([In, MarshalAs(UnmanagedType.Interface)] IAudioClient _client, [In] ref float fVolumes, int nChannels);

        void OnClientInitialized([In, MarshalAs(UnmanagedType.Interface)] IAudioClient _client);

        void OnClientRemoved([In, MarshalAs(UnmanagedType.Interface)] IAudioClient _client);
    }

    [ComImport]
    [Guid("A5B47032-EBF4-4E00-A7F5-92ADF6A27BC5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMCaptureEndpoint
    {
        /// <summary>
        /// Registers the managed callback that will receive buffer requests, deliveries and state
        /// and format changes from this endpoint.
        /// </summary>
        void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioCaptureCallback _callback);

        /// <summary>
        /// Hands a buffer to the endpoint's queue, after which it may come back through
        /// OnBufferDelivered.
        /// </summary>
        void Enqueue([In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);
    }

    [ComImport]
    [Guid("38501CA4-AC56-47F9-8A25-D8645461B017")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMMRenderEndpoint
    {
        /// <summary>
        /// Registers the callback that receives rendered buffers and state and format changes for
        /// this endpoint.
        /// </summary>
        void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback _callback);
    }
}
