// Stand-in for the RCM skinning library (cRCM), which no registry serves: it keeps the settings,
// images and controls that the framework hands it and skins nothing, so forms keep their plain
// WinForms look.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RCM
{
    public class cRCM : IDisposable
    {
        private readonly Dictionary<ControlType, Image> _images = new Dictionary<ControlType, Image>();
        private readonly List<KeyValuePair<string, IntPtr>> _controls = new List<KeyValuePair<string, IntPtr>>();

        public cRCM(IntPtr hWnd)
        {
            Handle = hWnd;
        }

        /// <summary>Window whose title bar and child controls would be skinned.</summary>
        public IntPtr Handle { get; private set; }

        public Font TitleFont { get; set; }

        public bool SkinChildControls { get; set; }

        public bool CenterTitle { get; set; }

        public bool UseCustomTips { get; set; }

        /// <summary>True between Start and Dispose.</summary>
        public bool IsStarted { get; private set; }

        /// <summary>Registers the image for a kind of control; a later call replaces the earlier one.</summary>
        public void Add(ControlType type, Image image)
        {
            _images[type] = image;
        }

        /// <summary>Forgets the image of a kind of control.</summary>
        public void Remove(ControlType type)
        {
            _images.Remove(type);
        }

        /// <summary>Registers one more window to skin as the given kind ("button", "checkbox" …).</summary>
        public void AddControl(string controlType, IntPtr hWnd, Image image)
        {
            _controls.Add(new KeyValuePair<string, IntPtr>(controlType, hWnd));
        }

        public void Start()
        {
            IsStarted = true;
        }

        public void Dispose()
        {
            IsStarted = false;
            _images.Clear();
            _controls.Clear();
        }
    }
}
