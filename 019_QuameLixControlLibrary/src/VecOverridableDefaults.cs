namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The video encoding dialog for a channel whose defaults differ from the encoder's: the caller
    /// sets them through AfterInitFields, which runs after the fields are filled (on open, and after
    /// Default with reset set).
    /// </summary>
    public class VecOverridableDefaults : VideoEncodingConfig
    {
    }
}
