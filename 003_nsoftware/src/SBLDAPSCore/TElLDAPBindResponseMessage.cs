/*
 * Parses a bind response from a byte buffer and keeps its decoded result fields and any server
 * SASL credentials, rejecting messages whose code is not BindResponseCode. The constructor loads
 * the buffer through the base class, builds a TElLDAPResult from the operation tag, then reads the
 * optional credentials field that follows it. The public properties read through the internal
 * getters into that stored result.
 */
using System;
using SBASN1Tree;

namespace SBLDAPSCore
{

	public class TElLDAPBindResponseMessage : TElLDAPMessage
	{
		private const int BindResponseCode = 97;
		private const int BadContentError = 82;
		private const int InternalError = 81;
		private const int ServerSaslCredsTag = 135;

		/// <summary>
		/// Set by the constructor before any accessor can run; every Get method reads through it.
		/// </summary>
		internal TElLDAPResult FLDAPResult;
		/// <summary>
		/// Stays null when the response has no credentials field with the expected tag.
		/// </summary>
		internal string FServerSaslCreds;

		internal int GetResultCode()
		{
			int result = default(int);
			result = FLDAPResult.ResultCode;
			return result;
		}

		internal string GetMatchedDN()
		{
			string result = default(string);
			result = FLDAPResult.MatchedDN;
			return result;
		}

		internal string GetDiagnosticMessage()
		{
			string result = default(string);
			result = FLDAPResult.DiagnosticMessage;
			return result;
		}

		internal SBStringList.TElStringList GetReferal()
		{
			SBStringList.TElStringList result = default(SBStringList.TElStringList);
			result = FLDAPResult.Referal;
			return result;
		}

		internal bool GetHasReferal()
		{
			bool result = default(bool);
			result = FLDAPResult.HasReferal;
			return result;
		}

		internal bool GetSuccess()
		{
			bool result = default(bool);
			result = FLDAPResult.Success;
			return result;
		}

		public TElLDAPBindResponseMessage(ref byte[] Buf, int StartIndex, int Size) : base()
		{
			LoadFromBuffer(ref Buf, StartIndex, Size);
			if (FCode != BindResponseCode)
			{
				throw new EElLDAPSClientError(BadContentError, "Wrong message content");
			}
			
			TElASN1ConstrainedTag opTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(FOpTag);
			FLDAPResult = new TElLDAPResult(ref opTag);
			// The result takes fields 0 to 2 (code, matched DN, diagnostic message), so the
			// credentials sit at index 3, or at index 4 when a referral field comes first.
			int ldapCredIdx = 3;
			if (FLDAPResult.HasReferal)
			{
				ldapCredIdx = 4;
			}
			try
			{
				// The bounds check turns a missing trailing field into null instead of an
				// out-of-range lookup, and a field with another tag is ignored.
				TElASN1SimpleTag serverCreds = ldapCredIdx < FOpTag.Count ? SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(FOpTag).GetField(ldapCredIdx)) : null;
				if (serverCreds != null && serverCreds.CheckType(ServerSaslCredsTag, false))
				{
					FServerSaslCreds = SBUtils.__Global.StringOfBytes(serverCreds.Content);
				}
			}
			catch (Exception E)
			{
				// Only the credentials step is wrapped. When the shared handler returns true the
				// original exception is rethrown; otherwise it becomes an InternalError client
				// error.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				else
				{
					throw new EElLDAPSClientError(InternalError, "Internal error: %s", E.Message);
				}
			}
		}

		public override void Destroy()
		{
			object ldapResult = FLDAPResult;
			SBUtils.__Global.FreeAndNil(ref ldapResult);
			FLDAPResult = ldapResult as TElLDAPResult;
			base.Destroy();
		}

		public int ResultCode
		{
			get
			{
				return GetResultCode();
			}
		}

		public string MatchedDN
		{
			get
			{
				return GetMatchedDN();
			}
		}

		public string DiagnosticMessage
		{
			get
			{
				return GetDiagnosticMessage();
			}
		}

		public SBStringList.TElStringList Referal
		{
			get
			{
				return GetReferal();
			}
		}

		public bool HasReferal
		{
			get
			{
				return GetHasReferal();
			}
		}

		public bool Success
		{
			get
			{
				return GetSuccess();
			}
		}

		public string ServerSaslCreds
		{
			get { return FServerSaslCreds; }
		}
	}
}
