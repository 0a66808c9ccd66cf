using System.ComponentModel;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    /// <summary>
    /// A ListView whose column widths can be locked (LockHeader), for owner-drawn tables whose
    /// columns are sized by code.
    /// </summary>
    public class ListViewEx : ListView
    {
        /// <summary>
        /// When true, the user cannot resize the columns.
        /// </summary>
        [DefaultValue(false)]
        public bool LockHeader { get; set; }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            if (LockHeader)
            {
                e.Cancel = true;
                e.NewWidth = Columns[e.ColumnIndex].Width;
            }
            base.OnColumnWidthChanging(e);
        }
    }
}
