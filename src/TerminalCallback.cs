/*
 * Receives callbacks from the PS Terminal Link bridge and routes them to the Windows Forms UI and
 * to a separate receiving window. Signature checks are handed to the parent form, and the callback
 * thread polls until the form supplies a result; voice referrals use a modal dialog. Print
 * requests are turned, one receipt at a time, into text with control-code prefixes and fixed
 * graphic blocks. Each receipt is then framed with a numeric header, null-terminated and sent via
 * WM_COPYDATA to the window handle held by Form1. Status callbacks are cached in LastStatus and
 * echoed to the form. parentForm must be set before any callback that uses it arrives.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

using PS.Terminal.Link.Bridge;
using PS.Terminal.Link.Bridge.Service; // just for types

namespace GenericEFTInterface
{
    public class TerminalCallback : PS_Terminal_Link_Callback
    {
        #region Fields
        /// <summary>
        /// Written from outside this class to release the wait in VerifySignature; any non-null
        /// value ends the polling loop.
        /// </summary>
        public SetSignatureState _SigState;
        /// <summary>
        /// Set to true after every receipt send and never reset within this class.
        /// </summary>
        public bool _bReceiptPrinted;
        public Form1 parentForm;
        private static string _terminalId;
        /// <summary>
        /// Code page 858, used for receipt text when the till version is below 6711.
        /// </summary>
        private Encoding oldEncoding = Encoding.GetEncoding(858);
        private Encoding newEncoding = Encoding.UTF8;
        /// <summary>
        /// Static, so the value passed to the most recently constructed instance applies to all
        /// instances.
        /// </summary>
        private static bool bPrintReceipts;
        #endregion

        #region Constructors etc
        //Utilise the PS_Terminal_Link class to publicise some useful information

        public DateTime timeOfLastPing;

        public DeviceStatus LastStatus { get; set; }

        //Utilise the PS_Terminal_Link class to provide callback methods for the terminal to initialise
        public TerminalCallback(bool bPrint)
        {
            //Retrieve the Terminal Identifier from App.config / Web.config
            _terminalId = ConfigurationManager.AppSettings["TerminalId"];
            bPrintReceipts = bPrint;
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Clears any earlier result before asking the form, so a stale state cannot end the wait
        /// at once. The calling thread then sleeps in 50 ms steps until _SigState is assigned, with
        /// no timeout.
        /// </summary>
        public override SetSignatureState VerifySignature(SignatureDetails signatureDetails)
        {
            _SigState = null;
            parentForm.VerifySig();
            while (_SigState == null)
            {
                Thread.Sleep(50);
            }
            return _SigState;
        }
        public override SetVoiceState VerifyVoiceService(VoiceServiceDetails voiceDetails)
        {
	        VoiceState ret = VoiceState.Reject;
	        Trace.WriteLine(DateTime.Now + " prompting for voice verification");
	        string authCode = "";

	        FormVoice frmVoice = new FormVoice();

	        frmVoice.setTexts(voiceDetails.MerchantID, voiceDetails.Message, voiceDetails.PhoneNumber);
	        // Blocks until the user closes the dialog; any result other than Yes, No or Cancel
	        // leaves the default Reject.
	        DialogResult dr = frmVoice.ShowDialog();
	        if (dr == DialogResult.Yes)
	        {
		        ret = VoiceState.Accept;
	        }
	        if (dr == DialogResult.No)
	        {
		        ret = VoiceState.Reject;
	        }
	        if (dr == DialogResult.Cancel)
	        {
		        ret = VoiceState.Cancel;
	        }

	        // The auth code is read before Dispose, because the form is not used after it is
	        // disposed.
	        authCode = frmVoice.AuthCode;
	        frmVoice.Dispose();

            SetVoiceState data = new SetVoiceState();
            data.State = ret;
            data.Code = authCode;

	         return data;
        }

        public override void ReceivePrintRequest(PrintIn request)
        {
            if (!bPrintReceipts)
                return;

            Trace.WriteLine(DateTime.Now + " print request");
            string curLine = "";
            // loop thru all the pages
            if (request == null)
            {
                Trace.WriteLine(DateTime.Now + " print request was null");
                return;
            }
            // Each receipt is collected into one string and sent as one message to printer number
            // 1.
            foreach (Receipt pr in request.Receipts)
            {
                // Text for each page
                curLine = "";
                // loop thru all the lines on the page
                foreach (LineItem fr in pr.Lines)
                {
                    // The continue statements in this switch move on to the next line item of the
                    // foreach; the default case adds nothing for unsupported content types.
                    switch (fr.ContentType)
                    {
                        case ContentType.Text:
                            bool bDH = false, bDW = false, bInvert = false;
                            string strPrefix = "", strPostfix = "";

                            if (fr.Format != null)
                            {
                                foreach (TextFormat tf in fr.Format)
                                {
                                    switch (tf)
                                    {
                                        case TextFormat.DoubleHeight:
                                            bDH = true;
                                            break;
                                        case TextFormat.DoubleWidth:
                                            bDW = true;
                                            break;
                                        case TextFormat.DoubleHeightAndWidth:
                                            bDW = true;
                                            bDH = true;
                                            break;
                                        case TextFormat.Invert:
                                            bInvert = true;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }

                            // Double height and double width together use J/j rather than stacking
                            // H and D. Invert is added after the size code. For example,
                            // DoubleHeight with Invert gives CC H CC B text CC h CC b, where CC is
                            // ControlCharString. The closing codes follow the same order as the
                            // opening ones, not the reverse.
                            if ((bDH == true) && (bDW == false))
                            {
                                strPrefix = strPrefix + ReceiptObjects.ControlCharString + "H";
                                strPostfix = strPostfix + ReceiptObjects.ControlCharString + "h";
                            }
                            if ((bDH == false) && (bDW == true))
                            {
                                strPrefix = strPrefix + ReceiptObjects.ControlCharString + "D";
                                  strPostfix = strPostfix + ReceiptObjects.ControlCharString + "d";
                            }
                              if ((bDH == true) && (bDW == true))
                              {
                                  strPrefix = strPrefix + ReceiptObjects.ControlCharString + "J";
                                  strPostfix = strPostfix + ReceiptObjects.ControlCharString + "j";
                              }
                              if (bInvert == true)
                              {
                                  strPrefix = strPrefix + ReceiptObjects.ControlCharString + "B";
                                  strPostfix = strPostfix + ReceiptObjects.ControlCharString + "b";
                              }

                              // CR and LF are trimmed only from the ends of the text, so each item
                              // ends with exactly one CRLF added below.
                              strPrefix = strPrefix + fr.Text.Trim('\n', '\r');
                              strPrefix = strPrefix + strPostfix;

                              curLine += strPrefix + "\r\n";
                              continue;

                        case ContentType.Graphic:
                            // Graphic types not listed here add nothing to the receipt.
                            switch (fr.GraphicType)
                            {
                                case GraphicType.FullSeparator:
                                    curLine = curLine + ReceiptObjects.strLineSeperator;
                                    break;
                                case GraphicType.LargeBreak:
                                    curLine = curLine + ReceiptObjects.strDoubleLineSeperator;
                                    break;
                                case GraphicType.DeclineBox:
                                    curLine = curLine + ReceiptObjects.strDeclineBox;
                                    break;
                                case GraphicType.VoidBox:
                                    curLine = curLine + ReceiptObjects.strVoidBox;
                                    break;
                                case GraphicType.TicketFeed:
                                    curLine = curLine + ReceiptObjects.strTicketFeed;
                                    break;

                            }
                            continue;

                        default:
                            break;
                    }
                }
                SendReceiptDataToEvdeVan(curLine, 1);
            }
        }

        /// <summary>
        /// Header layout is two-digit printer number, one overtype digit, 37 zeros, then a newline.
        /// For printer 1 on till version 6800 this gives "01", "1", 37 zeros and "\n", 41
        /// characters in total.
        /// </summary>
        public void SendReceiptDataToEvdeVan(string szReceiptData, int nPrinterNumber)
        {
            Trace.WriteLine(DateTime.Now + " sending receipt to TouchPoint");

            Encoding TouchEncoding = oldEncoding;

            int overtype;
            // Versions below 6711 receive overtype 0 with code page 858; later versions receive
            // overtype 1 with UTF-8.
            if (parentForm.nTillVersion < 6711)  // EvdeVan is being a bit stupid
                overtype = 0;
            else
                overtype = 1;

            if (overtype == 1)
                TouchEncoding = newEncoding;

            string szTransferString = string.Format("{0:D2}{1:D1}{2:D37}\n{3}", nPrinterNumber, overtype, 0, szReceiptData);
            byte[] szAsciiTransferString = TouchEncoding.GetBytes(szTransferString);
            // Each byte equal to 213 is rewritten to 128 after encoding, whichever of the two
            // encodings was chosen.
            for (int i = 0; i < szAsciiTransferString.Length; i++)
            {
                if (szAsciiTransferString[i] == 213)
                    szAsciiTransferString[i] = 128;
            }
            // One extra byte holds a zero terminator, and cbData below counts it.
            byte[] szAsciiTransferStringWithNull = new byte[szAsciiTransferString.Length + 1];
            szAsciiTransferString.CopyTo(szAsciiTransferStringWithNull, 0);
            szAsciiTransferStringWithNull[szAsciiTransferStringWithNull.Length - 1] = 0;

            IntPtr TransferBufferPointer = Marshal.AllocHGlobal(szAsciiTransferStringWithNull.Length);
            Marshal.Copy(szAsciiTransferStringWithNull, 0, TransferBufferPointer, szAsciiTransferStringWithNull.Length);

            Form1.COPYDATASTRUCT MessageInformation = new Form1.COPYDATASTRUCT();
            // dwData is fixed at 1 for receipt data in both overloads.
            MessageInformation.dwData = (IntPtr)1;
            MessageInformation.lpData = TransferBufferPointer;
            MessageInformation.cbData = szAsciiTransferStringWithNull.Length;

            IntPtr MessageInfoBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(MessageInformation));
            System.Runtime.InteropServices.Marshal.StructureToPtr(MessageInformation, MessageInfoBuffer, true);

            // SendMessage returns only after the receiving window has handled the message, so both
            // unmanaged buffers are freed after the call returns.
            Form1.SendMessage(Form1.nFromHWnd, Form1.WM_COPYDATA, IntPtr.Zero, MessageInfoBuffer);

            _bReceiptPrinted = true;
            Trace.WriteLine(DateTime.Now + " receipt sent");
            System.Runtime.InteropServices.Marshal.FreeHGlobal(MessageInfoBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(TransferBufferPointer);

        }

        /// <summary>
        /// Raw-bytes variant. The header has a two-digit printer number followed by 38 zeros and no
        /// overtype digit. For printer 1 that is "01", 38 zeros and "\n", 41 ASCII bytes. The data
        /// is copied unchanged, with no re-encoding and no byte substitution.
        /// </summary>
        public void SendReceiptDataToEvdeVan(byte[] szReceiptData, int nPrinterNumber)
        {
            Trace.WriteLine(DateTime.Now + " sending receipt to TouchPoint");
            string szHeader = string.Format("{0:D2}{1:D38}\n", nPrinterNumber, 0);
            byte[] szHeaderBytes = Encoding.ASCII.GetBytes(szHeader);

            // The buffer is sized as header plus data plus one, so the last byte stays as the zero
            // terminator.
            byte[] szTransferBytes = new byte[szHeaderBytes.Length + szReceiptData.Length + 1];

            for (int i = 0; i < szHeaderBytes.Length; i++)
            {
                szTransferBytes[i] = szHeaderBytes[i];
            }
            for (int i = 0; i < szReceiptData.Length; i++)
            {
                szTransferBytes[szHeaderBytes.Length + i] = szReceiptData[i];
            }

            szTransferBytes[szTransferBytes.Length - 1] = 0;

            IntPtr TransferBufferPointer = Marshal.AllocHGlobal(szTransferBytes.Length);
            Marshal.Copy(szTransferBytes, 0, TransferBufferPointer, szTransferBytes.Length);

            Form1.COPYDATASTRUCT ReceiptInformation;
            ReceiptInformation.dwData = (IntPtr)1;
            ReceiptInformation.lpData = TransferBufferPointer;
            ReceiptInformation.cbData = szTransferBytes.Length;

            IntPtr ReceiptInfoBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(ReceiptInformation));
            System.Runtime.InteropServices.Marshal.StructureToPtr(ReceiptInformation, ReceiptInfoBuffer, true);

            Form1.SendMessage(Form1.nFromHWnd, Form1.WM_COPYDATA, IntPtr.Zero, ReceiptInfoBuffer);
            _bReceiptPrinted = true;
            Trace.WriteLine(DateTime.Now + " receipt sent");
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ReceiptInfoBuffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(TransferBufferPointer);
        }
        public override void TerminalStatusReceived(DeviceStatus status)
        {
            // Cached before the UI update, so LastStatus holds the latest status even if SetText
            // fails.
            LastStatus = status;
            this.parentForm.SetText(status.ToString());
            Trace.WriteLine(DateTime.Now + string.Format(" Terminal Status callback - {0}", status.ToString()));
        }
        public override void SubscribeStatus(string comPort)
        {
        }
        #endregion
    }
}
