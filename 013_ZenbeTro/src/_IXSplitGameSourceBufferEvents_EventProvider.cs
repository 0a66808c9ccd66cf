namespace ZenbeTro {

    /// <summary>
    /// Teardown half of the event provider: Dispose, or the finalizer when Dispose was never
    /// called, unadvises every subscription still held and releases the connection point.
    /// </summary>
    internal sealed partial class _IXSplitGameSourceBufferEvents_EventProvider {
        ~_IXSplitGameSourceBufferEvents_EventProvider() {
            this.FinalizeSinks();
        }
        /// <summary>
        /// Leaves the provider as the last remove_ does, so a later add starts over through Init.
        /// A failure from the native side is dropped, as this also runs on the finalizer thread.
        /// </summary>
        private void FinalizeSinks() {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_ConnectionPoint != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (System.Exception) {
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
