namespace FlowmeterLogger
{
    partial class LayoutFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lvDevices = new System.Windows.Forms.ListView();
            this.colDevice = new System.Windows.Forms.ColumnHeader();
            this.colIpAddress = new System.Windows.Forms.ColumnHeader();
            this.colMacAddress = new System.Windows.Forms.ColumnHeader();
            this.btnOpenSession = new System.Windows.Forms.Button();
            this.btnCloseSession = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            this.tabSessions = new System.Windows.Forms.TabControl();
            this.tmrMain = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colDevice, this.colIpAddress, this.colMacAddress });
            this.lvDevices.FullRowSelect = true;
            this.lvDevices.HideSelection = false;
            this.lvDevices.Location = new System.Drawing.Point(12, 12);
            this.lvDevices.MultiSelect = false;
            this.lvDevices.Name = "lvDevices";
            this.lvDevices.Size = new System.Drawing.Size(440, 100);
            this.lvDevices.View = System.Windows.Forms.View.Details;
            this.colDevice.Text = "Device";
            this.colDevice.Width = 140;
            this.colIpAddress.Text = "IP Address";
            this.colIpAddress.Width = 130;
            this.colMacAddress.Text = "MAC Address";
            this.colMacAddress.Width = 150;
            this.btnOpenSession.Location = new System.Drawing.Point(466, 12);
            this.btnOpenSession.Name = "btnOpenSession";
            this.btnOpenSession.Size = new System.Drawing.Size(120, 28);
            this.btnOpenSession.Text = "Open Session";
            this.btnOpenSession.Click += new System.EventHandler(this.btnOpenSession_Click);
            this.btnCloseSession.Location = new System.Drawing.Point(466, 46);
            this.btnCloseSession.Name = "btnCloseSession";
            this.btnCloseSession.Size = new System.Drawing.Size(120, 28);
            this.btnCloseSession.Text = "Close Session";
            this.btnCloseSession.Click += new System.EventHandler(this.btnCloseSession_Click);
            this.btnAbout.Location = new System.Drawing.Point(466, 80);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(120, 28);
            this.btnAbout.Text = "About";
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            this.tabSessions.Location = new System.Drawing.Point(12, 118);
            this.tabSessions.Name = "tabSessions";
            this.tabSessions.Size = new System.Drawing.Size(1184, 722);
            this.tmrMain.Interval = 500;
            this.tmrMain.Tick += new System.EventHandler(this.tmrMain_Tick);
            this.ClientSize = new System.Drawing.Size(1208, 852);
            this.Controls.Add(this.lvDevices);
            this.Controls.Add(this.btnOpenSession);
            this.Controls.Add(this.btnCloseSession);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.tabSessions);
            this.Name = "LayoutFrm";
            this.Text = "Flowmeter Logger";
            this.Load += new System.EventHandler(this.LayoutFrm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.ListView lvDevices;
        private System.Windows.Forms.ColumnHeader colDevice;
        private System.Windows.Forms.ColumnHeader colIpAddress;
        private System.Windows.Forms.ColumnHeader colMacAddress;
        private System.Windows.Forms.Button btnOpenSession;
        private System.Windows.Forms.Button btnCloseSession;
        private System.Windows.Forms.Button btnAbout;
        private System.Windows.Forms.TabControl tabSessions;
        private System.Windows.Forms.Timer tmrMain;
    }
}
