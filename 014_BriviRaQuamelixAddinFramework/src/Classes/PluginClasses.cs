using System.Web;
using System.Windows.Forms;


namespace BriviRa.Quamelix.AddinFramework.Classes
{
}
