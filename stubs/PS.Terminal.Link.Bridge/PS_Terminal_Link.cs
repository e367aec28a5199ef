// Stand-in for the card terminal and its link library: events are read from standard input, one
// line each, and handed to the callback; the answers to signature and voice prompts are written
// to standard output.
using System;
using System.Linq;
using System.Threading;
using PS.Terminal.Link.Bridge.Service;

namespace PS.Terminal.Link.Bridge
{
    public abstract class PS_Terminal_Link_Callback
    {
        public abstract SetSignatureState VerifySignature(SignatureDetails signatureDetails);
        public abstract SetVoiceState VerifyVoiceService(VoiceServiceDetails voiceDetails);
        public abstract void ReceivePrintRequest(PrintIn request);
        public abstract void TerminalStatusReceived(DeviceStatus status);
        public abstract void SubscribeStatus(string comPort);
    }

    public class PS_Terminal_Link
    {
        private readonly PS_Terminal_Link_Callback callback;
        private PrintIn request = new PrintIn();

        public PS_Terminal_Link(PS_Terminal_Link_Callback callback)
        {
            this.callback = callback;
            new Thread(ReadEvents) { IsBackground = true }.Start();
        }

        private void ReadEvents()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                try
                {
                    HandleEvent(line.Trim());
                }
                catch (FormatException e)
                {
                    Console.Error.WriteLine("terminal: skipped \"{0}\": {1}", line, e.Message);
                }
            }
        }

        private void HandleEvent(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "status":
                    callback.TerminalStatusReceived(Parse<DeviceStatus>(arg));
                    break;
                case "text":
                    string[] text = arg.Split(new[] { ' ' }, 2);
                    CurrentReceipt().Lines.Add(new LineItem
                    {
                        ContentType = ContentType.Text,
                        Format = text[0] == "-" ? null : text[0].Split(',').Select(Parse<TextFormat>).ToList(),
                        Text = text.Length > 1 ? text[1] : ""
                    });
                    break;
                case "graphic":
                    CurrentReceipt().Lines.Add(new LineItem { ContentType = ContentType.Graphic, GraphicType = Parse<GraphicType>(arg) });
                    break;
                case "receipt":
                    request.Receipts.Add(new Receipt());
                    break;
                case "print":
                    callback.ReceivePrintRequest(request);
                    request = new PrintIn();
                    break;
                case "signature":
                    Console.WriteLine("signature " + callback.VerifySignature(new SignatureDetails()).State);
                    break;
                case "voice":
                    string[] voice = arg.Split('|');
                    if (voice.Length != 3)
                        throw new FormatException("expected voice MERCHANTID|MESSAGE|PHONE");
                    SetVoiceState answer = callback.VerifyVoiceService(new VoiceServiceDetails { MerchantID = voice[0], Message = voice[1], PhoneNumber = voice[2] });
                    Console.WriteLine("voice " + answer.State + " " + answer.Code);
                    break;
                case "":
                    break;
                default:
                    throw new FormatException("unknown event");
            }
        }

        private Receipt CurrentReceipt()
        {
            if (request.Receipts.Count == 0)
                request.Receipts.Add(new Receipt());
            return request.Receipts.Last();
        }

        private static T Parse<T>(string name) where T : struct
        {
            T value;
            if (!Enum.TryParse(name, out value) || !Enum.IsDefined(typeof(T), value))
                throw new FormatException("unknown " + typeof(T).Name + " \"" + name + "\"");
            return value;
        }
    }
}
