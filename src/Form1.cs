using System;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using PS.Terminal.Link.Bridge;
using PS.Terminal.Link.Bridge.Service;

namespace GenericEFTInterface
{
    /// <summary>
    /// Main window: shows the terminal status and asks the operator to verify signatures.
    /// </summary>
    public partial class Form1 : Form
    {
        public const int WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The till's window, where receipts are sent.
        /// </summary>
        public static IntPtr nFromHWnd;
        public int nTillVersion;
        public TerminalCallback terminalCallback;

        public Form1()
        {
            InitializeComponent();
            terminalCallback = new TerminalCallback(bool.Parse(ConfigurationManager.AppSettings["PrintReceipts"]));
            terminalCallback.parentForm = this;
        }

        // The link starts calling back once the window is up, so the callbacks find a handle.
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            new PS_Terminal_Link(terminalCallback);
        }

        public void SetText(string text)
        {
            if (InvokeRequired)
                Invoke(new Action<string>(SetText), text);
            else
                lblStatus.Text = text;
        }

        /// <summary>
        /// Called from the link's thread; the operator's answer is handed to the waiting callback.
        /// </summary>
        public void VerifySig()
        {
            BeginInvoke(new Action(() =>
            {
                DialogResult dr = MessageBox.Show(this, "Does the signature on the receipt match the card?",
                    "Verify signature", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                terminalCallback._SigState = new SetSignatureState
                {
                    State = dr == DialogResult.Yes ? SignatureState.Accept : SignatureState.Reject
                };
            }));
        }
    }
}
