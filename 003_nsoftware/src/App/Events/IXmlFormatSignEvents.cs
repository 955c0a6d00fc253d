/*
 * Extends IXmlFormatEventsBase with external signing, timestamp requests and the same text and
 * element formatting hooks as IXmlFormatEvents, whose array parameters return rewritten values.
 */
namespace App.Events
{
    public interface IXmlFormatSignEvents : IXmlFormatEventsBase
    {
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
}
