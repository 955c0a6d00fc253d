/*
 * Declares a callback taking a sender and an object, and key-container access modes numbered zero
 * to two.
 */
using System.Security.Cryptography;

namespace SBCryptoProv { public delegate void TSBCryptoProviderObjectEvent(object Sender, object Obj); }

namespace SBCryptoProv
{
	public enum TSBKeyContainerAccessMode
	{
		kcamDefault = 0,
		kcamTransactional = 1,
		kcamInstant = 2
	}
}
