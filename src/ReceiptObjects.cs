/*
 * Fixed text blocks that TerminalCallback appends to printed receipts, each ending in CRLF, plus a
 * shared control-code prefix for print formatting.
 */
namespace GenericEFTInterface
{
    class ReceiptObjects
    {
        /// <summary>
        /// Placed before each single-letter format code (H, D, J, B and their lowercase closers)
        /// when TerminalCallback builds formatted text lines.
        /// </summary>
        public static string ControlCharString;

        public static string strLineSeperator =       "    ----------------    \r\n";
        public static string strDoubleLineSeperator = "    ================    \r\n";
        public static string strTicketFeed =          "\r\n\r\n\r\n\r\n\r\n";
        public static string strVoidBox =             " * * * * * * * * * * * \r\n" +
                                                      " *        V O I D    *\r\n"+
                                                      " * * * * * * * * * * * \r\n";
        public static string strDeclineBox =          " * * * * * * * * * * * \r\n" +
                                                      " *   D E C L I N E D  *\r\n" +
                                                      " * * * * * * * * * * * \r\n";
    }
}
