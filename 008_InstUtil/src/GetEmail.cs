/*
 * Shows a modal dialog that lists the subfolders of a given folder whose names contain '@' and
 * returns the one picked. Get builds the form through the private constructor, which fills the
 * list before ShowDialog. The OK button copies the combo box text into Email and closes the form,
 * and Get then strips leading separators. The public constructor only builds the controls and
 * leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace InstUtil
{
    public partial class GetEmail : Form
    {
        protected string Email { get; private set; }
        private string _appDataFolder;

        public GetEmail()
        {
            InitializeComponent();
        }

        private GetEmail(string appDataFolder)
            : this()
        {
            this._appDataFolder = appDataFolder;
            FillEmailList();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.DesignMode)
                return;
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }       

        private void FillEmailList()
        {
            try
            {
                string[] _appdataFolders = System.IO.Directory.GetDirectories(_appDataFolder, "*@*", System.IO.SearchOption.TopDirectoryOnly);
                for (int i = 0; i < _appdataFolders.Length; i++)
                {
                    _appdataFolders[i] = Regex.Replace(_appdataFolders[i], Regex.Escape(_appDataFolder), "");
                }

                emails.Items.Clear();
                emails.Items.AddRange(_appdataFolders);
            }
            catch (Exception ex)
            {
                Utils.WriteToDebugView(ex.ToString());
                throw;
            }
        }
                
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Email = emails.Text; 
            this.Close();
        }

        public static string Get(string appDataFolder)
        {
            using (GetEmail g = new GetEmail(appDataFolder))
            {
                g.ShowDialog();
                return g.Email.TrimStart(new char[] { '\\', Path.DirectorySeparatorChar });
            }
        }
    }
}
