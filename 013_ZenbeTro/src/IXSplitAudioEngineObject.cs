namespace ZenbeTro {

    /// <summary>
    /// The object that IXSplitAudioEngine.AddObject returns. No caller uses a member of it, so
    /// nothing is declared here; the files give no IID for it either.
    /// </summary>
    public interface IXSplitAudioEngineObject {
    }
}
