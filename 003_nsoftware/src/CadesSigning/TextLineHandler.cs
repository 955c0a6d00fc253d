/*
 * One-way callback delivering a single TextLine string to its handler.
 */
namespace CadesSigning
{
public delegate void TextLineHandler(object Sender, string TextLine);
}
