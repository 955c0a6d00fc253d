/*
 * Declares a disposable record holding fields only: a byte array, its owning manager, a length and
 * a vacancy flag.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SBStringUtils;
using SBUtils;

namespace SBBaseClasses
{
	internal class TElByteArrayInfo : TSBDisposableBase
	{
		protected internal TElByteArrayManager FOwner = null;
		
		protected internal byte[] FArray = null;
		
		protected internal int FLength;
		
		protected internal bool FVacant;
		
	}

}
