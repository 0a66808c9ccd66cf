namespace ZenbeTro {

    /// <summary>
    /// Coclass interface of QuameLixCameraManagerClass: its default interface under the coclass's name. The
    /// files give no IID for IXSplitCameraManager, so this is no ComImport declaration and carries no CoClass
    /// attribute (which only takes effect on one).
    /// </summary>
    public interface QuameLixCameraManager : IXSplitCameraManager {
    }
}
