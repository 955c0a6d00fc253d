/*
 * Holds one revocation entry's serial number and revocation date, plus a long offset and length,
 * all starting empty or zero.
 */
namespace SBCRL {

	using System;
	using SBUtils;
	using SBDateUtils;

	using SBBaseClasses;

	public class TElRevocationItemInfo : TSBDisposableBase {
		protected internal byte[] FSerialNumber;
		protected internal DateTime FRevocationDate;
		protected internal long FOffset;
		protected internal long FLength;
		public TElRevocationItemInfo() {

			FSerialNumber = SBUtils.__Global.EmptyArray();
			FRevocationDate = SBDateUtils.__Global.EmptyDateTime();
			FOffset = 0;
			FLength = 0;
		}

		/// <summary>
		/// Adds no cleanup of its own and just calls the base.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
		}

	}	// class TElRevocationItemInfo

} // namespace SBCRL
