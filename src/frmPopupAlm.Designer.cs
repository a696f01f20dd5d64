namespace FlowmeterLogger
{
    partial class frmPopupAlm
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
            this.txtAlarms = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.txtAlarms.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtAlarms.Multiline = true;
            this.txtAlarms.Name = "txtAlarms";
            this.txtAlarms.ReadOnly = true;
            this.txtAlarms.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ClientSize = new System.Drawing.Size(480, 220);
            this.Controls.Add(this.txtAlarms);
            this.Name = "frmPopupAlm";
            this.Text = "Alarms";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPopupAlm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.TextBox txtAlarms;
    }
}
