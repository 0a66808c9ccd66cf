using System;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// The size, in page pixels, that a page hosted in a CefControl asked its dialog to take.
    /// </summary>
    public class DialogResizeEventArgs : EventArgs
    {
        public DialogResizeEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
