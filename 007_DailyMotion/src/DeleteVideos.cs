/*
 * Shows the passed list of video entries and deletes the selected ones through the
 * oAuthDailyMotion instance on a thread-pool thread, so the form stays responsive. DeleteSelected
 * reads the selection and swaps the buttons on the UI thread, deletes item by item while posting
 * progress, then rebinds the shrunken list. The Stop button only sets a volatile flag that the
 * worker checks between items.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Threading;
using QuameLix.ControlLibrary.Extensions;

namespace DailyMotion
{
    public partial class DeleteVideos : Form
    {
        /// <summary>
        /// This is the caller's own list object, so removals made here are visible to the caller
        /// and through VideoList.
        /// </summary>
        private List<KeyValuePair<string,string>> videoList;

        private oAuthDailyMotion oauth;

        public DeleteVideos()
        {
            InitializeComponent();
        }

        internal DeleteVideos(List<KeyValuePair<string,string>> videoList, oAuthDailyMotion oauth) : this()
        {
            this.videoList = videoList;
            this.oauth = oauth;
            SetData(videoList);
        }

        private void SetData(List<KeyValuePair<string,string>> videoList)
        {
            // A new BindingSource on each call makes the ListBox show the list's current contents
            // after entries are removed.
            var bind = new BindingSource(){DataSource = videoList};
            videos.BeginUpdate();
            videos.DataSource =  bind;
            videos.EndUpdate();
        }

        private void btnDeleteSelected_Click(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                DeleteSelected();
            });
            
        }

        private volatile bool bStopDeleting = false;
        private int deletedCount;

        internal int DeletedCount
        {
            get { return deletedCount; }
        }

        private void DeleteSelected()
        {
            // SelectedItems is read on the UI thread, and the loop below relies on this list being
            // filled before its count is taken.
            var selected = new List<object>();
            this.InvokeIfRequired(() =>
            {
                foreach (var item in videos.SelectedItems)
                {
                    selected.Add(item);
                }
                btnDeleteSelected.Hide();
                btnStopDeleting.Show();
                videos.Enabled = false;
            });


            bStopDeleting = false;
            var count = selected.Count;
            for (int i = 0; i < count; i++)
            {
                this.InvokeIfRequired(() =>
                                          {
                                              lblProgress.Text = string.Format("{0}/{1}", i+1, count);
                                          });

                // If the cast fails, the default pair keeps a null Value, so the check below skips
                // that item.
                KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>();
                try
                {
                    keyValuePair = (KeyValuePair<string, string>)selected[i];
                }
                catch
                {
                }
                
                
                if(!String.IsNullOrEmpty(keyValuePair.Value))
                {
                    oauth.DeleteVideoByUrl(keyValuePair.Value);
                    // Matching by Key drops every entry with that key.
                    videoList.RemoveAll(rm => rm.Key == keyValuePair.Key);
                    // This is never reset, so DeletedCount totals deletions over every run on this
                    // form.
                    deletedCount++;
                }
                // The flag is checked only after the current item is handled: with 5 selected and
                // Stop pressed during item 2, items 1 and 2 are deleted.
                if (bStopDeleting)
                {
                    break;
                }
            }
            this.InvokeIfRequired(() =>
                                      {
                                          SetData(videoList);
                                          btnDeleteSelected.Show();
                                          btnStopDeleting.Hide();
                                          lblProgress.Text = "";
                                          videos.Enabled = true;
                                      });
        }

        private void btnStopDeleting_Click(object sender, EventArgs e)
        {
            bStopDeleting = true;
        }

        internal List<KeyValuePair<string,string>> VideoList
        {
            get { return videoList; }
        }
    }
}
