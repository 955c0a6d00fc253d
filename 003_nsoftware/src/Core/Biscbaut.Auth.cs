/*
 * Runs a multi-step user authentication: a start call picks an ordered, semicolon-separated list
 * of methods (password, otp-h, otp-t, dcauth or any custom name), and each continue call verifies
 * the response for the first method in the list and moves on to the next. All progress travels in
 * an XML state string stored in the shared AuthInfo object, which the caller must hand back to
 * ContinueAuthentication with each response. Users found in the internal user store are checked
 * locally; unknown users and custom methods are decided by the event sink taken from the owner.
 * Certificate validation settings are forwarded to one CertificateChainValidator that Reset3
 * recreates.
 */
using System;
using System.IO;

using SBCustomCertStorage;
using Messaging;
using EvsaVel;
using TElDCAsyncState = SBDC.TElDCAsyncState;
using SBX509;

namespace Core
{
	/// <summary>
	/// The Authenticator class implements the Strong Authentication functionality of the SecureBlackbox framework
	/// </summary>
	[TypeInfoAttribute("Authenticator", 9730, "")]
	public class Authenticator2 : ProviderSettings
	{
		[EventInfoAttribute("AuthStart")]
		public event AuthMethodsEvent AuthStart
		{
			add
			{
				this.AuthStartDelegate = (AuthMethodsEvent)Delegate.Combine(this.AuthStartDelegate, value);
			}
			remove
			{
				this.AuthStartDelegate = (AuthMethodsEvent)Delegate.Remove(this.AuthStartDelegate, value);
			}
		}
		[EventInfoAttribute("AuthAttemptStart")]
		public event AuthAttemptEventHandler AuthAttemptStart
		{
			add
			{
				this.AuthAttemptStartDelegate = (AuthAttemptEventHandler)Delegate.Combine(this.AuthAttemptStartDelegate, value);
			}
			remove
			{
				this.AuthAttemptStartDelegate = (AuthAttemptEventHandler)Delegate.Remove(this.AuthAttemptStartDelegate, value);
			}
		}
		[EventInfoAttribute("CustomAuthStart")]
		public event CustomAuthEventHandler CustomAuthStart
		{
			add
			{
				this.CustomAuthStartDelegate = (CustomAuthEventHandler)Delegate.Combine(this.CustomAuthStartDelegate, value);
			}
			remove
			{
				this.CustomAuthStartDelegate = (CustomAuthEventHandler)Delegate.Remove(this.CustomAuthStartDelegate, value);
			}
		}
		[EventInfoAttribute("AuthAttemptResult")]
		public event AuthResultEvent AuthAttemptResult
		{
			add
			{
				this.AuthAttemptResultDelegate = (AuthResultEvent)Delegate.Combine(this.AuthAttemptResultDelegate, value);
			}
			remove
			{
				this.AuthAttemptResultDelegate = (AuthResultEvent)Delegate.Remove(this.AuthAttemptResultDelegate, value);
			}
		}
		[EventInfoAttribute("AuthVerify")]
		public event AuthenticationEventHandler AuthVerify
		{
			add
			{
				this.AuthVerifyDelegate = (AuthenticationEventHandler)Delegate.Combine(this.AuthVerifyDelegate, value);
			}
			remove
			{
				this.AuthVerifyDelegate = (AuthenticationEventHandler)Delegate.Remove(this.AuthVerifyDelegate, value);
			}
		}

		/// <summary>
		/// Each event accessor combines or removes its handler in the matching delegate field here.
		/// </summary>
		protected internal AuthMethodsEvent AuthStartDelegate;
		protected internal AuthAttemptEventHandler AuthAttemptStartDelegate;
		protected internal CustomAuthEventHandler CustomAuthStartDelegate;
		protected internal AuthResultEvent AuthAttemptResultDelegate;
		protected internal AuthenticationEventHandler AuthVerifyDelegate;
		/// <summary>
		/// Set only when the owner passed to the constructor implements IAuthEvents; every Fire
		/// call is guarded by a null check, so with no sink the events are skipped and the defaults
		/// stand (false for verification, the unchanged list, the computed result).
		/// </summary>
		protected internal IAuthEvents EventSink;
		protected internal AuthInfoData AuthInfo;
		/// <summary>
		/// Users is the collection the verifiers search; CurrentUserStore is either that same
		/// object or null after SetUserStore(null), and is what GetUserStore returns.
		/// </summary>
		protected internal UserCollection Users;
		protected internal UserCollection CurrentUserStore;
		/// <summary>
		/// Method list used by the start call when the user is not in Users; Reset3 sets it to
		/// password.
		/// </summary>
		protected internal string DefaultMethod;
		protected internal ExternalCryptoSettings DcSettings;
		protected internal CertificateEntry Certificate;
		protected internal CertificateChainValidator Validation;
		/// <summary>
		/// Fixes the moment at which dcauth server certificates are validated; the zero date means
		/// validate at the current UTC time.
		/// </summary>
		protected internal DateTime BaseTime;
		protected internal CertificateList2 TrustedCertificates;
		/// <summary>
		/// Passed as Delta to the OTP server core for both otp-h and otp-t checks; set through the
		/// Delta config entry and reset to 0.
		/// </summary>
		protected internal int DeltaSeconds;
		/// <summary>
		/// Set through the BaseTime config entry and handed to otp-t checks as their base time;
		/// SetBaseTime writes the separate BaseTime field instead.
		/// </summary>
		protected internal DateTime BaseTimeValue;

		/// <summary>
		/// Returns the component to its defaults. The old validator is disposed and replaced, so
		/// every setting made through the chain-related setters or validator config names is
		/// dropped; the user list, trusted certificate list, signing certificate and DcSettings are
		/// emptied or reset too.
		/// </summary>
		internal void Reset3()
		{
			object disposable = Validation;
			ValueUtilities.DisposeAndNull(ref disposable);
			Validation = (CertificateChainValidator)disposable;
			Validation = new CertificateChainValidator();
			this.AuthInfo.ClearState();
			this.DcSettings.ResetDefaults();
			this.Users.Clear();
			this.TrustedCertificates.Clear();
			// Null disposes any held certificate and leaves Certificate null.
			this.SetCertificate(null);
			this.DefaultMethod = "password";
			// The zero date makes ContinueDcAuthentication validate at the current UTC time.
			this.BaseTime = ValueUtilities.ZeroDate();
			this.DeltaSeconds = 0;
			return;
		}

		/// <summary>
		/// Any name other than the four built-ins, compared with the flag true, counts as custom;
		/// an empty name is therefore custom too.
		/// </summary>
		protected internal bool IsCustomMethod(string method)
		{
			bool isCustom = true;
			if (SBStrUtils.__Global.StringEquals(method, "password", true))
			{
				isCustom = false;
			}
			else if (SBStrUtils.__Global.StringEquals(method, "otp-h", true))
			{
				isCustom = false;
			}
			else if (SBStrUtils.__Global.StringEquals(method, "otp-t", true))
			{
				isCustom = false;
			}
			else if (SBStrUtils.__Global.StringEquals(method, "dcauth", true))
			{
				isCustom = false;
			}
			return isCustom;
		}

		/// <summary>
		/// Treats commas and semicolons alike and returns everything before the first separator,
		/// e.g. 'otp-h,dcauth;x' becomes 'otp-h;dcauth;x' and yields 'otp-h'; a list without a
		/// separator is returned whole, and an empty list yields an empty string.
		/// </summary>
		protected internal string GetPrimaryMethod(string methods)
		{
			int separatorIndex = 0;
			string normalized = SBStrUtils.__Global.StringReplace(methods, new string(',', 1), new string(';', 1));
			separatorIndex = SBStrUtils.__Global.StringIndexOf(normalized, ';');
			string primary;
			if (separatorIndex >= 0)
			{
				primary = SBStrUtils.__Global.StringSubstring(normalized, 0, separatorIndex);
			}
			else
			{
				primary = normalized;
			}
			return primary;
		}

		/// <summary>
		/// Counterpart of GetPrimaryMethod: drops the first entry and its separator, so
		/// 'otp-h;dcauth;x' yields 'dcauth;x' and a single-entry list yields an empty string.
		/// Remaining entries keep semicolons as separators.
		/// </summary>
		protected internal string GetSecondaryMethods(string methods)
		{
			int separatorIndex = 0;
			string normalized = SBStrUtils.__Global.StringReplace(methods, new string(',', 1), new string(';', 1));
			separatorIndex = SBStrUtils.__Global.StringIndexOf(normalized, ';');
			string secondary;
			if (separatorIndex >= 0)
			{
				secondary = SBStrUtils.__Global.StringRemove(normalized, 0, separatorIndex + 1);
			}
			else
			{
				secondary = "";
			}
			return secondary;
		}

		/// <summary>
		/// Prepares the method already stored in AuthInfo.MethodValue, so callers must set that
		/// first. It clears the public parameters and reports the attempt start; for dcauth it puts
		/// the serialized request state into MethodParamsValue, and for custom methods the sink
		/// fills both the public parameters and the private method data. The return value is that
		/// private data, which callers keep in state.AuthMethodData; password and OTP methods get
		/// empty strings for both.
		/// </summary>
		protected internal string BuildAuthMethodParams(string userId, string remainingMethods)
		{
			string updatedParams = "";
			this.AuthInfo.MethodParamsValue = "";
			if (this.EventSink != null)
			{
				this.EventSink.FireAuthAttemptStart(userId, this.AuthInfo.MethodValue, remainingMethods);
			}
			if (this.AuthInfo.MethodValue == "dcauth")
			{
				// The request sent is DcSettings.Description; OnDcAuthStart may replace that value
				// with data from the authenticator callback.
				this.AuthInfo.MethodParamsValue = this.StartDcAuthentication(this.DcSettings.Description);
			}
			else if (this.IsCustomMethod(this.AuthInfo.MethodValue) && this.EventSink != null)
			{
				// Single-element boxes let the sink hand back the public parameters and the
				// private method data by reference.
				string[] addParams = ValueUtilities.PackString("");
				string[] updatedParamsBox = ValueUtilities.PackString("");
				this.EventSink.FireCustomAuthStart(userId, this.AuthInfo.MethodValue, addParams, updatedParamsBox);
				this.AuthInfo.MethodParamsValue = ValueUtilities.UnpackString(addParams);
				updatedParams = ValueUtilities.UnpackString(updatedParamsBox);
			}
			return updatedParams;
		}

		/// <summary>
		/// Returns 1 when the password matches and 2 otherwise. Only the first user whose name
		/// equals userId is checked; a known user with a wrong password fails without consulting
		/// the sink, while an unknown user is decided by the AuthVerify handler, which must set its
		/// flag to true to pass.
		/// </summary>
		protected internal int VerifyPassword(string userId, string password)
		{
			int index;
			bool found = false;
			bool[] isValid;
			int result = 2;
			int lastIndex;
			checked
			{
				index = 0;
				// The guard skips the loop for an empty collection, where Count - 1 is -1; the
				// loop then runs from 0 through lastIndex inclusive.
				if (index <= this.Users.Count - 1)
				{
					lastIndex = this.Users.Count - 1;
					for (;;) 
					{
						if (SBStrUtils.__Global.StringEquals(userId, this.Users.GetUser(index).Name, false))
						{
							if (this.Users.GetUser(index).NativeUser.IsValidPassword(password))
							{
								result = 1;
							}
							found = true;
							break;
						}
						if (index == lastIndex)
						{
							break;
						}
						index++;
					}
				}
			}
			if (!found)
			{
				if (this.EventSink != null)
				{
					isValid = ValueUtilities.PackBool(false);
					this.EventSink.FireAuthVerify(userId, "password", password, "", isValid);
					if (ValueUtilities.UnpackBool(isValid))
					{
						result = 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same lookup and fallback as VerifyPassword, but the match is checked as an HOTP value
		/// using the user's key secret, password length and stored OTP value, with DeltaSeconds
		/// passed as Delta.
		/// </summary>
		protected internal int VerifyOtpHash(string userId, string password)
		{
			int index;
			bool found = false;
			OtpServerCore otpServer;
			bool[] isValid;
			int result = 2;
			int lastIndex;
			checked
			{
				index = 0;
				if (index <= this.Users.Count - 1)
				{
					lastIndex = this.Users.Count - 1;
					for (;;) 
					{
						if (SBStrUtils.__Global.StringEquals(userId, this.Users.GetUser(index).Name, false))
						{
							// A fresh OTP core is made for each check and disposed in finally,
							// even if the validation throws.
							otpServer = new OtpServerCore(null, null);
							try
							{
								otpServer.Delta = this.DeltaSeconds;
								if (otpServer.IsHOTPPasswordValid(this.Users.GetUser(index).GetKeySecret(), this.Users.GetUser(index).GetPasswordLength(), this.Users.GetUser(index).GetOtpValue(), password))
								{
									result = 1;
								}
							}
							finally
							{
								object disposable = otpServer;
								ValueUtilities.DisposeAndNull(ref disposable);
								otpServer = (OtpServerCore)disposable;
							}
							found = true;
							break;
						}
						if (index == lastIndex)
						{
							break;
						}
						index++;
					}
				}
			}
			if (!found)
			{
				if (this.EventSink != null)
				{
					isValid = ValueUtilities.PackBool(false);
					this.EventSink.FireAuthVerify(userId, "otp-h", password, "", isValid);
					if (ValueUtilities.UnpackBool(isValid))
					{
						result = 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same as VerifyOtpHash but checks a TOTP value, also passing the user's hash algorithm
		/// and BaseTimeValue formatted as text as the base time; BaseTime is not read here.
		/// </summary>
		protected internal int VerifyOtpTime(string userId, string password)
		{
			int index;
			bool found = false;
			OtpServerCore otpServer;
			bool[] isValid;
			int result = 2;
			int lastIndex;
			checked
			{
				index = 0;
				if (index <= this.Users.Count - 1)
				{
					lastIndex = this.Users.Count - 1;
					for (;;) 
					{
						if (SBStrUtils.__Global.StringEquals(userId, this.Users.GetUser(index).Name, false))
						{
							otpServer = new OtpServerCore(null, null);
							try
							{
								otpServer.Delta = this.DeltaSeconds;
								otpServer.BaseTime = ValueUtilities.FormatDateTime(this.BaseTimeValue);
								if (otpServer.IsTOTPPasswordValid(this.Users.GetUser(index).GetKeySecret(), this.Users.GetUser(index).GetPasswordLength(), this.Users.GetUser(index).GetOtpValue(), this.Users.GetUser(index).GetHashAlgorithm(), password))
								{
									result = 1;
								}
							}
							finally
							{
								object disposable = otpServer;
								ValueUtilities.DisposeAndNull(ref disposable);
								otpServer = (OtpServerCore)disposable;
							}
							found = true;
							break;
						}
						if (index == lastIndex)
						{
							break;
						}
						index++;
					}
				}
			}
			if (!found)
			{
				if (this.EventSink != null)
				{
					isValid = ValueUtilities.PackBool(false);
					this.EventSink.FireAuthVerify(userId, "otp-t", password, "", isValid);
					if (ValueUtilities.UnpackBool(isValid))
					{
						result = 1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Custom methods have no local store: only the AuthVerify handler can pass them, receiving
		/// the method data saved when the method started; without a sink the result is always 2.
		/// </summary>
		protected internal int VerifyCustomMethod(string userId, string method, string response, string methodData)
		{
			bool[] isValid;
			int result = 2;
			if (this.EventSink != null)
			{
				isValid = ValueUtilities.PackBool(false);
				this.EventSink.FireAuthVerify(userId, method, response, methodData, isValid);
				if (ValueUtilities.UnpackBool(isValid))
				{
					result = 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Begins a dcauth exchange and returns its async state as a UTF-8 string. A fresh
		/// authenticator and in-memory certificate storage are built per call and disposed in
		/// finally, so nothing reaches ContinueDcAuthentication except the returned text. Any error
		/// while processing the request is rethrown with a fixed message.
		/// </summary>
		protected internal string StartDcAuthentication(string request)
		{
			TElBasicDCAuthenticator authenticator;
			TElMemoryCertStorage certStorage;
			byte[] requestBytes;
			byte[] stateBytes = null;
			certStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			authenticator = new TElBasicDCAuthenticator();
			TElDCAsyncState asyncState;
			MemoryStream stateStream;
			string result = default(string);
			object disposable;
			try
			{
				authenticator.KeyID = this.DcSettings.Title;
				authenticator.KeySecret = this.DcSettings.Url;
				authenticator.OnAuthStart += OnDcAuthStart;
				if (this.Certificate != null)
				{
					// The configured certificate is the only entry, so SigningCertIndex 0 selects
					// it; without one the storage stays empty.
					certStorage.Add((TElX509Certificate)this.Certificate.NativeCertificate, false);
				}
				authenticator.CertStorage = certStorage;
				authenticator.SigningCertIndex = 0;
				try
				{
					requestBytes = SBStrUtils.__Global.StrToUTF8(request);
					asyncState = authenticator.StartAuthentication(requestBytes);
					stateStream = new MemoryStream();
					try
					{
						// Version 4 selects JSON encoding, any other value XML;
						// ContinueDcAuthentication must see the same Version to parse the state
						// back.
						if (this.DcSettings.Version == 4)
						{
							asyncState.SaveToStream(stateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							asyncState.SaveToStream(stateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						stateStream.Position = 0;
						// The array is sized to the stream length and read from position 0, so the
						// whole serialized state is taken in one read.
						stateBytes = ValueUtilities.ResizeBytes(stateBytes, (int)stateStream.Length);
						stateStream.Read(stateBytes, 0, (stateBytes != null) ? stateBytes.Length : 0);
						result = SBStrUtils.__Global.UTF8ToStr(stateBytes);
					}
					finally 
					{
						disposable = stateStream;
						ValueUtilities.DisposeAndNull(ref disposable);
						stateStream = (MemoryStream)disposable;
						disposable = asyncState;
						ValueUtilities.DisposeAndNull(ref disposable);
						asyncState = (TElDCAsyncState)disposable;
					}
				}
				catch (Exception e)
				{
					StreamUtils.ThrowWithMessage(e, "Failed to process the request");
				}
			}
			finally 
			{
				disposable = certStorage;
				ValueUtilities.DisposeAndNull(ref disposable);
				certStorage = (TElMemoryCertStorage)disposable;
				disposable = authenticator;
				ValueUtilities.DisposeAndNull(ref disposable);
				authenticator = (TElBasicDCAuthenticator)disposable;
			}
			return result;
		}

		/// <summary>
		/// Parses the response text with the encoding chosen by DcSettings.Version, continues the
		/// exchange and maps the outcome through ConvertDCAuthResult. Server certificates from the
		/// exchange are added to TrustedCertificates and then validated; a validation error is
		/// reported the same way as a processing error.
		/// </summary>
		protected internal int ContinueDcAuthentication(string response)
		{
			TElBasicDCAuthenticator authenticator;
			TElMemoryCertStorage certStorage;
			byte[] responseBytes;
			TElDCAsyncState asyncState;
			MemoryStream stateStream;
			TElDCAsyncState nextState = null;
			TElDCAuthToken authToken = null;
			certStorage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			authenticator = new TElBasicDCAuthenticator();
			DateTime validationTime;
			int result = default(int);
			object disposable;
			try
			{
				authenticator.KeyID = this.DcSettings.Title;
				authenticator.KeySecret = this.DcSettings.Url;
				authenticator.OnAuthStart += OnDcAuthStart;
				if (this.Certificate != null)
				{
					certStorage.Add((TElX509Certificate)this.Certificate.NativeCertificate, false);
				}
				authenticator.CertStorage = certStorage;
				authenticator.SigningCertIndex = 0;
				try
				{
					responseBytes = SBStrUtils.__Global.StrToUTF8(response);
					asyncState = new TElDCAsyncState();
					stateStream = new MemoryStream();
					try
					{
						stateStream.Write(responseBytes, 0, (responseBytes != null) ? responseBytes.Length : 0);
						stateStream.Position = 0;
						if (this.DcSettings.Version == 4)
						{
							asyncState.LoadFromStream(stateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
						}
						else
						{
							asyncState.LoadFromStream(stateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						result = this.ConvertDCAuthResult(authenticator.ContinueAuthentication(asyncState, ref nextState, ref authToken));
						StorageCopier.CopyCertificates(authenticator.ServerCertStorage, this.TrustedCertificates, true);
					}
					finally 
					{
						disposable = stateStream;
						ValueUtilities.DisposeAndNull(ref disposable);
						stateStream = (MemoryStream)disposable;
						disposable = asyncState;
						ValueUtilities.DisposeAndNull(ref disposable);
						asyncState = (TElDCAsyncState)disposable;
					}
					if (!ValueUtilities.IsZeroDate(this.BaseTime))
					{
						validationTime = this.BaseTime;
					}
					else
					{
						validationTime = SBDateUtils.__Global.DateTimeUtcNow();
					}
					// Runs after the state objects are disposed but while the authenticator still
					// holds ServerCertStorage; a non-zero BaseTime pins the validation moment.
					this.Validation.Validate(authenticator.ServerCertStorage, validationTime);
				}
				catch (Exception e)
				{
					// The failure code 2 is stored before the error is rethrown with the fixed
					// message.
					result = 2;
					StreamUtils.ThrowWithMessage(e, "Failed to process the request");
				}
			}
			finally 
			{
				disposable = certStorage;
				ValueUtilities.DisposeAndNull(ref disposable);
				certStorage = (TElMemoryCertStorage)disposable;
				disposable = authenticator;
				ValueUtilities.DisposeAndNull(ref disposable);
				authenticator = (TElBasicDCAuthenticator)disposable;
			}
			return result;
		}

		/// <summary>
		/// Maps dcauth outcomes onto the codes the rest of the class uses: success to 1, further
		/// authentication needed to 0, anything else to 2.
		/// </summary>
		protected internal int ConvertDCAuthResult(TSBAuthResult Value)
		{
			int result;
			switch (Value)
			{
				case TSBAuthResult.arSuccess: 
					{
						result = 1;
						break;
					}
				case TSBAuthResult.arFurtherAuthNeeded: 
					{
						result = 0;
						break;
					}
				default: 
					{
						result = 2;
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Accepts every start request and keeps its payload, decoded as UTF-8, in
		/// DcSettings.Description, the same field BuildAuthMethodParams sends as the request.
		/// </summary>
		protected internal void OnDcAuthStart(object sender, byte[] data, DateTime time, ref bool accept)
		{
			this.DcSettings.Description = SBStrUtils.__Global.UTF8ToStr(data);
			accept = true;
		}

		public AuthInfoData GetAuthInfo()
		{
			AuthInfoData result = this.AuthInfo;
			return result;
		}

		public UserCollection GetUserStore()
		{
			UserCollection result = this.CurrentUserStore;
			return result;
		}

		/// <summary>
		/// Loads value into the internal Users through CopyFrom and points CurrentUserStore at
		/// Users, so value itself is not retained; null clears Users and CurrentUserStore. Passing
		/// the object GetUserStore returned does nothing, since it already is CurrentUserStore.
		/// </summary>
		public void SetUserStore(UserCollection value)
		{
			if ((object)value != (object)this.CurrentUserStore)
			{
				if (StreamUtils.IsNotNull(value))
				{
					this.Users.CopyFrom(value);
					this.CurrentUserStore = Users;
				}
				else
				{
					this.Users.Clear();
					this.CurrentUserStore = null;
				}
			}
			return;
		}

		public string GetDefaultMethod()
		{
			string result = this.DefaultMethod;
			return result;
		}

		public void SetDefaultMethod(string value)
		{
			this.DefaultMethod = value;
			return;
		}

		public ExternalCryptoSettings GetDcSettings()
		{
			ExternalCryptoSettings result = this.DcSettings;
			return result;
		}

		public CertificateEntry GetCertificate()
		{
			CertificateEntry result = this.Certificate;
			return result;
		}

		/// <summary>
		/// Disposes the held entry first, then builds a new CertificateEntry whose native
		/// certificate is filled by Clone from value's; value is not retained, and null leaves no
		/// certificate.
		/// </summary>
		public void SetCertificate(CertificateEntry value)
		{
			object disposable = Certificate;
			ValueUtilities.DisposeAndNull(ref disposable);
			Certificate = (CertificateEntry)disposable;
			if (StreamUtils.IsNotNull(value))
			{
				Certificate = new CertificateEntry();
				value.NativeCertificate.Clone((TElX509Certificate)Certificate.NativeCertificate, true);
			}
			return;
		}

		public string GetBaseTime()
		{
			string result = ValueUtilities.FormatDateTime(BaseTime);
			return result;
		}

		/// <summary>
		/// Parses into BaseTime, which only affects dcauth certificate validation.
		/// </summary>
		public void SetBaseTime(string value)
		{
			BaseTime = ValueUtilities.ParseDateTime(value);
			return;
		}

		public bool GetStrictMode()
		{
			bool result = this.Validation.PartialChainAllowed;
			return result;
		}

		public void SetStrictMode(bool value)
		{
			this.Validation.PartialChainAllowed = value;
			return;
		}

		public int GetMaxChainLength()
		{
			int result = this.Validation.ValidationMode;
			return result;
		}

		public void SetMaxChainLength(int value)
		{
			this.Validation.ValidationMode = value;
			return;
		}

		public bool GetRequireRevocationCheck()
		{
			bool result = this.Validation.RequireFullChain;
			return result;
		}

		public void SetRequireRevocationCheck(bool value)
		{
			this.Validation.RequireFullChain = value;
			return;
		}

		public CertificateList2 GetTrustedRoots()
		{
			CertificateList2 result = this.Validation.TrustedCertificates;
			return result;
		}

		public void SetTrustedRoots(CertificateList2 value)
		{
			this.Validation.TrustedCertificates = value;
			return;
		}

		public CertificateList2 GetIntermediateCerts()
		{
			CertificateList2 result = this.Validation.KnownCertificates;
			return result;
		}

		public void SetIntermediateCerts(CertificateList2 value)
		{
			this.Validation.KnownCertificates = value;
			return;
		}

		public CertificateList2 GetDistrustedCerts()
		{
			CertificateList2 result = this.Validation.BlockedCertificates;
			return result;
		}

		public void SetDistrustedCerts(CertificateList2 value)
		{
			this.Validation.BlockedCertificates = value;
			return;
		}

		public CrlList GetValidationPolicy()
		{
			CrlList result = this.Validation.KnownCRLs;
			return result;
		}

		public void SetValidationPolicy(CrlList value)
		{
			this.Validation.KnownCRLs = value;
			return;
		}

		public OcspResponseList GetChainPolicy()
		{
			OcspResponseList result = this.Validation.KnownOCSPs;
			return result;
		}

		public void SetChainPolicy(OcspResponseList value)
		{
			this.Validation.KnownOCSPs = value;
			return;
		}

		public string GetHostName()
		{
			string result = this.Validation.ConfigLabel;
			return result;
		}

		public int GetVerificationStatus()
		{
			int result = this.Validation.ChainDepthLimit;
			return result;
		}

		public int GetRevocationFlags()
		{
			int result = this.Validation.ExtraChainFlags;
			return result;
		}

		public ProxyOptions GetKeyUsagePolicy()
		{
			ProxyOptions result = this.Validation.ValidationCacheState;
			return result;
		}

		public SocketSettingsStore GetNameMatchPolicy()
		{
			SocketSettingsStore result = this.Validation.RevocationCacheState;
			return result;
		}

		public TlsSettingsData GetExtendedPolicy()
		{
			TlsSettingsData result = this.Validation.NetworkSettingsState;
			return result;
		}

		public CertificateList2 GetCertStorage()
		{
			CertificateList2 result = this.TrustedCertificates;
			return result;
		}

		public int GetTimeTolerance()
		{
			int result = this.Validation.GracePeriod;
			return result;
		}

		public void SetTimeTolerance(int value)
		{
			this.Validation.GracePeriod = value;
			return;
		}

		public bool GetAllowSelfSigned()
		{
			bool result = this.Validation.ForceCompleteChainValidation;
			return result;
		}

		public void SetAllowSelfSigned(bool value)
		{
			this.Validation.ForceCompleteChainValidation = value;
			return;
		}

		/// <summary>
		/// Validator settings are checked first, so a validator name would shadow Delta or
		/// BaseTime; the two local entries match case-insensitively and are formatted by the
		/// descriptor, and all other names go to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result = (this.Validation.IsKnownSetting(name))?
				this.Validation.GetSetting(name):
				(ValueUtilities.EqualsIgnoreCase(name, "Delta"))?
					this.GetConverter().FormatLong(this.DeltaSeconds):
					(ValueUtilities.EqualsIgnoreCase(name, "BaseTime"))?
						this.GetConverter().FormatString(ValueUtilities.FormatDateTime(this.BaseTimeValue)):
						base.GetConfig(name);
			return result;
		}

		protected internal override void SetConfig(string name, string value)
		{
			if (this.Validation.IsKnownSetting(name))
			{
				this.Validation.SetSetting(name, value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "Delta"))
			{
				this.DeltaSeconds = this.GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "BaseTime"))
			{
				// The text passes through the converter's FormatRaw before parsing, and the result
				// lands in BaseTimeValue, not BaseTime.
				this.BaseTimeValue = ValueUtilities.ParseDateTime(this.GetConverter().FormatRaw(value));
			}
			else
			{
				base.SetConfig(name, value);
			}
			return;
		}

		/// <summary>
		/// Base state is cleared first, then Reset3 restores this component's defaults.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			this.Reset3();
		}

		/// <summary>
		/// The owner doubles as the event sink when it implements IAuthEvents. The collections and
		/// settings objects are created before Reset3 because Reset3 clears and resets them, and
		/// Certificate starts null so Reset3's SetCertificate(null) has nothing to dispose; Reset3
		/// also creates the validator.
		/// </summary>
		public Authenticator2(object owner, object options) : base(owner, options)
		{
			if (owner is IAuthEvents)
			{
				this.EventSink = (IAuthEvents)owner;
			}
			this.AuthInfo = new AuthInfoData();
			this.Users = new UserCollection();
			this.CurrentUserStore = Users;
			this.DcSettings = new ExternalCryptoSettings();
			this.TrustedCertificates = new CertificateList2();
			this.Certificate = null;
			this.Reset3();
		}

		/// <summary>
		/// Disposes every owned object and nulls its field before the base disposal.
		/// </summary>
		public override void DisposeManaged()
		{
			object disposable = AuthInfo;
			ValueUtilities.DisposeAndNull(ref disposable);
			AuthInfo = (AuthInfoData)disposable;
			disposable = Users;
			ValueUtilities.DisposeAndNull(ref disposable);
			Users = (UserCollection)disposable;
			disposable = DcSettings;
			ValueUtilities.DisposeAndNull(ref disposable);
			DcSettings = (ExternalCryptoSettings)disposable;
			disposable = Certificate;
			ValueUtilities.DisposeAndNull(ref disposable);
			Certificate = (CertificateEntry)disposable;
			disposable = Validation;
			ValueUtilities.DisposeAndNull(ref disposable);
			Validation = (CertificateChainValidator)disposable;
			disposable = TrustedCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			TrustedCertificates = (CertificateList2)disposable;
			base.DisposeManaged();
		}

		public static void RegisterAuthenticator()
		{
			RegisterDescriptor(AuthenticatorDescriptor.Instance36);
		}

		public static void UnregisterAuthenticator()
		{
			UnregisterDescriptor(AuthenticatorDescriptor.Instance36);
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return AuthenticatorDescriptor.Instance36;
		}

		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Singleton factory for the component: Instance36 is built once in the static constructor,
		/// CreateComponent builds an Authenticator2, and GetConverter returns the same instance.
		/// </summary>
		public class AuthenticatorDescriptor : ProviderSettings.ProviderFactory
		{
			public static readonly AuthenticatorDescriptor Instance36;
			protected internal AuthenticatorDescriptor()
			{
			}
			static AuthenticatorDescriptor()
			{
				Instance36 = new AuthenticatorDescriptor();
			}

			public override Type GetComponentType()
			{
				return typeof(Authenticator2);
			}
			public override object CreateComponent(object owner, object options)
			{
				return new Authenticator2(owner, options);
			}
			public override void Open2()
			{
				Authenticator2.RegisterDescriptor(this);
			}
			public override void Close2()
			{
				Authenticator2.UnregisterDescriptor(this);
			}
		}

		/// <summary>
		/// Starts authentication for userId and returns 0 when methods remain to be passed or 1
		/// when the list ends up empty. A user found in Users gets 'password' if a password is set,
		/// followed by 'otp-h' for OtpAlgorithm 1 or 'otp-t' for 2, e.g. 'password;otp-t'; an
		/// unknown user gets DefaultMethod. The AuthStart handler may rewrite the list. The first
		/// method is then prepared and the new state, AuthInfo fields and result replace any
		/// previous run.
		/// </summary>
		public int BegibribeMexation(string userId)
		{
			// Throws for an empty user ID before any state changes.
			if (SBStrUtils.__Global.StringIsEmpty(userId))
			{
				ValueUtilities.ThrowWithCode(50331649, "The user ID is not set");
			}
			int index;
			bool userFound;
			string methods;
			string[] methodsBox;
			AuthState state;
			int result = 1;
			methods = "";
			userFound = false;
			int lastIndex;
			checked
			{
				index = 0;
				if (index <= this.Users.Count - 1)
				{
					lastIndex = this.Users.Count - 1;
					for (;;) 
					{
						if (SBStrUtils.__Global.StringEquals(userId, this.Users.GetUser(index).Name, false))
						{
							if (!SBStrUtils.__Global.StringIsEmpty(this.Users.GetUser(index).Password))
							{
								methods = "password";
							}
							if (this.Users.GetUser(index).OtpAlgorithm == 1)
							{
								if (!SBStrUtils.__Global.StringIsEmpty(methods))
								{
									methods = methods + ";";
								}
								methods = methods + "otp-h";
							}
							else if (this.Users.GetUser(index).OtpAlgorithm == 2)
							{
								if (!SBStrUtils.__Global.StringIsEmpty(methods))
								{
									methods = methods + ";";
								}
								methods = methods + "otp-t";
							}
							userFound = true;
							break;
						}
						if (index == lastIndex)
						{
							break;
						}
						index++;
					}
				}
			}
			// A known user with neither a password nor an OTP algorithm keeps an empty list; only
			// unknown users fall back to DefaultMethod.
			if (SBStrUtils.__Global.StringIsEmpty(methods) && !userFound)
			{
				methods = this.DefaultMethod;
			}
			if (this.EventSink != null)
			{
				methodsBox = ValueUtilities.PackString(methods);
				this.EventSink.FireAuthStart(userId, methodsBox);
				methods = ValueUtilities.UnpackString(methodsBox);
			}
			if (!SBStrUtils.__Global.StringIsEmpty(methods))
			{
				result = 0;
			}
			// MethodValue must be set before BuildAuthMethodParams, which reads it; for
			// 'password;otp-t' it is 'password' and the attempt-start notification lists 'otp-t'
			// as what follows.
			this.AuthInfo.MethodValue = this.GetPrimaryMethod(methods);
			state = new AuthState(userId, SBDateUtils.__Global.DateTimeUtcNow());
			try
			{
				state.AuthMethods = methods;
				if (result == 0)
				{
					state.AuthMethodData = this.BuildAuthMethodParams(userId, this.GetSecondaryMethods(methods));
					// The log record holds the method, its public parameters and its private data.
					state.AddRecord(this.AuthInfo.MethodValue, this.AuthInfo.MethodParamsValue, state.AuthMethodData);
				}
				// The XML is captured before the state object is disposed; the caller passes this
				// string back to ContinueAuthentication.
				this.AuthInfo.StateValue = state.ToXml();
			}
			finally 
			{
				object disposable = state;
				ValueUtilities.DisposeAndNull(ref disposable);
				state = (AuthState)disposable;
			}
			this.AuthInfo.UserIdValue = userId;
			this.AuthInfo.CompletedValue = "";
			this.AuthInfo.RemainingValue = methods;
			this.AuthInfo.ResultValue = result;
			this.AuthInfo.MessageValue = "";
			return result;
		}

		/// <summary>
		/// Checks response against the first method in the state's list and returns 0 when more
		/// steps follow, 1 when all methods passed, or 2 on failure. The state must be the string
		/// from AuthInfo.State left by the previous call, since each call stores a new state there.
		/// For dcauth, a 0 from the exchange keeps the same method current for another round.
		/// </summary>
		public int ContinueAuthentication(string stateData, string response)
		{
			int result = 0;
			// Both checks throw before the state is parsed; the response check runs first.
			if (SBStrUtils.__Global.StringIsEmpty(response))
			{
				ValueUtilities.ThrowWithCode(50331649, "No input data");
			}
			if (SBStrUtils.__Global.StringIsEmpty(stateData))
			{
				ValueUtilities.ThrowWithCode(1048580, "Authentication state is not set");
			}
			AuthState state = new AuthState();
			string method;
			string methods;
			string remaining;
			string[] remainingBox;
			int[] resultBox;
			try
			{
				state.LoadFromXml(stateData);
				methods = state.AuthMethods;
				// Names are compared with the flag true, as in IsCustomMethod, so dispatch and
				// IsCustomMethod agree on which names are built-in.
				method = this.GetPrimaryMethod(methods);
				if (SBStrUtils.__Global.StringEquals(method, "password", true))
				{
					result = this.VerifyPassword(state.UserId, response);
				}
				else if (SBStrUtils.__Global.StringEquals(method, "otp-h", true))
				{
					result = this.VerifyOtpHash(state.UserId, response);
				}
				else if (SBStrUtils.__Global.StringEquals(method, "otp-t", true))
				{
					result = this.VerifyOtpTime(state.UserId, response);
				}
				else if (SBStrUtils.__Global.StringEquals(method, "dcauth", true))
				{
					result = this.ContinueDcAuthentication(response);
				}
				else
				{
					result = this.VerifyCustomMethod(state.UserId, method, response, state.AuthMethodData);
				}
				// Every verdict, failures included, is recorded in the state's log before the list
				// is advanced.
				state.SetLastResult(response, result);
				// A result of 0 keeps the whole list so the same method runs again; 1 or 2 drops
				// the current method, so after a failure the list still moves on while the result
				// stays 2.
				if (result == 0)
				{
					remaining = methods;
				}
				else
				{
					remaining = this.GetSecondaryMethods(methods);
				}
				// Success on one method with others left becomes 0. Example: 'password;otp-t' with
				// a correct password gives remaining 'otp-t' and result 0; a later correct TOTP
				// gives remaining '' and result 1.
				if (!SBStrUtils.__Global.StringIsEmpty(remaining) && (result == 1))
				{
					result = 0;
				}
				// The AuthAttemptResult handler may change both the result and the remaining list;
				// asking to continue with nothing left throws.
				if (this.EventSink != null)
				{
					resultBox = ValueUtilities.PackInt(result);
					remainingBox = ValueUtilities.PackString(remaining);
					this.EventSink.FireAuthAttemptResult(state.UserId, method, resultBox, remainingBox);
					result = ValueUtilities.UnpackInt(resultBox);
					remaining = ValueUtilities.UnpackString(remainingBox);
					if ((result == 0) && SBStrUtils.__Global.StringIsEmpty(remaining))
					{
						ValueUtilities.ThrowWithCode(1048578, "Can't continue authentication with empty authentication methods list");
					}
				}
				// An empty remaining list leaves MethodValue empty. Unlike the start call,
				// BuildAuthMethodParams here receives the full remaining list, current method
				// included.
				this.AuthInfo.MethodValue = this.GetPrimaryMethod(remaining);
				state.AuthMethods = remaining;
				if (result == 0)
				{
					state.AuthMethodData = this.BuildAuthMethodParams(state.UserId, remaining);
					state.AddRecord(this.AuthInfo.MethodValue, this.AuthInfo.MethodParamsValue, state.AuthMethodData);
				}
				this.AuthInfo.StateValue = state.ToXml();
			}
			finally 
			{
				object disposable = state;
				ValueUtilities.DisposeAndNull(ref disposable);
				state = (AuthState)disposable;
			}
			// A separator is always placed before the method, so after the first step
			// CompletedMethods reads ';password'. These updates run only when no exception left
			// the try block.
			this.AuthInfo.CompletedValue = this.AuthInfo.CompletedValue + ";" + method;
			this.AuthInfo.RemainingValue = remaining;
			this.AuthInfo.ResultValue = result;
			this.AuthInfo.MessageValue = "";
			return result;
		}
	}
}
