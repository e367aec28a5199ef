namespace GenericEFTInterface
{
    partial class Form1
    {
        private System.Windows.Forms.Label lblStatus;

        private void InitializeComponent()
        {
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // lblStatus
            //
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "Waiting for the terminal";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(400, 120);
            this.Controls.Add(this.lblStatus);
            this.Name = "Form1";
            this.Text = "Card terminal";
            this.ResumeLayout(false);
        }
    }
}
