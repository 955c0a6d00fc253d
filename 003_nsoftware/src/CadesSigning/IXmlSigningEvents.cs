/*
 * Extends IMessageEvents with external signing, the FormatText and FormatElement members of
 * IXmlFormatEvents, and a TimestampRequest shaped like ITimestampEvents2's.
 */
namespace CadesSigning
{
public interface IXmlSigningEvents : IMessageEvents
{
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireFormatText(string[] Text, int TextType, int Level, string Path);

    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
}
}
