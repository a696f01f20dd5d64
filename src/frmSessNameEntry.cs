using System.Windows.Forms;

namespace FlowmeterLogger
{
    /// <summary>
    /// Asks for a session name: OK or Cancel close it with that result.
    /// </summary>
    public partial class frmSessNameEntry : Form
    {
        public frmSessNameEntry()
        {
            InitializeComponent();
        }
    }
}
