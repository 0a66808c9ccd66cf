namespace ZenbeTro {

    /// <summary>
    /// Callback that a bandwidth tester is given through put_Callback and hands back through
    /// get_Callback. No caller uses a member of it, so nothing is declared here; the files give no
    /// IID for it either.
    /// </summary>
    public interface IXSplitBandwidthTesterCB {
    }
}
