using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
namespace QuameLix.Tests
{
    public class FbTmpTests
    {
        [Fact]
        public void Tmp()
        {
            using (var t = new FacebookLiveTests())
            {
                t.TmpRun(form =>
                {
                    var lbl = form.Controls.Find("lblTestBW", true).First();
                    Console.WriteLine("lbl visible=" + lbl.Visible + " enabled=" + lbl.Enabled + " type=" + lbl.GetType());
                    var r = ((BriviRa.Quamelix.AddinFramework.ChannelPropsForm1)(object)form).ValidateAndSave(true);
                    Console.WriteLine("validate=" + r);
                    var mi = form.GetType().GetMethod("OnBeforeValidate", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null);
                    Console.WriteLine("before=" + mi.Invoke(form, new object[] { true }));
                });
            }
        }
    }
}
