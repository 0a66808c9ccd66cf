/*
 * Declares COM interop types for a native media library: creatable COM classes whose extern
 * methods the runtime forwards to the underlying COM objects, a fixed-layout box structure, and
 * the managed event plumbing for two outgoing COM interfaces. For events, an event provider wraps
 * the object's IConnectionPointContainer. Each add_ call finds the connection point on first use,
 * creates a sink helper holding just that one handler, advises it, and stores it with its cookie.
 * The COM source then calls methods on every advised helper, and each helper forwards only to the
 * delegate it holds. Each remove_ call unadvises the first helper holding an equal delegate, and
 * releases the connection point once no helpers remain, so the next add starts over. The shown add
 * and remove methods all lock the provider's own monitor.
 */
namespace ZenbeTro {
    /// <summary>
    /// Receives callbacks from the COM event source by implementing the event interface; with
    /// ClassInterfaceType.None, COM sees only that interface, and FHidden keeps the class out of
    /// type-library browsers. The event provider creates one instance per subscription and sets
    /// exactly one of its delegate fields.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IXSplitGameSourceBufferEvents_SinkHelper : _IXSplitGameSourceBufferEvents {
        /// <summary>
        /// Handler for OnGameConnected; while it is null, that callback is accepted and ignored.
        /// </summary>
        public _IXSplitGameSourceBufferEvents_OnGameConnectedEventHandler m_OnGameConnectedDelegate;
        public _IXSplitGameSourceBufferEvents_OnGameDisconnectedEventHandler m_OnGameDisconnectedDelegate;
        public _IXSplitGameSourceBufferEvents_OnGameSubscribedEventHandler m_OnGameSubscribedDelegate;
        public _IXSplitGameSourceBufferEvents_OnGameUnsubscribedEventHandler m_OnGameUnsubscribedDelegate;
        public _IXSplitGameSourceBufferEvents_OnGameDataReceivingEventHandler m_OnGameDataReceivingDelegate;
        public _IXSplitGameSourceBufferEvents_OnDumpCompletedEventHandler m_OnDumpCompletedDelegate;
        /// <summary>
        /// Cookie that IConnectionPoint.Advise returned for this helper; remove_ passes it to
        /// Unadvise, so it must not change while the helper is advised.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Every helper is advised on the whole interface, so the source calls this on each of
        /// them; only helpers created by add_OnGameConnected hold this delegate and pass the
        /// unsigned value and the string on unchanged.
        /// </summary>
        public void OnGameConnected(System.UInt32 a,  string b) {
            if (m_OnGameConnectedDelegate != null) {
                m_OnGameConnectedDelegate(a, b);
                return;
            }
        }
        /// <summary>
        /// A handler that throws does not break the event source's loop in managed terms: COM
        /// interop turns the exception into a failure HRESULT returned to the calling source.
        /// </summary>
        public void OnGameDisconnected() {
            if (m_OnGameDisconnectedDelegate != null) {
                m_OnGameDisconnectedDelegate();
                return;
            }
        }
        /// <summary>
        /// The 64-bit unsigned argument reaches the handler as is.
        /// </summary>
        public void OnGameSubscribed(System.UInt64 a) {
            if (m_OnGameSubscribedDelegate != null) {
                m_OnGameSubscribedDelegate(a);
                return;
            }
        }
        /// <summary>
        /// No arguments; ignored unless this helper was created for the unsubscribe event.
        /// </summary>
        public void OnGameUnsubscribed() {
            if (m_OnGameUnsubscribedDelegate != null) {
                m_OnGameUnsubscribedDelegate();
                return;
            }
        }
        /// <summary>
        /// Same forward-or-ignore rule as the other callbacks.
        /// </summary>
        public void OnGameDataReceiving() {
            if (m_OnGameDataReceivingDelegate != null) {
                m_OnGameDataReceivingDelegate();
                return;
            }
        }
        /// <summary>
        /// Same forward-or-ignore rule as the other callbacks.
        /// </summary>
        public void OnDumpCompleted() {
            if (m_OnDumpCompletedDelegate != null) {
                m_OnDumpCompletedDelegate();
                return;
            }
        }
        /// <summary>
        /// Internal, so only code in this assembly can create helpers; a new helper is unadvised,
        /// has cookie zero and holds no handler until the provider fills them in.
        /// </summary>
        internal _IXSplitGameSourceBufferEvents_SinkHelper() {
            m_dwCookie = 0;
            m_OnGameConnectedDelegate = null;
            m_OnGameDisconnectedDelegate = null;
            m_OnGameSubscribedDelegate = null;
            m_OnGameUnsubscribedDelegate = null;
            m_OnGameDataReceivingDelegate = null;
            m_OnDumpCompletedDelegate = null;
        }
    }

    internal sealed partial class _IXSplitGameSourceBufferEvents_EventProvider : _IXSplitGameSourceBufferEvents_Event, System.IDisposable {
        /// <summary>
        /// The COM object passed to the constructor, viewed as a connection point container; Init
        /// asks it for the event interface's connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Advised sink helpers in subscription order. It is null before the first add and again
        /// after the last remove, and the remove_ methods treat null as nothing to remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point for the event interface. Null means it has not been looked up yet or
        /// was released after the last subscription; each add_ calls Init when it sees null.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the connection point and starts an empty helper list; each add_ calls it while
        /// holding the monitor. If FindConnectionPoint throws, m_ConnectionPoint stays null, so a
        /// later add tries again.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
            // Identifier of the outgoing event interface; it must match an interface the COM
            // object exposes through its container, or the lookup fails.
            System.Guid g = new System.Guid(new byte[] {215, 201, 145, 201, 221, 189, 102, 70, 130, 208, 201, 134, 4, 176, 87, 156});
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out tmp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
            // A fresh list replaces the null that a final remove left behind.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Each subscription gets its own helper and its own Advise call, so adding the same
        /// handler twice produces two separate advisories and two list entries.
        /// </summary>
        public void add_OnGameConnected(_IXSplitGameSourceBufferEvents_OnGameConnectedEventHandler handler) {
            // Locks on the provider instance itself; all add_ and remove_ methods take this same
            // lock, so the list, the connection point and the cookies change under a single lock.
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                // Registers the helper with the COM source and receives the cookie for Unadvise.
                // If Advise throws, the helper is neither stored nor given a handler, and the
                // finally block still releases the lock.
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                // The handler is attached after Advise, so a callback that arrives in between
                // finds a null delegate and is ignored.
                helper.m_OnGameConnectedDelegate = handler;
                // Stored so that remove_ can find the helper by handler and unadvise it by cookie.
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes only the first helper whose delegate equals the handler. Delegate equality
        /// compares target and method, so a new delegate instance for the same method on the same
        /// object still matches. A handler that was never added, or any call made before the first
        /// add, changes nothing.
        /// </summary>
        public void remove_OnGameConnected(_IXSplitGameSourceBufferEvents_OnGameConnectedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    // cnt is the count before removal, and it decides whether the match was the
                    // last helper.
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // The null check skips helpers that were created for other events of this
                        // interface.
                        if (((helper.m_OnGameConnectedDelegate != null) 
                                    && helper.m_OnGameConnectedDelegate.Equals((object)handler))) {
                            // RemoveAt shifts later items down, which does not matter because the
                            // loop always breaks after a match.
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // For example, with three helpers listed, cnt is 3 and removal leaves
                            // two, so the connection point stays in use. With one helper, cnt is 1
                            // and the code falls through to release it.
                            if ((cnt > 1)) {
                                break;
                            }
                            // Releases the runtime wrapper of the connection point and clears both
                            // fields, which returns the provider to its initial state; the next
                            // add_ then calls Init again.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same subscription steps as add_OnGameConnected, with the handler stored in the
        /// disconnect slot of a new helper.
        /// </summary>
        public void add_OnGameDisconnected(_IXSplitGameSourceBufferEvents_OnGameDisconnectedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnGameDisconnectedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The count covers helpers for every event of the interface, so removing the last
        /// subscription of any kind, not just the last disconnect handler, releases the connection
        /// point.
        /// </summary>
        public void remove_OnGameDisconnected(_IXSplitGameSourceBufferEvents_OnGameDisconnectedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        // The cast assumes that the list holds only helpers of this type, which
                        // the add_ methods of this provider ensure.
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnGameDisconnectedDelegate != null) 
                                    && helper.m_OnGameDisconnectedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The handler later receives the 64-bit value that the source passes to OnGameSubscribed.
        /// </summary>
        public void add_OnGameSubscribed(_IXSplitGameSourceBufferEvents_OnGameSubscribedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnGameSubscribedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// For example, after adding handlers h1 and h2 for this event, removing h1 finds it at
        /// index 0 with cnt 2 and breaks, leaving h2 advised; removing h2 then sees cnt 1 and
        /// releases the connection point.
        /// </summary>
        public void remove_OnGameSubscribed(_IXSplitGameSourceBufferEvents_OnGameSubscribedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnGameSubscribedDelegate != null) 
                                    && helper.m_OnGameSubscribedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other add_ methods; the stored handler takes no arguments.
        /// </summary>
        public void add_OnGameUnsubscribed(_IXSplitGameSourceBufferEvents_OnGameUnsubscribedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnGameUnsubscribedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removing a handler that is not in the list walks every entry and leaves the list and the
        /// connection point unchanged.
        /// </summary>
        public void remove_OnGameUnsubscribed(_IXSplitGameSourceBufferEvents_OnGameUnsubscribedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnGameUnsubscribedDelegate != null) 
                                    && helper.m_OnGameUnsubscribedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other add_ methods, stored in the data-receiving slot.
        /// </summary>
        public void add_OnGameDataReceiving(_IXSplitGameSourceBufferEvents_OnGameDataReceivingEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnGameDataReceivingDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Only one matching helper is removed per call, so a handler added twice must be removed
        /// twice before it stops being called.
        /// </summary>
        public void remove_OnGameDataReceiving(_IXSplitGameSourceBufferEvents_OnGameDataReceivingEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnGameDataReceivingDelegate != null) 
                                    && helper.m_OnGameDataReceivingDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as the other add_ methods, stored in the dump-completed slot.
        /// </summary>
        public void add_OnDumpCompleted(_IXSplitGameSourceBufferEvents_OnDumpCompletedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                _IXSplitGameSourceBufferEvents_SinkHelper helper = new _IXSplitGameSourceBufferEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnDumpCompletedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Called before any add, or after the final remove, m_aEventSinkHelpers is null and the
        /// method returns without touching COM.
        /// </summary>
        public void remove_OnDumpCompleted(_IXSplitGameSourceBufferEvents_OnDumpCompletedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        _IXSplitGameSourceBufferEvents_SinkHelper helper = (_IXSplitGameSourceBufferEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnDumpCompletedDelegate != null) 
                                    && helper.m_OnDumpCompletedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Stores the container but does no COM lookup; the connection point is found on the first
        /// add. The cast throws InvalidCastException if the object does not implement
        /// IConnectionPointContainer.
        /// </summary>
        public _IXSplitGameSourceBufferEvents_EventProvider(object container) {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container);
        }
        /// <summary>
        /// Calls FinalizeSinks and then suppresses finalization, so this object is not finalized
        /// after an explicit Dispose.
        /// </summary>
        public void Dispose() {
            this.FinalizeSinks();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the mixer state interface, built like the game-buffer sink:
    /// IMixerStateNotify_EventProvider creates one instance per subscription and sets one delegate
    /// field on it.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IMixerStateNotify_SinkHelper : IMixerStateNotify {
        /// <summary>
        /// Handler for OnServiceStarted; while it is null, that callback is ignored.
        /// </summary>
        public IMixerStateNotify_OnServiceStartedEventHandler m_OnServiceStartedDelegate;
        public IMixerStateNotify_OnServiceStoppedEventHandler m_OnServiceStoppedDelegate;
        /// <summary>
        /// Advise cookie, which Unadvise needs when this helper is removed.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Passes the integer argument to the handler unchanged.
        /// </summary>
        public void OnServiceStarted(int a) {
            if (m_OnServiceStartedDelegate != null) {
                m_OnServiceStartedDelegate(a);
                return;
            }
        }
        /// <summary>
        /// Forwards only on helpers created for the stop event.
        /// </summary>
        public void OnServiceStopped() {
            if (m_OnServiceStoppedDelegate != null) {
                m_OnServiceStoppedDelegate();
                return;
            }
        }
        /// <summary>
        /// Starts with cookie zero and no handler until the provider fills them in.
        /// </summary>
        internal IMixerStateNotify_SinkHelper() {
            m_dwCookie = 0;
            m_OnServiceStartedDelegate = null;
            m_OnServiceStoppedDelegate = null;
        }
    }

    internal sealed partial class IMixerStateNotify_EventProvider : IMixerStateNotify_Event, System.IDisposable {
        /// <summary>
        /// Plays the same role as in the game-buffer provider, here for subscriptions to the mixer
        /// state events.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Null before the first add and after the last remove, exactly as in the game-buffer
        /// provider.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Each add_ calls this when m_ConnectionPoint is null; it finds the mixer event connection
        /// point and creates an empty helper list.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
            // Identifier of the mixer state event interface, which must match the one the mixer
            // object exposes.
            System.Guid g = new System.Guid(new byte[] {58, 219, 233, 174, 73, 75, 169, 73, 132, 65, 51, 201, 48, 221, 32, 229});
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out tmp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Creates and advises a new helper holding only this handler, under the provider's lock.
        /// </summary>
        public void add_OnServiceStarted(IMixerStateNotify_OnServiceStartedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IMixerStateNotify_SinkHelper helper = new IMixerStateNotify_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnServiceStartedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Finds the first equal handler, unadvises it by cookie, and releases the connection point
        /// if it was the only helper left.
        /// </summary>
        public void remove_OnServiceStarted(IMixerStateNotify_OnServiceStartedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        IMixerStateNotify_SinkHelper helper = (IMixerStateNotify_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnServiceStartedDelegate != null) 
                                    && helper.m_OnServiceStartedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same steps as add_OnServiceStarted, stored in the stop slot.
        /// </summary>
        public void add_OnServiceStopped(IMixerStateNotify_OnServiceStoppedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint == null) {
                    Init();
                }
                IMixerStateNotify_SinkHelper helper = new IMixerStateNotify_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise((object)helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnServiceStoppedDelegate = handler;
                m_aEventSinkHelpers.Add((object)helper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// A stop handler that is the last subscription overall also releases the connection point,
        /// even if start handlers were removed earlier.
        /// </summary>
        public void remove_OnServiceStopped(IMixerStateNotify_OnServiceStoppedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((m_aEventSinkHelpers != null)) {
                    int cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1)) {
                        IMixerStateNotify_SinkHelper helper = (IMixerStateNotify_SinkHelper)m_aEventSinkHelpers[index];
                        if (((helper.m_OnServiceStoppedDelegate != null) 
                                    && helper.m_OnServiceStoppedDelegate.Equals((object)handler))) {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((cnt > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject((object)m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The cast fails at construction if the object is not a connection point container.
        /// </summary>
        public IMixerStateNotify_EventProvider(object container) {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container);
        }
        /// <summary>
        /// Calls FinalizeSinks, then suppresses finalization of this provider.
        /// </summary>
        public void Dispose() {
            this.FinalizeSinks();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Creatable COM class: new AudioProxyClass() asks COM for the object registered under the
    /// CLSID in the Guid attribute, and the runtime dispatches each extern InternalCall method to
    /// the matching interface method of that object. Members shared by its interfaces are declared
    /// once here.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("F1113CDB-33B9-4192-91B4-9504D19B90DB")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class AudioProxyClass : IWASAPIAudioProxy, AudioProxy, ISharedAudio {
        /// <summary>
        /// The pointer is passed by value, so no format structure is marshaled for this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetFormat([System.Runtime.InteropServices.Out()] System.IntPtr ppwfx);
        /// <summary>
        /// Sends a WAVEFORMATEX by reference for the native object to read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFormat([System.Runtime.InteropServices.In()] ref WAVEFORMATEX pwfx);
        /// <summary>
        /// Returns the device as a plain IUnknown; casting it to a specific interface performs a
        /// QueryInterface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetCaptureDevice([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppDevice);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetRenderDevice([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppDevice);
        /// <summary>
        /// The channel name is passed as a null-terminated UTF-16 string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Open([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string szChannelName);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Close();
        /// <summary>
        /// By-ref BSTR: the current value is sent in, and whatever the native side writes back
        /// replaces it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ChannelName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string Value);
    }

    /// <summary>
    /// Also created by CLSID. ComSourceInterfaces names IMixerStateNotify as its event source, in a
    /// list ended by a double null. Implementing IMixerStateNotify_Event exposes those events to
    /// managed code.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("ZenbeTro.IMixerStateNotify\0\0")]
    [System.Runtime.InteropServices.Guid("84FA38A2-9B2F-4123-8792-B34BDAA4360F")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class AudioProxyMixerClass : IWASAPIAudioProxyMixer, AudioProxyMixer, IMixerStateNotify_Event {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Open([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string szChannelName);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Close();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void ChannelName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] ref string Value);
        /// <summary>
        /// Takes no arguments and returns nothing; a failing HRESULT surfaces as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Start();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        /// <summary>
        /// As in AudioProxyClass, a raw pointer is passed without marshaling a structure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetFormat([System.Runtime.InteropServices.Out()] System.IntPtr ppwfx);
        /// <summary>
        /// Sends the format by reference for the native mixer to read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetFormat([System.Runtime.InteropServices.In()] ref WAVEFORMATEX pwfx);
    }

    /// <summary>
    /// The layout must match the native structure field for field: six 32-bit unsigned values in
    /// sequence, 24 bytes in total, with Pack=4 adding no padding.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct D3D11_BOX {
        /// <summary>
        /// Fields keep their declaration order in memory, so reordering them changes the native
        /// layout.
        /// </summary>
        public System.UInt32 left;
        public System.UInt32 top;
        public System.UInt32 front;
        public System.UInt32 right;
        public System.UInt32 bottom;
        public System.UInt32 back;
    }

    /// <summary>
    /// Creatable COM class for looking up DeckLink devices; calls go to the COM object created from
    /// the CLSID.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("DA5E1647-5D84-43EB-9075-8E52FC2A486C")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class DecklinkInfoClass : IDecklinkInfo, DecklinkInfo {
        /// <summary>
        /// The moniker goes in as UTF-16. The out LPWStr name is copied into a managed string by
        /// the interop marshaler, which frees the native buffer with CoTaskMemFree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetDeckLinkDeviceNameForMoniker([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string szMoniker, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] out string ppDeviceName);
        /// <summary>
        /// The enumerator comes back as IUnknown; the caller casts it to the enumerator interface
        /// it expects.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnumPlayoutDevices([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppEnum);
        /// <summary>
        /// Same IUnknown return as EnumPlayoutDevices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void EnumCaptureDevices([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppEnum);
    }

    /// <summary>
    /// Creatable COM class for configuring a DeckLink sink; calls go to the COM object created from
    /// the CLSID.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("37C474ED-A546-4AC6-B27A-1D980A43D3BD")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class DecklinkSinkFilterClass : IDecklinkSinkConfig, DecklinkSinkFilter {
        /// <summary>
        /// The configuration text is marshaled as a BSTR for the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Reconfigure([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string _configuration);
        /// <summary>
        /// The device is passed as a COM interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SelectDevice([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IDeckLink pDevice);
        /// <summary>
        /// The selected device comes back as a typed interface, so no cast is needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void GetSelectedDevice([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IDeckLink ppDevice);
        /// <summary>
        /// Both values are enums passed by value as their underlying integers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SetInputFormat(_BMDPixelFormat _format, _BMDDisplayMode _mode);
    }
}
