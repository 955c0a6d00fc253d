/*
 * Declares two callbacks: one receives a parameter, a list of recipient hashes and a certificate;
 * the other reports two processed/total pairs with a by-reference Cancel flag.
 */
namespace SBArcZip
{
	public delegate void TSBZipPrivateKeyNeededEvent(object Sender, object Param, SBLists.TElByteArrayList RecipientHashes, SBX509.TElX509Certificate Certificate);

	public delegate void TSBZipProgressEvent(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
}
