/*
 * XML formatting contract. FormatText and FormatElement pass the text or whitespace as string
 * arrays the implementer can rewrite, with Level and Path for context, while ResolveReference only
 * informs.
 */
namespace CadesSigning
{
public interface IXmlFormatEvents
{
    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireResolveReference(int ReferenceIndex, string URI);

    void FireFormatText(string[] Text, int TextType, int Level, string Path);

    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

    void FireNotification(string EventID, string EventParam);
}
}
