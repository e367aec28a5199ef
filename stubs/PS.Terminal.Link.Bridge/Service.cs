// Stand-in for the card terminal link's data types: only the members that GenericEFTInterface uses.
using System.Collections.Generic;

namespace PS.Terminal.Link.Bridge.Service
{
    public enum DeviceStatus { Idle, Ready, Busy, Offline }
    public enum SignatureState { Accept, Reject }
    public enum VoiceState { Accept, Reject, Cancel }
    public enum ContentType { Text, Graphic }
    public enum TextFormat { DoubleHeight, DoubleWidth, DoubleHeightAndWidth, Invert }
    public enum GraphicType { FullSeparator, LargeBreak, DeclineBox, VoidBox, TicketFeed }

    public class SignatureDetails { }

    public class SetSignatureState
    {
        public SignatureState State { get; set; }
    }

    public class SetVoiceState
    {
        public VoiceState State { get; set; }
        public string Code { get; set; }
    }

    public class VoiceServiceDetails
    {
        public string MerchantID { get; set; }
        public string Message { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class PrintIn
    {
        public List<Receipt> Receipts { get; } = new List<Receipt>();
    }

    public class Receipt
    {
        public List<LineItem> Lines { get; } = new List<LineItem>();
    }

    public class LineItem
    {
        public ContentType ContentType { get; set; }
        public List<TextFormat> Format { get; set; }
        public string Text { get; set; }
        public GraphicType GraphicType { get; set; }
    }
}
