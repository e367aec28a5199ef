namespace GenericEFTInterface
{
    partial class FormVoice
    {
        private System.Windows.Forms.Label lblMerchantId;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblPhoneNumber;
        private System.Windows.Forms.Label lblAuthCode;
        private System.Windows.Forms.TextBox txtAuthCode;
        private System.Windows.Forms.Button btnAccept;
        private System.Windows.Forms.Button btnReject;
        private System.Windows.Forms.Button btnCancel;

        private void InitializeComponent()
        {
            this.lblMerchantId = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblPhoneNumber = new System.Windows.Forms.Label();
            this.lblAuthCode = new System.Windows.Forms.Label();
            this.txtAuthCode = new System.Windows.Forms.TextBox();
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnReject = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblMerchantId.Location = new System.Drawing.Point(12, 12);
            this.lblMerchantId.Size = new System.Drawing.Size(360, 20);
            this.lblMessage.Location = new System.Drawing.Point(12, 36);
            this.lblMessage.Size = new System.Drawing.Size(360, 40);
            this.lblPhoneNumber.Location = new System.Drawing.Point(12, 80);
            this.lblPhoneNumber.Size = new System.Drawing.Size(360, 20);
            this.lblAuthCode.Location = new System.Drawing.Point(12, 111);
            this.lblAuthCode.Size = new System.Drawing.Size(80, 20);
            this.lblAuthCode.Text = "Auth code:";
            this.txtAuthCode.Location = new System.Drawing.Point(96, 108);
            this.txtAuthCode.Size = new System.Drawing.Size(276, 20);
            this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnAccept.Location = new System.Drawing.Point(136, 140);
            this.btnAccept.Text = "Accept";
            this.btnReject.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnReject.Location = new System.Drawing.Point(216, 140);
            this.btnReject.Text = "Reject";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(296, 140);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnAccept;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 176);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.lblMerchantId, this.lblMessage, this.lblPhoneNumber, this.lblAuthCode,
                this.txtAuthCode, this.btnAccept, this.btnReject, this.btnCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormVoice";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Voice referral";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
