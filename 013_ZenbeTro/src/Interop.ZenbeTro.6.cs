/*
 * Declares managed wrappers for native COM components. Each [ComImport] class is tied by its Guid
 * to a registered CLSID, so `new` on it asks COM to create that object. Each extern InternalCall
 * method is bound by the runtime to the same-named member of an interface the class implements,
 * and a failing HRESULT comes back as a COMException. VHStreamDelayClass, QuameLixAudioEngineClass
 * and QuameLixAudioSoxDSPClass share one string-keyed property surface: typed getters and setters
 * plus bulk loading from a property map. WAVEFORMATEX carries an audio format into the engine
 * class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ZenbeTro
{
	/// <summary>
	/// Stream-delay object configured through the shared property surface; CreateSnapshot is its
	/// one extra call. TypeLibType(2) is FCanCreate, and ClassInterface 0 means no class interface
	/// is generated, so callers reach it only through the listed interfaces.
	/// </summary>
	[TypeLibType(2)]
	[ClassInterface((short)0)]
	[ComImport]
	[Guid("A7FD77CB-45F2-4A25-83DA-F8A48A06BDA5")]
	public class VHStreamDelayClass : IVHCOMConfigMap, VHStreamDelay, IVHStreamDelay
	{
		/// <summary>
		/// A getter and setter sharing DispId 202 are the get and put halves of one indexed
		/// property keyed by the Prop string, and the same holds for 203, 204 and 205. Which keys
		/// exist, and what an unknown key does, is decided by the native object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern uint get_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern void set_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern long get_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern void set_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern ulong get_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern void set_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string get_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		public virtual extern void set_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

		/// <summary>
		/// Rect, size and point values travel as separate ints. The getter fills them through out
		/// parameters, and its setter has its own DispId (207) rather than sharing one.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(206)]
		public virtual extern void get_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(207)]
		public virtual extern void put_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(208)]
		public virtual extern void get_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(209)]
		public virtual extern void put_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(210)]
		public virtual extern void get_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(211)]
		public virtual extern void put_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);

		/// <summary>
		/// Hands over a whole property map in one call instead of setting keys one at a time. The
		/// map is passed as an interface pointer, not copied into managed values.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(212)]
		public virtual extern void put_PropertyMap([In][MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);

		/// <summary>
		/// Has no DispId, so late-bound dispatch callers have no fixed id for it; it returns the
		/// snapshot as an interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern IVHStreamDelaySnapshot CreateSnapshot();
	}

	/// <summary>
	/// Mirrors the standard Windows audio format header, laid out field by field in declaration
	/// order with at most 4-byte alignment between fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[TypeLibType(528)]
	public struct WAVEFORMATEX
	{
		/// <summary>
		/// Format code; for plain PCM the extra-bytes count in cbSize is normally zero.
		/// </summary>
		public ushort wFormatTag;
		public ushort nChannels;
		/// <summary>
		/// Sample frames per second, for example 48000.
		/// </summary>
		public uint nSamplesPerSec;
		/// <summary>
		/// For PCM this is nSamplesPerSec times nBlockAlign: 48000 Hz stereo 16-bit gives 48000 × 4
		/// = 192000.
		/// </summary>
		public uint nAvgBytesPerSec;
		/// <summary>
		/// Bytes in one sample frame across all channels; for PCM it is nChannels × wBitsPerSample
		/// / 8, so stereo 16-bit gives 2 × 16 / 8 = 4.
		/// </summary>
		public ushort nBlockAlign;
		public ushort wBitsPerSample;
		/// <summary>
		/// Number of extra format bytes that follow this header in memory; the struct itself does
		/// not hold them.
		/// </summary>
		public ushort cbSize;
	}

	/// <summary>
	/// Audio engine object. Besides the shared property surface it exposes mixer locking, format
	/// and buffer setup, named interface slots, object creation and window-message event delivery.
	/// ComConversionLoss marks that some type-library detail could not be expressed in these
	/// signatures.
	/// </summary>
	[ComImport]
	[TypeLibType(2)]
	[ComConversionLoss]
	[Guid("4D880CAC-1E65-4599-8F1F-FCE403041208")]
	[ClassInterface((short)0)]
	public class QuameLixAudioEngineClass : IXSplitAudioEngine, QuameLixAudioEngine
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern uint get_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern void set_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern long get_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern void set_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern ulong get_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern void set_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string get_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		public virtual extern void set_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(206)]
		public virtual extern void get_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(207)]
		public virtual extern void put_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(208)]
		public virtual extern void get_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(209)]
		public virtual extern void put_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(210)]
		public virtual extern void get_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(211)]
		public virtual extern void put_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(212)]
		public virtual extern void put_PropertyMap([In][MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);

		/// <summary>
		/// Paired with UnlockMixer below; what the lock covers is defined by the native engine.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		public virtual extern void LockMixer();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern void UnlockMixer();

		/// <summary>
		/// The struct is passed by reference, so the native side reads the caller's format fields
		/// directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern void set_format([In] ref WAVEFORMATEX Value);

		/// <summary>
		/// Shares DispId 2 with set_format but returns a raw pointer rather than a struct. To read
		/// it, a caller must copy it out, for example with Marshal.PtrToStructure into
		/// WAVEFORMATEX.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern IntPtr get_format();

		/// <summary>
		/// The size is a 64-bit value, and Extra is a free-form string whose meaning the engine
		/// defines.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern void SetBuffer([In] long BufferSize, [In][MarshalAs(UnmanagedType.BStr)] string Extra);

		/// <summary>
		/// Setter half of a property keyed by both the string id and dwData. The same pair must be
		/// passed to get_Interface to read back the object stored here.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern void set_Interface([In][MarshalAs(UnmanagedType.BStr)] string bstrId, [In] ulong dwData, [In][MarshalAs(UnmanagedType.IUnknown)] object ppv);

		/// <summary>
		/// Returns whatever IUnknown the engine holds for that key as a plain object; callers cast
		/// it to the interface they expect.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		public virtual extern object get_Interface([In][MarshalAs(UnmanagedType.BStr)] string bstrId, [In] ulong dwData);

		/// <summary>
		/// Creates an engine object from a type name and an optional source object, returning the
		/// new object's interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern IXSplitAudioEngineObject AddObject([In][MarshalAs(UnmanagedType.BStr)] string bstrObject, [In][MarshalAs(UnmanagedType.IUnknown)] object pSource);

		/// <summary>
		/// HWND and lInstanceData are pointer-sized LONG_PTR values carried in 64-bit longs. lMsg
		/// is the window message the engine should post; GetEvent is then used to read event
		/// details.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern void SetNotifyWindow([In][ComAliasName("ZenbeTro.LONG_PTR")] long HWND, [In] int lMsg, [In][ComAliasName("ZenbeTro.LONG_PTR")] long lInstanceData);

		/// <summary>
		/// Returns four strings through out BSTRs; the interop layer converts each one to a managed
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		public virtual extern void GetEvent([MarshalAs(UnmanagedType.BStr)] out string ObjectId, [MarshalAs(UnmanagedType.BStr)] out string EffectId, [MarshalAs(UnmanagedType.BStr)] out string EventName, [MarshalAs(UnmanagedType.BStr)] out string EventData);
	}

	/// <summary>
	/// Renderer whose only exposed call reapplies a configuration given as one string.
	/// </summary>
	[TypeLibType(2)]
	[ClassInterface((short)0)]
	[ComImport]
	[Guid("309B2906-9449-44AC-B206-2C8160B2B8C6")]
	public class WASAPIAudioRendererClass : IWASAPIAudioRenderer, WASAPIAudioRenderer
	{
		/// <summary>
		/// Takes the whole configuration as a single string; its format is parsed by the native
		/// renderer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void Reconfigure([In][MarshalAs(UnmanagedType.BStr)] string _configuration);
	}

	/// <summary>
	/// DSP object that offers only the shared property surface, with no methods of its own.
	/// </summary>
	[ClassInterface((short)0)]
	[ComImport]
	[Guid("A6ED2CE2-935B-4765-B45B-13318AFDFFF8")]
	[TypeLibType(2)]
	public class QuameLixAudioSoxDSPClass : IVHCOMConfigMap, QuameLixAudioSoxDSP
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern uint get_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(202)]
		public virtual extern void set_PropertyU32([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] uint pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern long get_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(203)]
		public virtual extern void set_Property64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] long pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern ulong get_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(204)]
		public virtual extern void set_PropertyU64([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] ulong pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string get_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		public virtual extern void set_PropertyStr([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(206)]
		public virtual extern void get_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int left, out int top, out int right, out int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(207)]
		public virtual extern void put_PropertyRect([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int left, [In] int top, [In] int right, [In] int bottom);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(208)]
		public virtual extern void get_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int cx, out int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(209)]
		public virtual extern void put_PropertySize([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int cx, [In] int cy);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(210)]
		public virtual extern void get_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, out int x, out int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(211)]
		public virtual extern void put_PropertyPoint([In][MarshalAs(UnmanagedType.BStr)] string Prop, [In] int x, [In] int y);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(212)]
		public virtual extern void put_PropertyMap([In][MarshalAs(UnmanagedType.Interface)] IVHCOMPropertyMap pMap);
	}

	/// <summary>
	/// Background-removal filter: sets the background and foreground images and starts or stops
	/// device probing.
	/// </summary>
	[TypeLibType(2)]
	[ClassInterface((short)0)]
	[ComImport]
	[Guid("2E7418B3-06B0-4764-9A6C-361C4D4F220A")]
	public class QuameLixBackgroundRemovalFilterClass : IXSplitBackgroundRemovalFilter, QuameLixBackgroundRemovalFilter
	{
		/// <summary>
		/// MediaType and Data are pointer-sized ULONG_PTR values carried in 64-bit integers, so
		/// they presumably hold native addresses, and the memory they point to must stay valid for
		/// as long as the native side requires.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetBackgroundImage([In][ComAliasName("ZenbeTro.ULONG_PTR")] ulong MediaType, [In][ComAliasName("ZenbeTro.ULONG_PTR")] ulong Data);

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetForegroundImage([In][ComAliasName("ZenbeTro.ULONG_PTR")] ulong MediaType, [In][ComAliasName("ZenbeTro.ULONG_PTR")] ulong Data);

		/// <summary>
		/// TerminateDeviceProbes is the matching call to stop probing that this method starts.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void ProbeDevices();

		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void TerminateDeviceProbes();
	}
}
