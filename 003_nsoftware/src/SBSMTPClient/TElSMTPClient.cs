// Absent from the first commit: the SMTP client class of the SBSMTPClient unit is in no file of the repo.
// Written from its callers (Core/SBSMTPClient.cs, the SMTPClient engine, and Core/SmtpExtensionInfo.cs), in the shape of
// the unit's POP3 sibling (TElPOP3Client on the simple SSL client): RFC 5321 over the connection the base class opens.
// Open reads the greeting, says EHLO (HELO when EHLO is refused) and reads the extensions, and upgrades with STARTTLS
// for explicit TLS. Login authenticates with the method of highest priority the server offers (SASL mechanism, PLAIN,
// LOGIN). Send takes a whole message: the envelope (MAIL FROM/RCPT TO) comes from its From/Sender and To/Cc/Bcc
// headers, Bcc is removed when RemoveBCC is set, and the data goes by DATA (dot-stuffed) or, with AllowBinaryMode and
// the server's CHUNKING, by BDAT chunks. Replies outside the expected class raise EElSMTPError with the server's reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SBSMTPClient
{
	public delegate void TSBSMTPDataEvent(object Sender, byte[] Data);

	public class TElSMTPClient : SBSimpleSSL.TElCustomSimpleSSLClient
	{
		const int ERROR_REPLY = 169985;
		const int ERROR_AUTH = 169986;
		const int ERROR_ADDRESS = 169987;

		byte[] FBuffer = new byte[4096];
		int FBufferFirst, FBufferLast;
		readonly Dictionary<string, int> FSASLPriorities = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		protected internal bool FUseSSL;
		protected internal SBSSLCommon.TSBSSLMode FSSLMode;
		protected internal TSBSMTPDataEvent FOnSent;
		protected internal TSBSMTPDataEvent FOnReceived;
		protected internal SBTypes.TSBProgressEvent FOnProgress;

		public string Domain = "";
		public string Username = "";
		public string Password = "";
		public bool AllowAuthentication;
		public bool ForceAuthentication;
		public bool AllowBinaryMode;
		public int BinaryChunkSize = 65536;
		public bool RemoveBCC = true;
		public int SendBufferSize = 1048576;
		public short DSNOptions;
		public short DSNReturnType;
		public int AuthPlainPriority;
		public int AuthLoginPriority;
		public int AuthSASLPriority;

		public string LastReply { get; protected set; }
		public bool ExtensionEHLOSupported { get; protected set; }
		public bool ExtensionAuthLoginSupported { get; protected set; }
		public bool ExtensionAuthPlainSupported { get; protected set; }
		public bool ExtensionSASLLoginSupported { get; protected set; }
		public bool ExtensionBinarySupported { get; protected set; }
		public bool ExtensionChunkingSupported { get; protected set; }
		public bool ExtensionDSNSupported { get; protected set; }
		public bool ExtensionSizeSupported { get; protected set; }
		public bool ExtensionStatusCodesSupported { get; protected set; }
		public bool Extension8BitMimeSupported { get; protected set; }
		public bool ExtensionStartTLSSupported { get; protected set; }
		public int MaxMessageSize { get; protected set; }
		public string[] ExtSASLMechanisms { get; protected set; }

		public TElSMTPClient() : base()
		{
			Enabled = false;
		}

		public bool UseSSL
		{
			get { return FUseSSL; }
			set { FUseSSL = value; }
		}

		public SBSSLCommon.TSBSSLMode SSLMode
		{
			get { return FSSLMode; }
			set { FSSLMode = value; }
		}

		public event TSBSMTPDataEvent OnSent { add { FOnSent += value; } remove { FOnSent -= value; } }
		public event TSBSMTPDataEvent OnReceived { add { FOnReceived += value; } remove { FOnReceived -= value; } }
		public event SBTypes.TSBProgressEvent OnProgress { add { FOnProgress += value; } remove { FOnProgress -= value; } }

		/// <summary>Enables a SASL mechanism by name (it is used with AuthSASLPriority when the server offers it).</summary>
		public bool this[string Mechanism]
		{
			get { return FSASLPriorities.ContainsKey(Mechanism); }
			set
			{
				if (value) { if (!FSASLPriorities.ContainsKey(Mechanism)) FSASLPriorities[Mechanism] = 0; }
				else FSASLPriorities.Remove(Mechanism);
			}
		}

		public void set_SASLMechanismPriorities(string Mechanism, int Priority)
		{
			FSASLPriorities[Mechanism] = Priority;
		}

		public void ClearSASLMechanisms()
		{
			FSASLPriorities.Clear();
		}

		public override void Open()
		{
			FBufferFirst = FBufferLast = 0;
			Enabled = FUseSSL && FSSLMode != SBSSLCommon.TSBSSLMode.smExplicit && FSSLMode != SBSSLCommon.TSBSSLMode.smNone;
			base.Open();
			ExpectReply(ReadReply(), 2);
			Hello();
			if (FUseSSL && FSSLMode == SBSSLCommon.TSBSSLMode.smExplicit)
			{
				ExpectReply(Command("STARTTLS"), 2);
				StartTLS();
				Hello();
			}
		}

		public override void Close(bool Silent = false)
		{
			if (Active)
			{
				try
				{
					Command("QUIT");
				}
				catch (Exception)
				{
					if (!Silent)
						throw;
				}
			}
			base.Close(Silent);
		}

		/// <summary>Authenticates with the allowed method of highest priority that the server offers.</summary>
		public void Login()
		{
			if (!AllowAuthentication)
				return;
			string Mechanism = null;
			int Best = 0;
			if (AuthSASLPriority > 0 && ExtSASLMechanisms != null)
				foreach (string M in ExtSASLMechanisms)
				{
					int P;
					if (FSASLPriorities.TryGetValue(M, out P) && P >= Best && !IsBuiltIn(M))
					{
						Mechanism = M;
						Best = AuthSASLPriority;
					}
				}
			if (AuthPlainPriority > Best && ExtensionAuthPlainSupported)
			{
				Mechanism = "PLAIN";
				Best = AuthPlainPriority;
			}
			if (AuthLoginPriority > Best && ExtensionAuthLoginSupported)
			{
				Mechanism = "LOGIN";
				Best = AuthLoginPriority;
			}
			if (Mechanism == null)
			{
				if (ForceAuthentication)
					throw new EElSMTPError(ERROR_AUTH, "No authentication method allowed is supported by the server");
				return;
			}
			string Reply;
			if (Mechanism == "PLAIN")
				Reply = Command("AUTH PLAIN " + Base64("\0" + Username + "\0" + Password));
			else if (Mechanism == "LOGIN")
			{
				Reply = Command("AUTH LOGIN");
				if (ReplyCode(Reply) == 334)
					Reply = Command(Base64(Username));
				if (ReplyCode(Reply) == 334)
					Reply = Command(Base64(Password));
			}
			else
				Reply = SASLLogin(Mechanism);
			if (ReplyCode(Reply) != 235)
				throw new EElSMTPError(ERROR_AUTH, "Authentication failed. Server says: {0}", Reply);
		}

		/// <summary>Sends a whole message (header and body, CRLF lines) from Stream.</summary>
		public void Send(Stream Stream)
		{
			MemoryStream Source = new MemoryStream();
			Stream.CopyTo(Source);
			byte[] Data = Source.ToArray();
			int BodyStart;
			List<string> Header = ReadHeader(Data, out BodyStart);
			string From = null;
			List<string> Recipients = new List<string>();
			StringBuilder Head = new StringBuilder();
			foreach (string Field in Header)
			{
				int Colon = Field.IndexOf(':');
				string Name = Colon > 0 ? Field.Substring(0, Colon).Trim() : "";
				string Value = Colon > 0 ? Field.Substring(Colon + 1) : "";
				if (Name.Equals("From", StringComparison.OrdinalIgnoreCase) && From == null ||
					Name.Equals("Sender", StringComparison.OrdinalIgnoreCase))
				{
					List<string> A = Addresses(Value);
					if (A.Count > 0)
						From = A[0];
				}
				else if (Name.Equals("To", StringComparison.OrdinalIgnoreCase) || Name.Equals("Cc", StringComparison.OrdinalIgnoreCase) ||
					Name.Equals("Bcc", StringComparison.OrdinalIgnoreCase))
					Recipients.AddRange(Addresses(Value));
				if (!(RemoveBCC && Name.Equals("Bcc", StringComparison.OrdinalIgnoreCase)))
					Head.Append(Field).Append("\r\n");
			}
			if (From == null)
				throw new EElSMTPError(ERROR_ADDRESS, "The message has no sender address");
			if (Recipients.Count == 0)
				throw new EElSMTPError(ERROR_ADDRESS, "The message has no recipient addresses");
			Head.Append("\r\n");
			MemoryStream Message = new MemoryStream();
			byte[] HeadBytes = SBUtils.__Global.BytesOfString(Head.ToString());
			Message.Write(HeadBytes, 0, HeadBytes.Length);
			Message.Write(Data, BodyStart, Data.Length - BodyStart);
			Data = Message.ToArray();

			string Mail = "MAIL FROM:<" + From + ">";
			if (ExtensionSizeSupported)
				Mail += " SIZE=" + Data.Length;
			if (ExtensionDSNSupported && DSNReturnType != 0)
				Mail += DSNReturnType == 1 ? " RET=FULL" : " RET=HDRS";
			bool Binary = AllowBinaryMode && ExtensionChunkingSupported;
			if (Binary && ExtensionBinarySupported)
				Mail += " BODY=BINARYMIME";
			else if (Extension8BitMimeSupported && Has8Bit(Data))
				Mail += " BODY=8BITMIME";
			ExpectReply(Command(Mail), 2);
			foreach (string R in Recipients)
			{
				string Rcpt = "RCPT TO:<" + R + ">";
				if (ExtensionDSNSupported && DSNOptions != 0)
					Rcpt += " NOTIFY=" + ((DSNOptions & 1) != 0 ? "SUCCESS," : "") + ((DSNOptions & 2) != 0 ? "FAILURE," : "") + ((DSNOptions & 4) != 0 ? "DELAY," : "");
				ExpectReply(Command(Rcpt.TrimEnd(',')), 2);
			}
			if (Binary)
			{
				int Chunk = BinaryChunkSize > 0 ? BinaryChunkSize : Data.Length;
				for (int Pos = 0; Pos < Data.Length || Pos == 0; Pos += Chunk)
				{
					int N = Math.Min(Chunk, Data.Length - Pos);
					bool Last = Pos + N >= Data.Length;
					SendRaw(SBUtils.__Global.BytesOfString("BDAT " + N + (Last ? " LAST" : "") + "\r\n"));
					SendRaw(SBStrUtils.__Global.SBCopy(Data, Pos, N));
					ExpectReply(ReadReply(), 2);
					Progress(Data.Length, Pos + N);
					if (Last)
						break;
				}
				return;
			}
			ExpectReply(Command("DATA"), 3);
			MemoryStream Out = new MemoryStream();
			bool LineStart = true;
			foreach (byte B in Data)
			{
				if (LineStart && B == (byte)'.')
					Out.WriteByte((byte)'.');
				Out.WriteByte(B);
				LineStart = B == (byte)'\n';
			}
			if (!LineStart)
				Out.Write(new byte[] { 13, 10 }, 0, 2);
			Out.Write(new byte[] { (byte)'.', 13, 10 }, 0, 3);
			byte[] Wire = Out.ToArray();
			int Step = SendBufferSize > 0 ? SendBufferSize : Wire.Length;
			for (int Pos = 0; Pos < Wire.Length; Pos += Step)
			{
				SendRaw(SBStrUtils.__Global.SBCopy(Wire, Pos, Math.Min(Step, Wire.Length - Pos)));
				Progress(Wire.Length, Math.Min(Wire.Length, Pos + Step));
			}
			ExpectReply(ReadReply(), 2);
		}

		static bool IsBuiltIn(string Mechanism)
		{
			return Mechanism.Equals("PLAIN", StringComparison.OrdinalIgnoreCase) || Mechanism.Equals("LOGIN", StringComparison.OrdinalIgnoreCase);
		}

		string SASLLogin(string Mechanism)
		{
			SBSASL.TElSASLClient Client = SBSASL.__Global.CreateSASLClient(Mechanism);
			if (Client == null)
				throw new EElSMTPError(ERROR_AUTH, "SASL mechanism {0} is not supported", Mechanism);
			Client.SetValue("Username", Username);
			Client.SetValue("Password", Password);
			byte[] Response;
			Client.ProcessChallenge(new byte[0], out Response);
			string Reply = Command("AUTH " + Mechanism + ((Response != null && Response.Length > 0) ? " " + SBEncoding.__Global.Base64EncodeArray(Response) : ""));
			while (ReplyCode(Reply) == 334 && !Client.Complete)
			{
				Client.ProcessChallenge(Convert.FromBase64String(Reply.Substring(4).Trim()), out Response);
				Reply = Command(SBEncoding.__Global.Base64EncodeArray(Response ?? new byte[0]));
			}
			return Reply;
		}

		void Hello()
		{
			string Name = string.IsNullOrEmpty(Domain) ? "localhost" : Domain;
			string Reply = Command("EHLO " + Name);
			ExtensionEHLOSupported = ReplyCode(Reply) / 100 == 2;
			ExtensionAuthLoginSupported = ExtensionAuthPlainSupported = ExtensionSASLLoginSupported = ExtensionBinarySupported =
				ExtensionChunkingSupported = ExtensionDSNSupported = ExtensionSizeSupported = ExtensionStatusCodesSupported =
				Extension8BitMimeSupported = ExtensionStartTLSSupported = false;
			MaxMessageSize = 0;
			ExtSASLMechanisms = new string[0];
			if (!ExtensionEHLOSupported)
			{
				ExpectReply(Command("HELO " + Name), 2);
				return;
			}
			string[] Lines = Reply.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 1; i < Lines.Length; i++)
			{
				string[] Words = Lines[i].Substring(Math.Min(4, Lines[i].Length)).Split(new[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
				if (Words.Length == 0)
					continue;
				switch (Words[0].ToUpperInvariant())
				{
					case "AUTH":
						List<string> Mechs = new List<string>();
						for (int k = 1; k < Words.Length; k++)
						{
							string M = Words[k].ToUpperInvariant();
							if (M == "PLAIN") ExtensionAuthPlainSupported = true;
							else if (M == "LOGIN") ExtensionAuthLoginSupported = true;
							if (!Mechs.Contains(M)) Mechs.Add(M);
						}
						ExtSASLMechanisms = Mechs.ToArray();
						ExtensionSASLLoginSupported = Mechs.Count > 0;
						break;
					case "SIZE":
						ExtensionSizeSupported = true;
						int Size;
						if (Words.Length > 1 && int.TryParse(Words[1], out Size))
							MaxMessageSize = Size;
						break;
					case "8BITMIME": Extension8BitMimeSupported = true; break;
					case "BINARYMIME": ExtensionBinarySupported = true; break;
					case "CHUNKING": ExtensionChunkingSupported = true; break;
					case "DSN": ExtensionDSNSupported = true; break;
					case "ENHANCEDSTATUSCODES": ExtensionStatusCodesSupported = true; break;
					case "STARTTLS": ExtensionStartTLSSupported = true; break;
				}
			}
		}

		string Command(string Text)
		{
			SendRaw(SBUtils.__Global.BytesOfString(Text + "\r\n"));
			return ReadReply();
		}

		void SendRaw(byte[] Data)
		{
			SendData(Data, Data.Length);
			if (FOnSent != null)
				FOnSent(this, Data);
		}

		/// <summary>Reads one reply (all its lines, CRLF-separated, without the last CRLF).</summary>
		string ReadReply()
		{
			StringBuilder Reply = new StringBuilder();
			while (true)
			{
				string Line = ReadLine();
				if (FOnReceived != null)
					FOnReceived(this, SBUtils.__Global.BytesOfString(Line + "\r\n"));
				if (Reply.Length > 0)
					Reply.Append("\r\n");
				Reply.Append(Line);
				if (Line.Length < 4 || Line[3] != '-')
					break;
			}
			LastReply = Reply.ToString();
			return LastReply;
		}

		string ReadLine()
		{
			while (true)
			{
				for (int i = FBufferFirst; i + 1 < FBufferLast; i++)
					if (FBuffer[i] == 13 && FBuffer[i + 1] == 10)
					{
						string Line = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, i - FBufferFirst);
						FBufferFirst = i + 2;
						return Line;
					}
				if (FBufferFirst > 0)
				{
					Array.Copy(FBuffer, FBufferFirst, FBuffer, 0, FBufferLast - FBufferFirst);
					FBufferLast -= FBufferFirst;
					FBufferFirst = 0;
				}
				if (FBufferLast == FBuffer.Length)
					Array.Resize(ref FBuffer, FBuffer.Length * 2);
				int N = ReceiveData(FBuffer, FBufferLast, FBuffer.Length - FBufferLast, false);
				if (N <= 0)
					throw new EElSMTPError(ERROR_REPLY, "Connection closed by the server");
				FBufferLast += N;
			}
		}

		static int ReplyCode(string Reply)
		{
			int Code;
			return Reply != null && Reply.Length >= 3 && int.TryParse(Reply.Substring(0, 3), out Code) ? Code : 0;
		}

		static void ExpectReply(string Reply, int Class)
		{
			if (ReplyCode(Reply) / 100 != Class)
				throw new EElSMTPError(ERROR_REPLY, ReplyCode(Reply), "Server replied with an error: {0}", Reply);
		}

		void Progress(long Total, long Current)
		{
			bool Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			if (Cancel)
				throw new EElSMTPError(ERROR_REPLY, "Sending was cancelled");
		}

		static string Base64(string Text)
		{
			return SBEncoding.__Global.Base64EncodeArray(Encoding.UTF8.GetBytes(Text));
		}

		static bool Has8Bit(byte[] Data)
		{
			foreach (byte B in Data)
				if (B > 127)
					return true;
			return false;
		}

		/// <summary>The header fields (unfolded) up to the empty line; BodyStart is the offset after it.</summary>
		static List<string> ReadHeader(byte[] Data, out int BodyStart)
		{
			List<string> Fields = new List<string>();
			int Pos = 0;
			BodyStart = Data.Length;
			while (Pos < Data.Length)
			{
				int End = Array.IndexOf(Data, (byte)10, Pos);
				int Next = End < 0 ? Data.Length : End + 1;
				string Line = SBUtils.__Global.StringOfBytes(Data, Pos, Next - Pos).TrimEnd('\r', '\n');
				Pos = Next;
				if (Line.Length == 0)
				{
					BodyStart = Pos;
					break;
				}
				if ((Line[0] == ' ' || Line[0] == '\t') && Fields.Count > 0)
					Fields[Fields.Count - 1] += "\r\n" + Line;
				else
					Fields.Add(Line);
			}
			return Fields;
		}

		/// <summary>The addr-specs of an address list: "Name &lt;a@b&gt;, c@d" gives a@b and c@d.</summary>
		static List<string> Addresses(string Value)
		{
			List<string> Result = new List<string>();
			bool Quoted = false;
			int Depth = 0, Start = 0;
			Value = Value.Replace("\r\n", "");
			for (int i = 0; i <= Value.Length; i++)
			{
				char C = i < Value.Length ? Value[i] : ',';
				if (C == '"' && Depth == 0) Quoted = !Quoted;
				else if (C == '(' && !Quoted) Depth++;
				else if (C == ')' && !Quoted && Depth > 0) Depth--;
				else if ((C == ',' || C == ';') && !Quoted && Depth == 0)
				{
					string Item = Value.Substring(Start, i - Start);
					int L = Item.LastIndexOf('<'), R = Item.LastIndexOf('>');
					string Address = L >= 0 && R > L ? Item.Substring(L + 1, R - L - 1) : System.Text.RegularExpressions.Regex.Replace(Item, @"\([^)]*\)", "");
					int GroupColon = Address.IndexOf(':');
					if (L < 0 && GroupColon >= 0)
						Address = Address.Substring(GroupColon + 1);
					Address = Address.Trim();
					if (Address.IndexOf('@') > 0)
						Result.Add(Address);
					Start = i + 1;
				}
			}
			return Result;
		}
	}
}
