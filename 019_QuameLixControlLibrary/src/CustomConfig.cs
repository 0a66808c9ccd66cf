namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The advanced encoding dialog as the local recording's settings open it (its configure
    /// button): the same form as VideoEncodingConfig, whose fields (mode, param, keyint, txtExtra)
    /// the caller sets and reads back.
    /// </summary>
    public class CustomConfig : VideoEncodingConfig
    {
    }
}
