namespace InstUtil.wsf
{
    /// <summary>
    /// Receives the decoded answer of wsf.AuthenticateAsync.
    /// </summary>
    internal delegate void wsfEventHandler(object sender, wsfEventArgs e);
}
