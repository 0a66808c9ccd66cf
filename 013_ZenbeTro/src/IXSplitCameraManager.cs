namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default interface of QuameLixCameraManagerClass, with the members that class implements, in
    /// its order and with its DispIds. The files give no IID for it, so it is not a ComImport
    /// declaration.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitCameraManager {

        [DispId(1)]
        void RegisterCamera([In()] [MarshalAs(UnmanagedType.BStr)] string Id, [In()] [MarshalAs(UnmanagedType.BStr)] string FriendlyName);

        [DispId(2)]
        void UnregisterCamera([In()] [MarshalAs(UnmanagedType.BStr)] string Id);

        [DispId(3)]
        void StartManager();

        [DispId(4)]
        void StopManager();

        [DispId(5)]
        void SetServer([In()] [MarshalAs(UnmanagedType.BStr)] string Channel);

        [DispId(6)]
        void SetClient([In()] [MarshalAs(UnmanagedType.BStr)] string Channel);
    }
}
