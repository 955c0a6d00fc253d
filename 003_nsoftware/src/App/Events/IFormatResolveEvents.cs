/*
 * Error, notification, external signing, reference resolution by index and URI, and formatting
 * hooks whose Text and whitespace arrays let the implementer rewrite the output.
 */
namespace App.Events
{
    public interface IFormatResolveEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }
}
