using System;
using System.Windows.Forms;


namespace FlowmeterLogger
{
    public partial class About : Form
    {

        private string Display_AppVer = null;
        private string CopyRight = "Copyright 2016 - Example Industries, Inc. - All Rights Reserved";
        
        
        public About(String ver)
        {
            InitializeComponent();
            // Kept until the Load event, when the dialog text is built from it.
            Display_AppVer = ver;
        }

        private void About_Load(object sender, EventArgs e)
        {

            textBox1.Text = Display_AppVer + Environment.NewLine + Environment.NewLine + CopyRight;
            textBox1.Enabled = false;

        }
    }
}
