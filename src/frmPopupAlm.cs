using System;
using System.Windows.Forms;

namespace FlowmeterLogger
{
    public partial class frmPopupAlm : Form
    {
        public frmPopupAlm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds a notice to the list and shows the window.
        /// </summary>
        public void addAlarm(string notice)
        {
            txtAlarms.AppendText(DateTime.Now.ToString("HH:mm:ss") + "  " + notice + Environment.NewLine);
            Show();
        }

        // Closing by the user only hides the window, so the notices stay for the next alarm.
        private void frmPopupAlm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
