namespace ZenbeTro {

    /// <summary>
    /// Second interface of VHCOMSplitProcSourceClass. Every member that class implements belongs to
    /// IVHSplitProcSource, so nothing is declared here; the files give no IID for it either.
    /// </summary>
    public interface IXSplitFileSourceFilter {
    }
}
