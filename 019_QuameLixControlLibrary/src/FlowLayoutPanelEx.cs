using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A double-buffered FlowLayoutPanel, so rows of controls that are shown and hidden together
    /// redraw without flicker.
    /// </summary>
    public class FlowLayoutPanelEx : FlowLayoutPanel
    {
        public FlowLayoutPanelEx()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
