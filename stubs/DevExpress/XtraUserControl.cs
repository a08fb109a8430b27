// Stand-in for DevExpress's XtraUserControl and its look-and-feel settings (DevExpress is not served here):
// a Windows Forms UserControl that keeps the skin settings the designer gives it.
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
    }
}

namespace DevExpress.Utils.Menu
{
    public interface IDXMenuManager { }
}

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl
    {
        /// <summary>
        /// Stored only; DevExpress applies the skin.
        /// </summary>
        public LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new LookAndFeel.UserLookAndFeel();
    }
}
