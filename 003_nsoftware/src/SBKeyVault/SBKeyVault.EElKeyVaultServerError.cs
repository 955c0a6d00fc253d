/*
 * Carries an error reported by the vault server: the HTTP status and message and, when the
 * response body held an error object, its code, description and inner code. Report builds this
 * error from a status line and an optional JSON body, and every path through Report ends in a
 * throw. The two-argument constructor leaves the three server fields empty.
 */
using SBBaseClasses;
using SBJSON;
using SBStrUtils;

namespace SBKeyVault
{
	public class EElKeyVaultServerError : ESecureBlackboxError
	{
		protected internal string FHttpMessage;

		protected internal int FHttpStatus;

		protected internal string FInnerCode;

		protected internal string FServerCode;

		protected internal string FServerMessage;

		public EElKeyVaultServerError(int HttpStatus, string HttpMessage) : base(28677, "Azure Key Vault server reports the following error: {0} \"{1}\"", new object[]{HttpStatus, HttpMessage})
		{
			FHttpStatus = HttpStatus;
			FHttpMessage = HttpMessage;
			FInnerCode = SBStrUtils.__Global.EmptyString;
			FServerCode = SBStrUtils.__Global.EmptyString;
			FServerMessage = SBStrUtils.__Global.EmptyString;
		}

		/// <summary>
		/// This message adds the server code and description on separate lines; the inner code is
		/// stored but does not appear in the message.
		/// </summary>
		public EElKeyVaultServerError(int HttpStatus, string HttpMessage, string ServerCode, string ServerMessage, string InnerCode) : base(28677, 0, string.Format("Azure Key Vault server reports the following error: {0} \"{1}\"\r\nCode: {2}\r\nDescription: {3}", new object[]{HttpStatus, HttpMessage, ServerCode, ServerMessage}))
		{
			FHttpStatus = HttpStatus;
			FHttpMessage = HttpMessage;
			FInnerCode = InnerCode;
			FServerCode = ServerCode;
			FServerMessage = ServerMessage;
		}

		/// <summary>
		/// Example: the body {"error":{"code":"C","message":"M","innererror":{"code":"I"}}} gives
		/// ServerCode C, ServerMessage M and InnerCode I. Missing strings become empty, and a null
		/// body or one without "error" gives the short form.
		/// </summary>
		public static void Report(int HttpStatus, string HttpMessage, TElJsonObject ErrorData = null)
		{
			TElJsonObject error = null;
			if (ErrorData != null)
			{
				error = ErrorData.GetObjectIfExists("error");
			}
			if (error == null)
			{
				throw new EElKeyVaultServerError(HttpStatus, HttpMessage);
			}
			TElJsonObject innerError;
			string code = error.GetStringValue("code", SBStrUtils.__Global.EmptyString);
			string message = error.GetStringValue("message", SBStrUtils.__Global.EmptyString);
			innerError = error.GetObjectIfExists("innererror");
			string innerCode;
			if (innerError == null)
			{
				innerCode = SBStrUtils.__Global.EmptyString;
			}
			else
			{
				innerCode = innerError.GetStringValue("code", SBStrUtils.__Global.EmptyString);
			}
			throw new EElKeyVaultServerError(HttpStatus, HttpMessage, code, message, innerCode);
		}
		
		public int HttpStatus
		{
			get
			{
				return FHttpStatus;
			}
		}
		
		public string HttpMessage
		{
			get
			{
				return FHttpMessage;
			}
		}
		
		public string ServerCode
		{
			get
			{
				return FServerCode;
			}
		}
		
		public string ServerMessage
		{
			get
			{
				return FServerMessage;
			}
		}
		
		public string InnerCode
		{
			get
			{
				return FInnerCode;
			}
		}
	}
}
