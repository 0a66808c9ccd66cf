/*
 * Exposes COM classes for audio endpoints, shared audio channels, a source enumerator, an overlay
 * lock and two configurable audio components to managed code. Each class is marked ComImport with
 * a Guid, so constructing one with new asks COM to activate the class with that CLSID. Each extern
 * method has no managed body; the runtime forwards the call to the COM object through the
 * interface that the method implements. No method uses PreserveSig, so a failing HRESULT is raised
 * as an exception rather than returned. With ClassInterface(None), no class interface is
 * generated, so callers reach the members through the implemented interfaces, and no class holds
 * managed fields.
 */
namespace ZenbeTro
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Capture endpoint class that pairs the shared format members with callback registration and
    /// buffer queuing.
    /// </summary>
    [ComImport, Guid("19A95DE6-57CA-45B4-B929-A274C41FEE45"), TypeLibType(TypeLibTypeFlags.FCanCreate) , ClassInterface(ClassInterfaceType.None) , ComConversionLoss]
    public class MMCaptureEndpointClass : IMMCaptureEndpoint, MMCaptureEndpoint, IMMAudioEndpoint
    {
        /// <summary>
        /// The callback is marshaled as a COM interface pointer, so a managed implementation is
        /// handed to native code through a COM wrapper, and a null reference goes across as a null
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioCaptureCallback _callback);
        /// <summary>
        /// The buffer goes across as an interface pointer in the same way as the callback, so
        /// native code works on the caller's buffer object instead of on a managed array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Enqueue([In, MarshalAs(UnmanagedType.Interface)] IMMAudioBuffer _buffer);
        /// <summary>
        /// The IntPtr is passed by value, so any result reaches the caller only through the memory
        /// that this pointer addresses. The caller supplies that address and reads the result back
        /// with Marshal methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        /// <summary>
        /// The format goes by reference and is marked input only. The caller fills the WAVEFORMATEX
        /// before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Numbering is implicit, so MMCapturePullMode is 0 and MMCapturePushMode is 1.
    /// </summary>
    public enum MMCaptureMode
    {
        /// <summary>
        /// Because this member is 0, default(MMCaptureMode) and an unset field of this type both
        /// mean pull mode.
        /// </summary>
        MMCapturePullMode,
        MMCapturePushMode
    }

    /// <summary>
    /// Loopback endpoint class with only the format members, so it has no callback or buffer
    /// methods to call.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("698A15DF-4423-4CD4-9DDD-F65CF7A7E45E"), ComConversionLoss, ComImport]
    public class MMLoopbackEndpointClass : IMMAudioEndpoint, MMLoopbackEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Render endpoint class whose SetCallback takes IMMAudioRenderCallback2. This keeps it
    /// separate from MMRenderEndpointClass, which takes IMMAudioRenderCallback, so a callback
    /// object must implement the matching interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComConversionLoss, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("6E1C46F8-4300-4E98-A2BC-4846B14D0E20"), ComImport]
    public class MMRenderEndpoint2Class : IMMRenderEndpoint2, MMRenderEndpoint2, IMMAudioEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback2 _callback);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Render endpoint class built like MMRenderEndpoint2Class but bound to a different CLSID and
    /// to the first render callback interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComConversionLoss, Guid("CFE7B5A1-6E27-4ABD-A056-FE64F1F3CE0C"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class MMRenderEndpointClass : IMMRenderEndpoint, MMRenderEndpoint, IMMAudioEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback _callback);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Shared channel class that combines the ISharedAudio members with a render-style callback and
    /// access to a list of IAudioClient objects. It implements IMMRenderEndpoint3 even though its
    /// name says capture.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("D917EDF8-E08B-47FD-89F3-BB1ADF5A8269"), ComImport]
    public class MMSharedCaptureEndpoint2Class : ISharedAudio, MMSharedCaptureEndpoint2, IMMAudioEndpoint, IMMRenderEndpoint3
    {
        /// <summary>
        /// The channel name is marshaled as a null-terminated UTF-16 string for the length of the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Open([In, MarshalAs(UnmanagedType.LPWStr)] string szChannelName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Close();
        /// <summary>
        /// The ref BSTR goes both ways: the caller's string is sent in, and the variable is
        /// replaced by the string the COM side hands back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelName([MarshalAs(UnmanagedType.BStr)] ref string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetCallback([In, MarshalAs(UnmanagedType.Interface)] IMMAudioRenderCallback2 _callback);
        /// <summary>
        /// The count comes back through the ref parameter, so the caller passes a variable and
        /// reads it after the call. Callers can use this value to bound the index passed to Item.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCount(ref uint pcAudioClients);
        /// <summary>
        /// The index selects one client, and the interface is returned through the ref parameter,
        /// so ppClient holds a runtime-callable wrapper after a successful call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Item(uint nAudioClient, [MarshalAs(UnmanagedType.Interface)] ref IAudioClient ppClient);
    }

    /// <summary>
    /// Shared capture class with the same channel and format members as the other shared classes.
    /// It has no callback or client list.
    /// </summary>
    [ComConversionLoss, TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None), Guid("A770E266-8E11-42AB-956E-175BFEB9AD46")]
    public class MMSharedCaptureEndpointClass : ISharedAudio, MMSharedCaptureEndpoint, IMMAudioEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Open([In, MarshalAs(UnmanagedType.LPWStr)] string szChannelName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Close();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelName([MarshalAs(UnmanagedType.BStr)] ref string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Shared render class with the same member set as MMSharedCaptureEndpointClass. Only its CLSID
    /// and its marker interface differ.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComImport, ComConversionLoss, Guid("FF4BAFBA-212D-407A-B9ED-3FD52BCA8AA1")]
    public class MMSharedRenderEndpoint2Class : ISharedAudio, MMSharedRenderEndpoint2, IMMAudioEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Open([In, MarshalAs(UnmanagedType.LPWStr)] string szChannelName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Close();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelName([MarshalAs(UnmanagedType.BStr)] ref string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Shared render class built like MMSharedRenderEndpoint2Class but activated through a
    /// different CLSID.
    /// </summary>
    [ComConversionLoss, ClassInterface(ClassInterfaceType.None), Guid("497C1483-F4A3-46D0-9888-2DD938611A88"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class MMSharedRenderEndpointClass : ISharedAudio, MMSharedRenderEndpoint, IMMAudioEndpoint
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Open([In, MarshalAs(UnmanagedType.LPWStr)] string szChannelName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Close();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChannelName([MarshalAs(UnmanagedType.BStr)] ref string Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetFormat([Out] IntPtr ppwfx);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFormat([In] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// Enumerator class whose three methods work together: EnumStart and EnumStop take no
    /// arguments, and EnumGetList is the only method that returns data.
    /// </summary>
    [Guid("789D0C00-3FE5-4F86-8C8B-48337E86628E"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class NdiSourceClass : INdiEnum, NdiSource
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumStart();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumStop();
        /// <summary>
        /// The list comes back as a single string through an out BSTR. The interop marshaler
        /// converts that BSTR to a managed string and frees the native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumGetList([MarshalAs(UnmanagedType.BStr)] out string source_list);
    }

    /// <summary>
    /// Lock class with a single initialization method, reachable by late binding through DispId 1.
    /// </summary>
    [Guid("B312F784-E2A1-4F99-8F2A-0B12463E31DC"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComImport]
    public class OverlayLockClass : IOverlayLock, OverlayLock
    {
        /// <summary>
        /// The window handle is typed as a 64-bit long, so an IntPtr handle must be converted
        /// first, for example with ToInt64().
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Init([In] long HWND);
    }

    /// <summary>
    /// Configuration object addressed by property name. Each get_/set_ pair for a scalar type
    /// shares one DispId and is marked SpecialName, so it acts as a single indexed property under
    /// IDispatch. The Rect, Size and Point members use separate get and put DispIds and return
    /// their values through out parameters.
    /// </summary>
    [Guid("61B5180C-CF9D-40C1-9E86-2FEA84879481"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComImport]
    public class VHAudioDSPClass : IVHCOMConfigMap, VHAudioDSP
    {
        /// <summary>
        /// The property name is sent as a BSTR. The unsigned 32-bit value is returned directly
        /// instead of through an out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0xca)]
        public virtual extern uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0xca)]
        public virtual extern void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
        /// <summary>
        /// Property64 is signed and PropertyU64 is unsigned at the same 64-bit width, so a value
        /// such as 2^63 can be held only by the U64 accessors.
        /// </summary>
        [SpecialName, DispId(0xcb), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xcb), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        public virtual extern void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);
        /// <summary>
        /// DispId 0xcc follows 0xca and 0xcb, so each numeric width gets its own dispatch slot.
        /// </summary>
        [DispId(0xcc), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        public virtual extern ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xcc), SpecialName, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
        /// <summary>
        /// The return value is marshaled from a BSTR. The interop marshaler frees the native string
        /// once it has built the managed string.
        /// </summary>
        [SpecialName, DispId(0xcd), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xcd), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        public virtual extern void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        /// <summary>
        /// Rectangles come back as four separate out ints rather than as a struct. The caller
        /// receives left, top, right and bottom after the call returns.
        /// </summary>
        [DispId(0xce), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        [DispId(0xcf), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd0)]
        public virtual extern void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd1)]
        public virtual extern void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
        /// <summary>
        /// DispId 210 written in decimal equals 0xd2, which places it between put_PropertySize at
        /// 0xd1 and put_PropertyPoint at 0xd3.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(210)]
        public virtual extern void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
        [DispId(0xd3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
        /// <summary>
        /// Takes a whole property-map interface in one call. This is the only member here that is
        /// not addressed by a single property name, and it uses DispId 0xd4.
        /// </summary>
        [DispId(0xd4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyMap([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
    }

    /// <summary>
    /// Delay component with exactly the same property members and DispIds as VHAudioDSPClass. Only
    /// its CLSID and its marker interface differ, so code written against IVHCOMConfigMap can drive
    /// either class.
    /// </summary>
    [Guid("C723ED1E-C0C8-4FE6-A5A4-493194303DB6"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class VHAudioDelayClass : IVHCOMConfigMap, VHAudioDelay
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xca), SpecialName]
        public virtual extern uint get_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xca), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        public virtual extern void set_PropertyU32([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);
        [DispId(0xcb), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName]
        public virtual extern long get_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xcb), SpecialName, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_Property64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcc)]
        public virtual extern ulong get_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [DispId(0xcc), SpecialName, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void set_PropertyU64([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);
        [DispId(0xcd), SpecialName, MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0xcd)]
        public virtual extern void set_PropertyStr([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xce)]
        public virtual extern void get_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);
        [DispId(0xcf), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyRect([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xd0)]
        public virtual extern void get_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);
        [DispId(0xd1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertySize([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(210)]
        public virtual extern void get_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);
        [DispId(0xd3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyPoint([In, MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);
        [DispId(0xd4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void put_PropertyMap([In, MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
    }
}
