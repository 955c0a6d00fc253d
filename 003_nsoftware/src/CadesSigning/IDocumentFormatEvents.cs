/*
 * Declares callbacks used while producing a document: error, external signing, reference
 * resolution, and text and element formatting hooks.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IDocumentFormatEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireResolveReference(int ReferenceIndex, string URI);

        /// <summary>
        /// Text, StartTagWhitespace and EndTagWhitespace are arrays, so the implementer can replace
        /// the formatting at each Level and Path.
        /// </summary>
        void FireFormatText(string[] Text, int TextType, int Level, string Path);

        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

        void FireNotification(string EventID, string EventParam);
    }

};
