using System.Windows.Forms;

namespace GenericEFTInterface
{
    /// <summary>
    /// Voice referral: the operator phones the number shown and types the auth code given.
    /// Accept, reject and cancel close it with Yes, No and Cancel.
    /// </summary>
    public partial class FormVoice : Form
    {
        public FormVoice()
        {
            InitializeComponent();
        }

        public string AuthCode
        {
            get { return txtAuthCode.Text; }
        }

        public void setTexts(string merchantId, string message, string phoneNumber)
        {
            lblMerchantId.Text = "Merchant ID: " + merchantId;
            lblMessage.Text = message;
            lblPhoneNumber.Text = "Phone: " + phoneNumber;
        }
    }
}
