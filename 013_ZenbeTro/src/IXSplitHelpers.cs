namespace ZenbeTro {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Default interface of QuameLixHelpersClass, with the members that class implements, in its
    /// order and with its DispIds. The files give no IID for it, so it is not a ComImport
    /// declaration.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IXSplitHelpers {

        [DispId(1)]
        void GetCameraUsedProcessListForMoniker([In()] [MarshalAs(UnmanagedType.BStr)] string Moniker, [MarshalAs(UnmanagedType.BStr)] out string List);

        [DispId(2)]
        void GetAssociatedAudioSourceForVideo([In()] [MarshalAs(UnmanagedType.BStr)] string VideoMoniker, [MarshalAs(UnmanagedType.BStr)] out string AudioMoniker);

        [DispId(5)]
        void GetUSBDeviceConnectionSpeed([In()] [MarshalAs(UnmanagedType.BStr)] string Moniker, out int Speed, [MarshalAs(UnmanagedType.BStr)] out string SpeedStr);

        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ReadVST3Effects([In()] [MarshalAs(UnmanagedType.BStr)] string Module);

        [DispId(7)]
        void RedoMp4([In()] [MarshalAs(UnmanagedType.BStr)] string File, [In()] [MarshalAs(UnmanagedType.BStr)] string Timestamps);

        [DispId(8)]
        void GetDeviceInstancePath([In()] [MarshalAs(UnmanagedType.BStr)] string szMoniker, [MarshalAs(UnmanagedType.LPWStr)] out string ppszInstancePath);
    }
}
