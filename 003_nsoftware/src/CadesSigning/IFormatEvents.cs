/*
 * Offers the same formatting hooks as IDocumentFormatEvents without signing or reference
 * resolution; the Text and whitespace arrays are writable.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IFormatEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireFormatText(string[] Text, int TextType, int Level, string Path);

        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);

        void FireNotification(string EventID, string EventParam);
    }

};
