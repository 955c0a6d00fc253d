/*
 * Callback receiving Text and Language as raw byte arrays; the FireBanner members have the same
 * shape without Sender.
 */
namespace CadesSigning
{
public delegate void BannerHandler(object Sender, byte[] Text, byte[] Language);
}
