/*
 * Formatting hooks: given the nesting Level and Path, the implementer can rewrite text, start tag
 * whitespace and end tag whitespace through the array parameters.
 */
namespace App.Events
{
    public interface IXmlFormatEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireFormatText(string[] Text, int TextType, int Level, string Path);
        void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
        void FireNotification(string EventID, string EventParam);
    }
}
