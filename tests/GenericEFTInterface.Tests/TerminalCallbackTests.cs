/*
 * Every test shares one Form1, started once on its own STA thread, along with its
 * terminalCallback. Each test instance points TILL_OUTPUT at a fresh temp file and deletes that
 * file afterwards. Tests that open dialogs run the blocking callback on a pool thread, while
 * Answer finds the dialog and clicks a button on the dialog's own thread. Result keeps the wait
 * bounded. The environment variable is process-wide, and nTillVersion on the shared form is left
 * at whatever the last test set, so these tests depend on not running at the same time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PS.Terminal.Link.Bridge.Service;
using Xunit;

namespace GenericEFTInterface.Tests
{
    /// <summary>
    /// Drives the program's own Form1 and TerminalCallback as the terminal link does: callbacks
    /// come from another thread, and the till stand-in writes what it receives to TILL_OUTPUT.
    /// </summary>
    public class TerminalCallbackTests : IDisposable
    {
        /// <summary>
        /// This is a static initializer, so the window opens once for the whole class. If the
        /// 30-second wait fails, the assertion throws inside the type initializer, and every test
        /// then fails with a TypeInitializationException.
        /// </summary>
        private static readonly Form1 form = StartForm();
        /// <summary>
        /// GetTempFileName creates an empty file, so a test that sends nothing still finds the file
        /// and reads zero bytes.
        /// </summary>
        private readonly string tillOutput = Path.GetTempFileName();

        public TerminalCallbackTests()
        {
            Environment.SetEnvironmentVariable("TILL_OUTPUT", tillOutput);
        }

        public void Dispose()
        {
            File.Delete(tillOutput);
        }

        private static Form1 StartForm()
        {
            Form1 started = null;
            // The event signals from the UI thread. The wait on it also makes the started
            // reference written there visible to the calling thread.
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                started = new Form1();
                started.Shown += (s, e) => shown.Set();
                Application.Run(started);
            }) { IsBackground = true };
            // Windows Forms windows and modal dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(TimeSpan.FromSeconds(30)), "the main window did not open");
            return started;
        }

        /// <summary>
        /// Waits for the dialog that a callback opens and presses its button as the operator would.
        /// </summary>
        private static void Answer(Func<Form, bool> which, string button, Action<Form> beforeClick = null)
        {
            Form dialog = null;
            // Polls up to 200 times. The sleep sits in the iterator part, so it runs after every
            // attempt, the successful one too, for about 10 seconds at most.
            for (int i = 0; i < 200 && dialog == null; i++, Thread.Sleep(50))
                dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(which);
            Assert.NotNull(dialog);
            beforeClick?.Invoke(dialog);
            // Single throws unless exactly one button carries this text.
            Button b = dialog.Controls.OfType<Button>().Single(c => c.Text == button);
            // The click is queued on the dialog's thread. A button with a DialogResult closes the
            // modal dialog with that result, which lets the blocked callback return.
            dialog.BeginInvoke(new Action(b.PerformClick));
        }

        private static T Result<T>(Task<T> call)
        {
            // If the callback threw, call.Result rethrows it wrapped in an AggregateException.
            Assert.True(call.Wait(TimeSpan.FromSeconds(10)), "the callback did not return");
            return call.Result;
        }

        private static LineItem Text(string text, params TextFormat[] format)
        {
            // With no formats given, Format is an empty list, not null.
            return new LineItem { ContentType = ContentType.Text, Text = text, Format = format.ToList() };
        }

        private static LineItem Graphic(GraphicType graphic)
        {
            return new LineItem { ContentType = ContentType.Graphic, GraphicType = graphic };
        }

        private static byte[] Bytes(params object[] parts)
        {
            // Byte arrays are copied as they are, and strings become UTF-8, so "€5" becomes 4
            // bytes. Any other type throws InvalidCastException.
            return parts.SelectMany(p => p as byte[] ?? Encoding.UTF8.GetBytes((string)p)).ToArray();
        }

        [Fact]
        public void StatusFromTheLinkThreadIsShownInTheWindow()
        {
            // The callback runs on a pool thread, as the link does, and the test waits for it
            // before reading the label.
            Task.Run(() => form.terminalCallback.TerminalStatusReceived(DeviceStatus.Busy)).Wait();

            Assert.Equal(DeviceStatus.Busy, form.terminalCallback.LastStatus);
            Assert.Equal("Busy", form.Controls.OfType<Label>().Single().Text);
        }

        [Fact]
        public void PrintRequestSendsEachReceiptFramedForTheTillVersion()
        {
            var request = new PrintIn { Receipts = {
                new Receipt { Lines = { Text("Total\r\n", TextFormat.DoubleHeight), Text("€5"),
                    Graphic(GraphicType.FullSeparator), Graphic(GraphicType.DeclineBox) } },
                new Receipt { Lines = { Text("Copy", TextFormat.Invert, TextFormat.DoubleHeightAndWidth),
                    Graphic(GraphicType.TicketFeed) } } } };

            form.nTillVersion = 6711;
            form.terminalCallback.ReceivePrintRequest(request);
            form.nTillVersion = 6000;
            form.terminalCallback.ReceivePrintRequest(new PrintIn { Receipts = { new Receipt { Lines = { Text("€5") } } } });

            // The header is 40 characters plus a newline. The third character differs between
            // version 6711 here and version 6000 below.
            string header = "011" + new string('0', 37) + "\n";
            // Each receipt gets its own header and ends in a 0 byte. Format codes open before the
            // text and close after it, the trailing CRLF of "Total\r\n" is not doubled, and
            // graphics become the ReceiptObjects strings. At version 6000, € is expected as the
            // single byte 128 rather than its UTF-8 form.
            Assert.Equal(Bytes(
                header, "HTotalh\r\n€5\r\n", ReceiptObjects.strLineSeperator, ReceiptObjects.strDeclineBox, new byte[] { 0 },
                header, "JBCopyjb\r\n", ReceiptObjects.strTicketFeed, new byte[] { 0 },
                "010" + new string('0', 37) + "\n", new byte[] { 128 }, "5\r\n", new byte[] { 0 }),
                File.ReadAllBytes(tillOutput));
        }

        [Fact]
        public void RawReceiptBytesAreSentUnchangedBehindTheirHeader()
        {
            form.terminalCallback.SendReceiptDataToEvdeVan(new byte[] { 27, 213, 65 }, 2);

            // The header here is "02" plus 38 zeros, again 40 characters. The raw bytes follow
            // unchanged, and then a closing 0 byte.
            Assert.Equal(Bytes("02" + new string('0', 38) + "\n", new byte[] { 27, 213, 65, 0 }), File.ReadAllBytes(tillOutput));
        }

        [Fact]
        public void NothingReachesTheTillForANullRequestOrWithPrintingOff()
        {
            var request = new PrintIn { Receipts = { new Receipt { Lines = { Text("Total") } } } };
            form.terminalCallback.ReceivePrintRequest(null);
            try
            {
                new TerminalCallback(false) { parentForm = form }.ReceivePrintRequest(request);
            }
            finally
            {
                // This sits in finally so the flag is restored even when the call above throws.
                new TerminalCallback(true); // the print flag is shared by every callback: turn it back on
            }

            Assert.Empty(File.ReadAllBytes(tillOutput));
        }

        [Theory]
        [InlineData("Yes", SignatureState.Accept)]
        [InlineData("No", SignatureState.Reject)]
        public void OperatorsSignatureAnswerIsReturnedToTheTerminal(string button, SignatureState expected)
        {
            // VerifySignature blocks until the operator answers, so it runs off the test thread
            // while that thread does the clicking.
            Task<SetSignatureState> call = Task.Run(() => form.terminalCallback.VerifySignature(new SignatureDetails()));
            Answer(f => f != form, button);

            Assert.Equal(expected, Result(call).State);
        }

        [Theory]
        [InlineData("Accept", VoiceState.Accept)]
        [InlineData("Reject", VoiceState.Reject)]
        [InlineData("Cancel", VoiceState.Cancel)]
        public void VoiceReferralShowsTheDetailsAndReturnsTheDecisionAndAuthCode(string button, VoiceState expected)
        {
            var details = new VoiceServiceDetails { MerchantID = "M42", Message = "Call for authorisation", PhoneNumber = "0800 123" };
            Task<SetVoiceState> call = Task.Run(() => form.terminalCallback.VerifyVoiceService(details));
            Answer(f => f is FormVoice, button, dialog =>
            {
                // FormVoice prefixes the merchant ID and the phone number with labels, hence
                // Contains rather than Equal.
                string shown = string.Join("\n", dialog.Controls.OfType<Label>().Select(l => l.Text));
                Assert.Contains("M42", shown);
                Assert.Contains("Call for authorisation", shown);
                Assert.Contains("0800 123", shown);
                // The code is typed on the dialog's thread before the click, and it is expected
                // back with every button, Cancel included.
                dialog.Invoke(new Action(() => dialog.Controls.OfType<TextBox>().Single().Text = "12345"));
            });

            SetVoiceState answer = Result(call);
            Assert.Equal(expected, answer.State);
            Assert.Equal("12345", answer.Code);
        }
    }
}
