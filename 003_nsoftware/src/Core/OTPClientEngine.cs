/*
 * Holds the settings for one-time password generation (key bytes, password length and an optional
 * base time) and turns them into HOTP or TOTP codes. Each Generate call first checks the key and
 * the length. It then builds a TElHOTPClient or TElTOTPClient from the current fields, asks it for
 * a password and disposes it in a finally block, so no client outlives the call. The constructor
 * and ClearState both run ResetDefaults4. EngineFactory's single static instance is what
 * GetConverter returns and what Register and Unregister pass on.
 */
using System;
using SBOTPClient;

namespace Core
{
	[TypeInfoAttribute("OTPClient", 4611, "")]
	public class OTPClientEngine : ProviderSettings
	{
		/// <summary>
		/// Set only when the owner given to the constructor implements IBasicEvents2; otherwise it
		/// stays null.
		/// </summary>
		protected internal IBasicEvents2 Owner;
		protected internal byte[] SecretKey;
		protected internal int PasswordLength2;
		/// <summary>
		/// An empty date means no base time was set, and GenerateTOTPPassword then calls the
		/// client's GetPassword with no time argument.
		/// </summary>
		protected internal DateTime BaseTimeValue;
		/// <summary>
		/// Defaults applied at construction and by ClearState: an empty key, a password length of 8
		/// and an empty base time.
		/// </summary>
		internal void ResetDefaults4()
		{
			SecretKey = SBUtils.__Global.EmptyArray();
			PasswordLength2 = 8;
			BaseTimeValue = SBDateUtils.__Global.EmptyDateTime();
		}
		/// <summary>
		/// Returns the stored array itself, so a caller that changes its bytes changes the key used
		/// by later Generate calls.
		/// </summary>
		public byte[] GetKeySecret()
		{
			byte[] result = SecretKey;
			return result;
		}
		public void SetKeySecret(byte[] value)
		{
			SecretKey = SBBufferUtils.__Global.CloneArray(value);
		}
		/// <summary>
		/// Range form of SetKeySecret; offset and count go straight to CloneArray with no checks in
		/// this method.
		/// </summary>
		public void SetKeySecretRange(byte[] value, int offset, int count)
		{
			SecretKey = SBBufferUtils.__Global.CloneArray(value, offset, count);
		}
		public int GetPasswordLength()
		{
			int result = PasswordLength2;
			return result;
		}
		/// <summary>
		/// No validation here: zero or negative lengths are accepted and only rejected when a
		/// password is generated.
		/// </summary>
		public void SetPasswordLength(int value)
		{
			PasswordLength2 = value;
		}
		/// <summary>
		/// The base time is kept as a DateTime and converted to and from text by
		/// ValueUtilities.FormatDateTime and ParseDateTime.
		/// </summary>
		public string GetBaseTime()
		{
			string result = ValueUtilities.FormatDateTime(BaseTimeValue);
			return result;
		}
		public void SetBaseTime(string value)
		{
			BaseTimeValue = ValueUtilities.ParseDateTime(value);
		}
		protected internal override string GetConfig(string name)
		{
			string result = base.GetConfig(name);
			return result;
		}
		protected internal override void SetConfig(string name, string value)
		{
			base.SetConfig(name, value);
		}
		/// <summary>
		/// Base state is cleared first and the engine fields are reset after it, so a Generate call
		/// fails on the empty key until a new key is set.
		/// </summary>
		protected internal override void ClearState()
		{
			OTPClientEngine self = this;
			base.ClearState();
			self.ResetDefaults4();
		}
		/// <summary>
		/// Fields are reset to defaults before RetrieverRegistrar's EnsureInitialized runs.
		/// </summary>
		public OTPClientEngine(object owner, object syncRoot) : base(owner, syncRoot)
		{
			OTPClientEngine self = this;
			if (owner is IBasicEvents2) {
				Owner = (IBasicEvents2)owner;
			}
			self.ResetDefaults4();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		public static void Register()
		{
			AddToRegistry(OTPClientEngine.EngineFactory.Instance16);
		}
		public static void Unregister()
		{
			RemoveFromRegistry(OTPClientEngine.EngineFactory.Instance16);
		}
		[MethodInfoAttribute("GenerateHOTPPassword")]
		public string GenerateHOTPPassword(int counter)
		{
			byte[] key = SecretKey;
			int keyLength;
			if (key != null) {
				keyLength = key.Length;
			} else {
				keyLength = 0;
			}
			if (keyLength == 0)
				ValueUtilities.ThrowWithCode(1048578, "Key secret is empty");
			if (PasswordLength2 <= 0)
				ValueUtilities.ThrowWithCode(1048578, "The password length is not set or is negative");
			TElHOTPClient client = new TElHOTPClient(SecretKey, PasswordLength2);
			string result = default;
			try
			{
				try
				{
					result = client.GetPassword(counter);
				} catch (Exception e) {
					StreamUtils.RethrowIfError(e);
				}
			} finally {
				// DisposeAndNull takes a ref object, so the client goes through an object variable
				// and the nulled reference is cast back.
				object disposable = client;
				ValueUtilities.DisposeAndNull(ref disposable);
				client = ((TElHOTPClient)disposable);
			}
			return result;
		}
		[MethodInfoAttribute("GenerateTOTPPassword")]
		public string GenerateTOTPPassword(int timeInterval, string hashAlgorithm)
		{
			byte[] key = SecretKey;
			int keyLength;
			if (key != null) {
				keyLength = key.Length;
			} else {
				keyLength = 0;
			}
			if (keyLength == 0)
				ValueUtilities.ThrowWithCode(1048578, "Key secret is empty");
			if (PasswordLength2 <= 0)
				ValueUtilities.ThrowWithCode(1048578, "The password length is not set or is negative");
			TElTOTPClient client = new TElTOTPClient(SecretKey, PasswordLength2);
			string result = default;
			try
			{
				client.HashAlgorithm = HashAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm);
				client.TimeInterval = timeInterval;
				try
				{
					// An empty BaseTimeValue selects the no-argument GetPassword; a set base time
					// is passed to the client instead.
					if (SBDateUtils.__Global.IsEmptyDateTime(BaseTimeValue)) {
						result = client.GetPassword();
					} else {
						result = client.GetPassword(BaseTimeValue);
					}
				} catch (Exception e) {
					StreamUtils.RethrowIfError(e);
				}
			} finally {
				object disposable = client;
				ValueUtilities.DisposeAndNull(ref disposable);
				client = ((TElTOTPClient)disposable);
			}
			return result;
		}
		/// <summary>
		/// Property forms of the Get/Set pairs above; each accessor only calls its method.
		/// </summary>
		public byte[] KeySecret
		{
			get
			{
				OTPClientEngine self = this;
				return self.GetKeySecret();
			}
			set
			{
				OTPClientEngine self = this;
				self.SetKeySecret(value);
			}
		}
		public int PasswordLength
		{
			get
			{
				OTPClientEngine self = this;
				return self.GetPasswordLength();
			}
			set
			{
				OTPClientEngine self = this;
				self.SetPasswordLength(value);
			}
		}
		public string BaseTime
		{
			get
			{
				OTPClientEngine self = this;
				return self.GetBaseTime();
			}
			set
			{
				OTPClientEngine self = this;
				self.SetBaseTime(value);
			}
		}
		public override ComponentBase.ValueConverter GetConverter()
		{
			return OTPClientEngine.EngineFactory.Instance16;
		}
		public static void AddToRegistry(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}
		public static void RemoveFromRegistry(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}
		/// <summary>
		/// The static constructor creates Instance16 once; CreateComponent builds a new engine for
		/// every call with the given owner and sync root.
		/// </summary>
		public class EngineFactory : ProviderFactory
		{
			public static readonly EngineFactory Instance16;
			protected internal EngineFactory()
			{
			}
			static EngineFactory()
			{
				Instance16 = new EngineFactory();
			}
			public override Type GetComponentType()
			{
				return typeof(OTPClientEngine);
			}
			public override object CreateComponent(object owner, object syncRoot)
			{
				return new OTPClientEngine(owner, syncRoot);
			}
			public override void Open2()
			{
				OTPClientEngine.AddToRegistry(this);
			}
			public override void Close2()
			{
				OTPClientEngine.RemoveFromRegistry(this);
			}
		}
	}
}
