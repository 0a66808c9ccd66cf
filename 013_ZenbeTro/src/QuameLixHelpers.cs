namespace ZenbeTro {

    /// <summary>
    /// Coclass interface of QuameLixHelpersClass: its default interface under the coclass's name. The
    /// files give no IID for IXSplitHelpers, so this is no ComImport declaration and carries no CoClass
    /// attribute (which only takes effect on one).
    /// </summary>
    public interface QuameLixHelpers : IXSplitHelpers {
    }
}
