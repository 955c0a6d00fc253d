/*
 * Hands one text line to the subscriber along with the sender; nothing flows back.
 */
namespace App.Events
{
    public delegate void TextLineHandler(object Sender, string TextLine);
}
