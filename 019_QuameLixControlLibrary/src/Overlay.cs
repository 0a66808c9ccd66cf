// Stand-in for the embedded browser's view (the renderer is a host program that isn't here):
// it keeps the address that was loaded and renders nothing.
namespace QuameLix.ControlLibrary
{
    public class Overlay
    {
        public Overlay(string url)
        {
            Url = url;
        }

        /// <summary>
        /// The address (or page content) that this view loaded.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The factors between the page's pixels and the window's; the stand-in renders at 1:1.
        /// </summary>
        public static double ScaleX { get; set; } = 1.0;

        public static double ScaleY { get; set; } = 1.0;

        private static System.Threading.SynchronizationContext context;

        /// <summary>
        /// The UI thread's context, to post work to it from elsewhere: the context of the thread
        /// that first asks (a window's thread), unless one was set.
        /// </summary>
        public static System.Threading.SynchronizationContext Context
        {
            get
            {
                return context ?? (context = System.Threading.SynchronizationContext.Current ?? new System.Windows.Forms.WindowsFormsSynchronizationContext());
            }
            set { context = value; }
        }

        /// <summary>
        /// Makes the browser view fill its host control after its first load; the stand-in has no
        /// view to fix.
        /// </summary>
        public static void FixWebViewHost(System.Windows.Forms.Control host)
        {
        }
    }
}
