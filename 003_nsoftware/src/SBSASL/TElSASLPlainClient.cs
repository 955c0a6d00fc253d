/*
 * Implements the client side of the SASL PLAIN exchange. The first ProcessChallenge call packs the
 * user name and password into one message and marks the exchange complete, and any later call
 * yields an empty response. UserName and Password are kept in the base class's named value store
 * through its indexer, while ProcessChallenge fetches them through RequestValue. The nested
 * MetaClass supplies a shared instance that reports this type and can create new clients.
 */
namespace SBSASL
{
	using System;
	using System.IO.Pipes;
	using SBUtils;
	using SBStrUtils;
	using SBEncoding;
	using SBRandom;
	using SBMD;
	using SBDSA;
	using SBMath;
	using SBBLAKE2;
	using SBSHA3;
	using SBAES;
	using SBDES;
	using SBPKCS12;
	using SBRSA;
	using SBConstants;
	using SBGOSTCommon;
	using SBOCSPCommon;
	using SBX509;
	using System.Runtime.Versioning;

	/// <summary>
	/// PLAIN mechanism client-side engine.
	/// </summary>
	public class TElSASLPlainClient : TElSASLClient
	{
		/// <summary>
		/// False until ProcessChallenge builds the credential message; nothing in this class sets
		/// it back to false, so one instance sends credentials only once.
		/// </summary>
		internal bool FComplete;

		internal string GetPassword()
		{
			TElSASLPlainClient @self = this;
			string AValue = @self["Password"];
			return AValue;
		}

		internal string GetUserName()
		{
			TElSASLPlainClient @self = this;
			string AValue = @self["UserName"];
			return AValue;
		}

		internal void SetPassword(string AValue)
		{
			TElSASLPlainClient @self = this;
			@self["Password"] = AValue;
		}

		internal void SetUserName(string AValue)
		{
			TElSASLPlainClient @self = this;
			@self["UserName"] = AValue;
		}

		protected internal override bool GetComplete()
		{
			bool Result = FComplete;
			return Result;
		}

		protected internal override string GetMechanismName()
		{
			string Result = "PLAIN";
			return Result;
		}

		/// <summary>
		/// Initializes PLAIN mechanism instance.
		/// </summary>
		public TElSASLPlainClient() : base()
		{
			this.FComplete = false;
		}

		/// <summary>
		/// Processes the challenge data (server message) and generates response to send to the server.
		/// </summary>
		/// <param name="Challenge">Input buffer containing the server message.</param>
		/// <param name="Response">Output buffer containing the response to send to the server. May be empty.</param>
		public override void ProcessChallenge(byte[] Challenge, out byte[] Response)
		{

			byte[] userName = SBUtils.__Global.EmptyArray();

			byte[] password = SBUtils.__Global.EmptyArray();

			Response = SBUtils.__Global.EmptyArray();

			if (!FComplete)
			{
				userName = SBUtils.__Global.BytesOfString(RequestValue("UserName"));
				password = SBUtils.__Global.BytesOfString(RequestValue("Password"));
				// The buffer holds one zero byte, the user name, a second zero byte and the
				// password, which is the PLAIN layout with an empty authorization identity. If the
				// two strings give 2 and 3 bytes, the buffer is 2 + 3 + 2 = 7 bytes: 0, two name
				// bytes, 0, three password bytes. A null result from BytesOfString counts as
				// length 0.
				SBUtils.__Global.SetLength(ref Response, ((userName != null) ? ((System.Array)userName).Length : 0) + ((password != null) ? ((System.Array)password).Length : 0) + 2);
				int L = 0;
				// This leading zero is the empty authorization identity.
				Response[L] = 0;
				L++;
				if (((userName != null) ? ((System.Array)userName).Length : 0) > 0)
				{
					SBBufferUtils.__Global.SBMove(userName, 0, Response, L, ((userName != null) ? ((System.Array)userName).Length : 0));
				}

				L += (userName != null) ? ((System.Array)userName).Length : 0;
				// Separator between user name and password; L already points just past the user
				// name bytes.
				Response[L] = 0;
				L++;
				if (((password != null) ? ((System.Array)password).Length : 0) > 0)
				{
					SBBufferUtils.__Global.SBMove(password, 0, Response, L, ((password != null) ? ((System.Array)password).Length : 0));
				}

				// Set only after the message is fully built, so GetComplete reports true from here
				// on.
				FComplete = true;
			}
			else
			{
				// Once complete, every further challenge gets an empty response.
				SBUtils.__Global.SetLength(ref Response, 0);
			}
		}

		/// <summary>
		/// Holds password.
		/// </summary>
		public string Password
		{
			get
			{
				TElSASLPlainClient @self = this;
				return @self.GetPassword();
			}

			set
			{
				TElSASLPlainClient @self = this;
				@self.SetPassword(value);
			}
		}

		/// <summary>
		/// Holds user name.
		/// </summary>
		public string UserName
		{
			get
			{
				TElSASLPlainClient @self = this;
				return @self.GetUserName();
			}

			set
			{
				TElSASLPlainClient @self = this;
				@self.SetUserName(value);
			}
		}
		/// <summary>
		/// The metaclass of <see cref='TElSASLPlainClient'/>.
		/// </summary>
		public new class MetaClass : TElSASLClient.MetaClass
		{
			public static readonly TElSASLPlainClient.MetaClass Instance;
			protected internal MetaClass() : base() { }
			static MetaClass()
			{
				Instance = new TElSASLPlainClient.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElSASLPlainClient);
			}

			/// <summary>
			/// Uses the parameterless constructor, so each new client starts with FComplete false.
			/// </summary>
			public override object CreateInstance()
			{
				return new TElSASLPlainClient();
			}
		}
		public override TElSASLClient.MetaClass GetMetaClass() { return TElSASLPlainClient.MetaClass.Instance; }
	}
}
