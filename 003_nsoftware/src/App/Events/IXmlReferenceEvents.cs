/*
 * Same six members as IFormatResolveEvents: external signing, reference resolution, formatting
 * hooks, error and notification. The Text and whitespace arrays carry rewritten output back to the
 * raiser.
 */
namespace App.Events
{
    public interface IXmlReferenceEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }
}
