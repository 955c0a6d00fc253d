/*
 * Produces one-time passwords from a shared secret. The counter generator turns a non-negative int
 * counter into an eight-byte block, most significant byte first, by way of a 16-digit hex string,
 * and hands that block to the byte-array GeneratePassword overload. The time generator first turns
 * a DateTime into a count of whole time steps since the date the code calls UnixTime, then follows
 * the same path. Both classes keep a private copy of the secret and release it in Destroy, and
 * they share FHashAlgorithm, which only the time generator checks against
 * SB_TOTP_SUPPORTED_ALGORITHMS. Each class has a MetaClass singleton that reports its Type and
 * constructs instances.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Globalization;
using global::System.IO;
using global::SBBufferUtils;
using global::SBConstants;
using global::SBMath;
using global::SBMessages;
using global::SBRandom;
using global::SBStrUtils;
using global::SBUtils;
using global::SBBaseClasses;
using global::SBSHA2;
using global::SBSHA3;
using global::SBX509;
using global::SBXMLDefs;
using global::SBEncoding;
using global::SBASN1;
using global::SBCryptoProv;
using global::SBSymmetricCrypto;
using global::SBRDN;
using global::SBASN1Tree;
using global::SBPKCS7Utils;
using global::SBTSPClient;
namespace SBOTPCommon
{
	/// <summary>
	/// This class implements the HMAC-Based generator of one-time passwords as described in RFC
	/// (http://tools.ietf.org/html/rfc4226).
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElHOTPPasswordGenerator : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds the generator's own copy of the secret. The constructor and SetKeySecret fill it
		/// by cloning, and Destroy releases it.
		/// </summary>
		protected internal byte[] FKeySecret;

		/// <summary>
		/// Number of password characters requested; it is stored as given, and this class does no
		/// range check on it.
		/// </summary>
		protected internal int FPasswordLen;

		/// <summary>
		/// Hash algorithm identifier. The constructor sets 29441, the first entry of
		/// SB_TOTP_SUPPORTED_ALGORITHMS; only the time-based subclass exposes it and validates it.
		/// </summary>
		protected internal int FHashAlgorithm;

		
		
		/// <summary>
		/// Returns the stored array itself, not a copy, so changing the returned bytes changes the
		/// secret used for later passwords.
		/// </summary>
		protected internal byte[] GetKeySecret()
		{
			return FKeySecret;
		}
		
		/// <summary>
		/// Clones Value, so later edits to the caller's array do not reach the stored secret.
		/// </summary>
		protected internal void SetKeySecret(byte[] Value)
		{
			FKeySecret = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Contains the secret key used to generate passwords
		/// </summary>
		public byte[] KeySecret
		{
			get
			{
				return GetKeySecret();
			}
			set
			{
				SetKeySecret(value);
			}
		}
		/// <summary>
		/// Contains the length of resulting password
		/// </summary>
		public int PasswordLen
		{
			get
			{
				return FPasswordLen;
			}
			set
			{
				FPasswordLen = value;
			}
		}

		
		public TElHOTPPasswordGenerator(byte[] KeySecret, int PasswordLength)
			: base()
		{
			// Cloned for the same reason as in SetKeySecret: the generator owns its buffer, and
			// Destroy can release it without touching the caller's array.
			FKeySecret = SBBufferUtils.__Global.CloneArray(KeySecret);
			FPasswordLen = PasswordLength;
			FHashAlgorithm = 29441;
		}
		
		public override void Destroy()
		{
			// Releases the secret buffer first, then lets the base class finish disposal.
			SBUtils.__Global.ReleaseArray(ref FKeySecret);
			base.Destroy();
		}

		/// <summary>
		/// Generates password based on counter value
		/// </summary>
		/// <param name="Counter">Current value of counter</param>
		/// <returns>Generated one-time password</returns>
		public string GeneratePassword(int Counter)
		{
			string _GeneratePassword_result = default(string);
			byte[] Data = null;
			string IntHex = null;
			// Negative counters are rejected with EElOTPError; zero is a valid counter.
			if (Counter < 0)
			{
				_GeneratePassword_result = SBStrUtils.__Global.EmptyString;
				throw new EElOTPError(SBOTPCommon.__Global.SB_OTP_ERROR_COUNTER_INCORRECT);
			}
			// Example: Counter 5 gives "0000000000000005", and Base16 decoding turns that into the
			// eight bytes 00 00 00 00 00 00 00 05.
			IntHex = SBUtils.__Global.IntToHex(Counter, 16);
			Data = SBEncoding.__Global.Base16DecodeString(IntHex);
			_GeneratePassword_result = this.GeneratePassword(Data);
			return _GeneratePassword_result;
		}

		
		/// <summary>
		/// Returns the class-reference singleton, so callers can reach ActualType and Create
		/// without naming the concrete type; the time generator overrides this method.
		/// </summary>
		public virtual TElHOTPPasswordGenerator.MetaClass GetMetaClass()
		{
			return TElHOTPPasswordGenerator.MetaClass.Instance;
		}
		
		
		/// <summary>
		/// One static Instance per class. It converts implicitly to the class's Type, and Create
		/// builds a new generator of that class from a secret and a length.
		/// </summary>
		public class MetaClass
		{
			public static readonly TElHOTPPasswordGenerator.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}

			

			
			static MetaClass()
			{
				Instance = new TElHOTPPasswordGenerator.MetaClass();
			}
			
			public virtual Type ActualType()
			{
				return typeof(TElHOTPPasswordGenerator);
			}

			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			
			public virtual object Create(byte[] KeySecret, int PasswordLength)
			{
				return new TElHOTPPasswordGenerator(KeySecret, PasswordLength);
			}
		}
	}

	/// <summary>
	/// This class implements the Time-Based generator of one-time passwords as described in RFC
	/// (http://tools.ietf.org/html/rfc6238).
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElTOTPPasswordGenerator : TElHOTPPasswordGenerator
	{
		/// <summary>
		/// Length of one time step in seconds. The constructor sets 30, and
		/// GeneratePassword(DateTime) throws if the value is zero or negative.
		/// </summary>
		protected internal int FTimeInterval;

		/// <summary>
		/// Specifies the time interval that is used to generate new passwords. 30 seconds is recommended.
		/// </summary>
		public int TimeInterval
		{
			get
			{
				return FTimeInterval;
			}
			set
			{
				FTimeInterval = value;
			}
		}
		/// <summary>
		/// Contains the type of hash algorithm to use in key generation.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

		/// <summary>
		/// Scans SB_TOTP_SUPPORTED_ALGORITHMS in order and stops at the first equal entry; a null
		/// list yields false. When a dumper is present and its level is not ddlNone, the input and
		/// the result are logged at debug level.
		/// </summary>
		protected internal bool IsAlgorithmSupported(int Algorithm)
		{
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPCommon", "TElTOTPPasswordGenerator", "IsAlgorithmSupported", "Algorithm: " + SBStrUtils.__Global.IntToStr(Algorithm));
			}
			int i = 0;
			bool Result = false;
			if (SBOTPCommon.__Global.SB_TOTP_SUPPORTED_ALGORITHMS != default(int[]))
			{
				for (i = 0; i <= (int)SBOTPCommon.__Global.SB_TOTP_SUPPORTED_ALGORITHMS.Length - 1; i++)
				{
					if (Algorithm == SBOTPCommon.__Global.SB_TOTP_SUPPORTED_ALGORITHMS[i])
					{
						Result = true;
						break;
					}
				}
			}
			if (SBDumper.__Global.Dumper() != default(SBDumper.TElDumper) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBOTPCommon", "TElTOTPPasswordGenerator", "IsAlgorithmSupported", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}

		
		public TElTOTPPasswordGenerator(byte[] KeySecret, int PasswordLength)
			: base(KeySecret, PasswordLength)
		{
			// The base constructor has already cloned the secret and set the default algorithm, so
			// only the step length is added here.
			FTimeInterval = 30;
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Generates password based on the current time
		/// </summary>
		/// <param name="Time">Current date and time</param>
		/// <returns>Generated password</returns>
		public string GeneratePassword(DateTime Time)
		{
			string _GeneratePassword_result = default(string);
			byte[] Data = null;
			int T = 0;
			string TimeHex = null;
			DateTime UnixTime = default(DateTime);
			TimeSpan D = default(TimeSpan);
			// The algorithm is checked before the interval, and each check throws EElOTPError with
			// its own message before any time arithmetic runs.
			if (!this.IsAlgorithmSupported(FHashAlgorithm))
			{
				_GeneratePassword_result = SBStrUtils.__Global.EmptyString;
				throw new EElOTPError(SBOTPCommon.__Global.SB_OTP_ERROR_NOT_SUPPORTED_ALGORITHM);
			}
			if (FTimeInterval <= 0)
			{
				_GeneratePassword_result = SBStrUtils.__Global.EmptyString;
				throw new EElOTPError(SBOTPCommon.__Global.SB_OTP_INVALID_TIME_INTERVAL);
			}
			// D is the span from the OLE Automation date 25569.0 to Time.
			UnixTime = SBDateUtils.__Global.DateTimeFromOADate(25569.0);
			D = Time.Subtract(UnixTime);
			// Adds up the whole seconds of D, dropping fractions, then divides by FTimeInterval
			// using integer division. Example: a span of 1 day 0:01:35 with a 30-second interval
			// gives (86400 + 60 + 35) / 30 = 86495 / 30 = 2883.
			T = (D.Days * 86400 + D.Hours * 3600 + D.Minutes * 60 + D.Seconds) / FTimeInterval;
			// Uses the same 16-digit hex to eight-byte encoding as the counter overload, so a step
			// count and a counter of equal value feed identical bytes to GeneratePassword.
			TimeHex = SBUtils.__Global.IntToHex(T, 16);
			Data = SBEncoding.__Global.Base16DecodeString(TimeHex);
			_GeneratePassword_result = this.GeneratePassword(Data);
			return _GeneratePassword_result;
		}

		
		public override TElHOTPPasswordGenerator.MetaClass GetMetaClass()
		{
			return TElTOTPPasswordGenerator.MetaClass.Instance;
		}
		
		
		/// <summary>
		/// Overrides ActualType and Create, so the inherited factory interface builds
		/// TElTOTPPasswordGenerator instances.
		/// </summary>
		public new class MetaClass : TElHOTPPasswordGenerator.MetaClass
		{
			public static new readonly TElTOTPPasswordGenerator.MetaClass Instance;
			
			protected internal MetaClass()
			{
			}

			

			
			static MetaClass()
			{
				Instance = new TElTOTPPasswordGenerator.MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElTOTPPasswordGenerator);
			}

			
			public override object Create(byte[] KeySecret, int PasswordLength)
			{
				return new TElTOTPPasswordGenerator(KeySecret, PasswordLength);
			}
		}
	}

	/// <summary>
	/// Holds the message texts passed to EElOTPError and the algorithm identifiers.
	/// SB_TOTP_SUPPORTED_ALGORITHMS is the list that IsAlgorithmSupported scans.
	/// </summary>
	public static class __Global
	{
		public const string SB_OTP_ERROR_NOT_SUPPORTED_ALGORITHM = "Algorithm is not supported";
		
		public const string SB_OTP_ERROR_KEY_EMPTY = "Key secret is not set";
		
		public const string SB_OTP_ERROR_NO_PASSWORD_LENGTH = "Password length is not set";
		
		public const string SB_OTP_ERROR_DATA_TOO_LONG = "Hashed data is too long";
		
		public const string SB_OTP_ERROR_DATA_EMPTY = "Hashed data is empty";
		
		public const string SB_OTP_ERROR_COUNTER_INCORRECT = "Counter value is incorrect";
		
		public const string SB_OTP_NO_USER_STORAGE = "User storage is not set";
		
		public const string SB_OTP_EMPTY_USER_STORAGE = "User storage is empty";
		
		public const string SB_OTP_NO_FIND_USER = "User is not found in storage";
		
		public const string SB_OTP_INVALID_TYPE_CAST = "Invalid type cast";
		
		public const string SB_OTP_INVALID_TIME_INTERVAL = "Time interval length must be more than 0";
		
		public const int SB_ALGORITHM_OTP_BASE = 30464;

		public const short SB_ALGORITHM_OTP_HMAC_BASED = 30465;

		public const short SB_ALGORITHM_OTP_TIME_BASED = 30466;

		public static readonly int[] SB_TOTP_SUPPORTED_ALGORITHMS = new int[]{29441, 29443, 29445};

	}
}
