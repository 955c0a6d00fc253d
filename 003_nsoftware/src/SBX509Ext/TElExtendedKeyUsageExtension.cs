/*
 * Models the extended-key-usage extension as nine boolean flags for well-known purposes, plus a
 * list of any other purpose OIDs in FCustomUsages. SetValue decodes a DER SEQUENCE of OIDs,
 * setting a flag for each recognised OID and storing the rest as custom usages. Callers can also
 * edit flags through properties and edit custom usages by index. Clear resets every flag and
 * empties the custom list, and TotalUsageCount reports how many purposes are present in all.
 */
using System;


#pragma warning disable CS1591, CS0168

namespace SBX509Ext
{
				/* TElExtendedKeyUsageExtension */



















	public class TElExtendedKeyUsageExtension : TElCustomExtension
	{
		protected internal bool FServerAuthentication;

		protected internal bool FClientAuthentication;

		protected internal bool FCodeSigning;

		protected internal bool FEmailProtection;

		protected internal bool FTimeStamping;

		protected internal bool FOCSPSigning;

		protected internal bool FSmartCardLogon;

		protected internal bool FKeyPurposeClientAuth;

		protected internal bool FKeyPurposeKDC;

		/// <summary>
		/// Raw OID bytes of purposes that no flag covers, kept in the order found or added;
		/// duplicates are kept.
		/// </summary>
		protected internal SBLists.TElByteArrayList FCustomUsages;

		protected internal override void Clear()
		{
			TElExtendedKeyUsageExtension self;
			self = this;

			// All nine flags go back to false and the custom list is emptied, leaving no usage at
			// all.
			FServerAuthentication = false;
			FClientAuthentication = false;
			FCodeSigning = false;
			FEmailProtection = false;
			FTimeStamping = false;
			FOCSPSigning = false;
			FSmartCardLogon = false;
			FKeyPurposeClientAuth = false;
			FKeyPurposeKDC = false;

			self.ClearCustomUsages();
		}


		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_EXTENDED_KEY_USAGE);
			return result;
		}

		protected internal override void SetOID(byte[] Value)
		{

			// read only
			return;

		}

		protected internal override void SetValue(byte[] Value)
		{
			TElExtendedKeyUsageExtension self;
			self = this;

			base.SetValue(Value);

			SBASN1Tree.TElASN1ConstrainedTag TempTag;
			int l;
			byte[] OID;
			// Starts as an empty array and is overwritten with each child's content.
			OID = SBUtils.__Global.EmptyArray();

			TempTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Value must decode to exactly one top-level SEQUENCE, or the invalid-extension
				// error is raised.
				if (TempTag.LoadFromBuffer(Value) && (TempTag.Count == 1) && TempTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
				{
					// tmp0 is the last child index; an empty SEQUENCE runs no iterations and
					// records no usage.
					int tmp0 = ((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).Count - 1;
					l = 0;
					if (l <= tmp0)
						do
						{
							// Each child must be an OBJECT; any other tag raises the
							// invalid-extension error. Flags and custom usages set from earlier
							// children are not rolled back.
							if (((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(l).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
							{
								OID = ((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)((SBASN1Tree.TElASN1CustomTag)TempTag.GetField(0)).GetField(l))).Content;
								// The first matching constant wins. A known OID seen twice just
								// sets its flag again, while an unknown OID is appended to
								// FCustomUsages every time it appears.
								if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERVER_AUTH))
									FServerAuthentication = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CLIENT_AUTH))
									FClientAuthentication = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CODE_SIGNING))
									FCodeSigning = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_EMAIL_PROT))
									FEmailProtection = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_TIME_STAMPING))
									FTimeStamping = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_OCSP_SIGNING))
									FOCSPSigning = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SMART_CARD_LOGON))
									FSmartCardLogon = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_KEY_PURPOSE_CLIENT_AUTH))
									FKeyPurposeClientAuth = true;
								else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_KEY_PURPOSE_KDC))
									FKeyPurposeKDC = true;
								else
									FCustomUsages.Add(OID);
							}
							else
								self.RaiseInvalidExtensionError();
							l++;
						} while (l <= tmp0);
				}
				else
					self.RaiseInvalidExtensionError();
			}
			finally
			{
				{
					// The parsed tree is freed whether parsing succeeded or raised an error.
					object tmp1 = TempTag; SBUtils.__Global.FreeAndNil(ref tmp1); TempTag = (SBASN1Tree.TElASN1ConstrainedTag)tmp1;
				}
			}
		}

		protected internal int GetTotalUsageCount()
		{
			int result;
			TElExtendedKeyUsageExtension self;
			self = this;

			// temp1 maps false to 0 and true to 1. For example, ServerAuthentication and
			// CodeSigning set with two custom OIDs gives 2 + 1 + 1 = 4.
			int[] temp1 = {0, 1};
			result = self.GetCustomUsageCount() + temp1[self.ServerAuthentication ? 1 : 0] + temp1[self.ClientAuthentication ? 1 : 0] +
				temp1[self.CodeSigning ? 1 : 0] + temp1[self.EmailProtection ? 1 : 0] +
				temp1[self.TimeStamping ? 1 : 0] + temp1[self.OCSPSigning ? 1 : 0] +
				temp1[self.SmartCardLogon ? 1 : 0] + temp1[self.KeyPurposeClientAuth ? 1 : 0] +
				temp1[self.KeyPurposeKDC ? 1 : 0];
			return result;
		}

		protected internal int GetCustomUsageCount()
		{
			int result;
			result = FCustomUsages.Count;
			return result;
		}


		public byte[] GetCustomUsage(int Index)
		{
			byte[] result;
			// Index must lie in 0..Count-1, else EElCertificateError is thrown. A copy is
			// returned, so editing it does not change the stored OID.
			if (((Index >= 0) && (Index < FCustomUsages.Count)))
				result = SBBufferUtils.__Global.CloneArray(FCustomUsages[Index]);
			else
				throw new EElCertificateError("List index out of bounds");
			return result;
		}


		public void SetCustomUsage(int Index, byte[] Value)
		{
			// Same bounds rule as GetCustomUsage; a copy of Value is stored, so later edits to the
			// caller's array are not seen.
			if (((Index >= 0) && (Index < FCustomUsages.Count)))
				FCustomUsages[Index] = SBBufferUtils.__Global.CloneArray(Value);
			else
				throw new EElCertificateError("List index out of bounds");
		}


		public TElExtendedKeyUsageExtension() : base()
		{
			FCustomUsages = new SBLists.TElByteArrayList();
		}


		public override void Destroy()
		{
			{
				// The flags need no cleanup; only the custom list is freed before the base class
				// is destroyed.
				object tmp0 = FCustomUsages; SBUtils.__Global.FreeAndNil(ref tmp0); FCustomUsages = (SBLists.TElByteArrayList)tmp0;
			}
			base.Destroy();
		}

		public int AddCustomUsage(byte[] UsageOID)
		{
			int result;
			// Returns the index reported by the list's Add. Unlike SetCustomUsage, this method
			// makes no copy of the array before passing it to Add.
			result = FCustomUsages.Add(UsageOID);
			return result;
		}

		public void RemoveCustomUsage(int Index)
		{
			// Out-of-range indexes throw EElCertificateError instead of reaching the list.
			if (((Index >= 0) && (Index < FCustomUsages.Count)))
				FCustomUsages.Delete(Index);
			else
				throw new EElCertificateError("List index out of bounds");
		}

		public void ClearCustomUsages()
		{
			FCustomUsages.Clear();
		}


		public int TotalUsageCount { get {
				TElExtendedKeyUsageExtension self = this;
			return self.GetTotalUsageCount();
		} }


		public bool ServerAuthentication { get {
				return FServerAuthentication;
			} set {
				FServerAuthentication = value;
			} }


		public bool ClientAuthentication { get {
				return FClientAuthentication;
			} set {
				FClientAuthentication = value;
			} }


		public bool CodeSigning { get {
				return FCodeSigning;
			} set {
				FCodeSigning = value;
			} }


		public bool EmailProtection { get {
				return FEmailProtection;
			} set {
				FEmailProtection = value;
			} }


		public bool TimeStamping { get {
				return FTimeStamping;
			} set {
				FTimeStamping = value;
			} }


		public bool OCSPSigning { get {
				return FOCSPSigning;
			} set {
				FOCSPSigning = value;
			} }


		public bool SmartCardLogon { get {
				return FSmartCardLogon;
			} set {
				FSmartCardLogon = value;
			} }


		public bool KeyPurposeClientAuth { get {
				return FKeyPurposeClientAuth;
			} set {
				FKeyPurposeClientAuth = value;
			} }


		public bool KeyPurposeKDC { get {
				return FKeyPurposeKDC;
			} set {
				FKeyPurposeKDC = value;
			} }


		/// <summary>
		/// Routes through GetCustomUsage and SetCustomUsage, so reads and writes share their bounds
		/// check and copying.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CustomUsages")]
		public byte[] this[int Index] { get {
				TElExtendedKeyUsageExtension self = this;
				return self.GetCustomUsage(Index);
			} set {
				TElExtendedKeyUsageExtension self = this;
				self.SetCustomUsage(Index, value);
			} }



		public int CustomUsageCount { get {
				TElExtendedKeyUsageExtension self = this;
				return self.GetCustomUsageCount();
			} }
	}
}
