// Absent from the first commit: the WebSocket common unit's classes beyond its delegates, written from their
// callers (the first-commit TElWebSocketClient, TElHTTPSClient.StartWS, Core.HttpWebSocketClient/WebSocketReaderThread).
// RFC 6455 framing over the control the client is given (TElSSLClient: SendData/DataAvailable/Close, OnData). Mode 0 is
// the client side: the frames it sends are masked (TElWebSocketClient.ProcessMsg refuses masked frames it gets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SBSSLCommon;

namespace SBWebSocketCommon
{
	public class EElWebSocketException : SBBaseClasses.ESecureBlackboxError
	{
		public EElWebSocketException(string AMessage) : base(AMessage) { }
	}

	/// <summary>One received frame (payload unmasked).</summary>
	public class TElWebSocketMessage
	{
		public bool Fin;
		public int Opcode;
		public bool Mask;
		public byte[] Data = new byte[0];
	}

	/// <summary>A sub-protocol offered in Sec-WebSocket-Protocol (Active ones are offered).</summary>
	public class TElWebSocketSubProtocol
	{
		public string Name = "";
		public bool Active;
		public string ParamStr = "";
	}

	/// <summary>An extension offered in Sec-WebSocket-Extensions (Active ones are offered).</summary>
	public class TElWebSocketExtension : TElWebSocketSubProtocol
	{
	}

	public abstract class TElWebSocketBase : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElSSLClass FControl;
		protected internal int Mode;
		protected internal bool FActive;
		protected internal bool FCloseSent;
		byte[] FInBuf = new byte[0];
		int FFragmentOpcode;
		readonly Decoder FTextDecoder = new UTF8Encoding(false, true).GetDecoder();

		public object ParentObject;
		public string PeerSubProtocolStr = "";
		public string PeerExtensionsStr = "";
		public readonly List<TElWebSocketSubProtocol> SubProtocols = new List<TElWebSocketSubProtocol>();
		public readonly List<TElWebSocketExtension> Extensions = new List<TElWebSocketExtension>();

		public event TSBWSPongEvent OnPong;
		public event TSBWSTextDataEvent OnTextData;
		public event TSBWSBinaryDataEvent OnBinaryData;
		public event TSBWSCloseConnectionEvent OnCloseConnection;

		protected TElWebSocketBase()
		{
		}

		protected TElWebSocketBase(TElSSLClass Control)
		{
			SetControl(Control);
		}

		public bool Active { get { return FActive; } }

		public string ProtocolStr { get { return OptionsStr(SubProtocols); } }

		public string ExtensionsStr { get { return OptionsStr(Extensions.ConvertAll(e => (TElWebSocketSubProtocol)e)); } }

		static string OptionsStr(List<TElWebSocketSubProtocol> Options)
		{
			var Items = new List<string>();
			foreach (var O in Options)
				if (O.Active)
					Items.Add(string.IsNullOrEmpty(O.ParamStr) ? O.Name : O.Name + "; " + O.ParamStr);
			return string.Join(", ", Items.ToArray());
		}

		/// <summary>Every option the peer names must be one this side offered; otherwise OptionNotFound.</summary>
		static bool PeerOptionsOffered(string Peer, List<TElWebSocketSubProtocol> Options)
		{
			foreach (string Item in (Peer ?? "").Split(','))
			{
				string Name = Item.Split(';')[0].Trim();
				if (Name.Length > 0 && !Options.Exists(O => O.Active && O.Name == Name))
					return false;
			}
			return true;
		}

		/// <summary>Takes over a connected transport: what it receives from now on is read as frames.</summary>
		public void SetControl(TElSSLClass Control)
		{
			if (FControl is SBSSLClient.TElSSLClient)
				((SBSSLClient.TElSSLClient)FControl).OnData -= HandleData;
			FControl = Control;
			if (Control is SBSSLClient.TElSSLClient)
				((SBSSLClient.TElSSLClient)Control).OnData += HandleData;
			FActive = Control != null;
			FCloseSent = false;
			FInBuf = new byte[0];
			if (!PeerOptionsOffered(PeerSubProtocolStr, SubProtocols) ||
				!PeerOptionsOffered(PeerExtensionsStr, Extensions.ConvertAll(e => (TElWebSocketSubProtocol)e)))
				OptionNotFound();
		}

		protected internal abstract void OptionNotFound();

		protected internal abstract void IntDoSend(byte[] Buffer);

		protected internal abstract void IntCloseControl(bool Silent);

		/// <summary>One final frame: FIN, opcode, length (7, 16 or 64 bits), the masking key in Mode 0, the payload.</summary>
		protected internal void SendFrame(int Opcode, byte[] Payload)
		{
			var Frame = new MemoryStream();
			int MaskBit = Mode == 0 ? 0x80 : 0;
			Frame.WriteByte((byte)(0x80 | Opcode));
			if (Payload.Length < 126)
				Frame.WriteByte((byte)(MaskBit | Payload.Length));
			else if (Payload.Length <= 0xFFFF)
			{
				Frame.WriteByte((byte)(MaskBit | 126));
				Frame.WriteByte((byte)(Payload.Length >> 8));
				Frame.WriteByte((byte)Payload.Length);
			}
			else
			{
				Frame.WriteByte((byte)(MaskBit | 127));
				for (int i = 7; i >= 0; i--)
					Frame.WriteByte((byte)((long)Payload.Length >> (8 * i)));
			}
			byte[] Body = (byte[])Payload.Clone();
			if (Mode == 0)
			{
				byte[] Key = new byte[4];
				SBRandom.__Global.SBRndGenerate(ref Key, 4);
				Frame.Write(Key, 0, 4);
				for (int i = 0; i < Body.Length; i++)
					Body[i] ^= Key[i % 4];
			}
			Frame.Write(Body, 0, Body.Length);
			IntDoSend(Frame.ToArray());
		}

		public void SendText(string Text)
		{
			SendFrame(1, Encoding.UTF8.GetBytes(Text ?? ""));
		}

		public void SendData(byte[] Data)
		{
			SendFrame(2, Data ?? new byte[0]);
		}

		public void Ping()
		{
			SendFrame(9, new byte[0]);
		}

		/// <summary>Silent drops the transport at once; otherwise a close frame (1000) goes out and the connection
		/// stays Active until the peer's close frame comes back.</summary>
		public void Close(bool Silent)
		{
			if (!FActive)
				return;
			if (Silent)
			{
				FActive = false;
				IntCloseControl(true);
			}
			else if (!FCloseSent)
			{
				FCloseSent = true;
				SendFrame(8, new byte[] { 0x03, 0xE8 });
			}
		}

		/// <summary>Ends the connection: the close frame with the status (unless one was sent), then the transport.</summary>
		protected internal void DoCloseConnection(bool Remote, int CloseDescription)
		{
			if (!FCloseSent)
			{
				FCloseSent = true;
				SendFrame(8, CloseDescription == 1005 ? new byte[0] : new byte[] { (byte)(CloseDescription >> 8), (byte)CloseDescription });
			}
			FActive = false;
			IntCloseControl(false);
			if (OnCloseConnection != null)
				OnCloseConnection(this, Remote, CloseDescription);
		}

		/// <summary>Appends what the transport received and hands on every complete frame.</summary>
		protected internal void HandleData(object Sender, byte[] Buffer)
		{
			byte[] All = new byte[FInBuf.Length + Buffer.Length];
			Array.Copy(FInBuf, All, FInBuf.Length);
			Array.Copy(Buffer, 0, All, FInBuf.Length, Buffer.Length);
			FInBuf = All;
			while (FActive && FInBuf.Length >= 2)
			{
				int Header = 2;
				long Length = FInBuf[1] & 0x7F;
				if (Length == 126)
				{
					if (FInBuf.Length < 4)
						break;
					Length = (FInBuf[2] << 8) | FInBuf[3];
					Header = 4;
				}
				else if (Length == 127)
				{
					if (FInBuf.Length < 10)
						break;
					Length = 0;
					for (int i = 2; i < 10; i++)
						Length = (Length << 8) | FInBuf[i];
					Header = 10;
				}
				bool Masked = (FInBuf[1] & 0x80) != 0;
				if (Masked)
					Header += 4;
				if (FInBuf.Length < Header + Length)
					break;
				var Msg = new TElWebSocketMessage();
				Msg.Fin = (FInBuf[0] & 0x80) != 0;
				Msg.Opcode = FInBuf[0] & 0x0F;
				Msg.Mask = Masked;
				Msg.Data = new byte[Length];
				Array.Copy(FInBuf, Header, Msg.Data, 0, Length);
				if (Masked)
					for (int i = 0; i < Msg.Data.Length; i++)
						Msg.Data[i] ^= FInBuf[Header - 4 + i % 4];
				byte[] Rest = new byte[FInBuf.Length - Header - Length];
				Array.Copy(FInBuf, Header + Length, Rest, 0, Rest.Length);
				FInBuf = Rest;
				ProcessMsg(Msg);
			}
		}

		/// <summary>Text and binary messages (and their continuation frames) go to OnTextData/OnBinaryData with Last on
		/// the final fragment; a ping is answered with a pong; a close ends the connection; an unknown opcode is a
		/// protocol error (1002).</summary>
		protected internal virtual void ProcessMsg(TElWebSocketMessage Msg)
		{
			int Opcode = Msg.Opcode;
			if (Opcode == 0)
				Opcode = FFragmentOpcode;
			else if (Opcode == 1 || Opcode == 2)
				FFragmentOpcode = Opcode;
			switch (Opcode)
			{
				case 1:
					char[] Chars = new char[FTextDecoder.GetCharCount(Msg.Data, 0, Msg.Data.Length, Msg.Fin)];
					FTextDecoder.GetChars(Msg.Data, 0, Msg.Data.Length, Chars, 0, Msg.Fin);
					if (OnTextData != null)
						OnTextData(this, new string(Chars), Msg.Fin);
					break;
				case 2:
					if (OnBinaryData != null)
						OnBinaryData(this, Msg.Data, Msg.Fin);
					break;
				case 8:
					DoCloseConnection(true, Msg.Data.Length >= 2 ? (Msg.Data[0] << 8) | Msg.Data[1] : 1005);
					break;
				case 9:
					SendFrame(10, Msg.Data);
					break;
				case 10:
					if (OnPong != null)
						OnPong(this);
					break;
				default:
					DoCloseConnection(false, 1002);
					break;
			}
		}

		public abstract class MetaClass
		{
			protected internal MetaClass()
			{
			}

			public abstract Type ActualType();

			public abstract object @new();

			public abstract object @new(TElSSLClass Control);

			/// <summary>RFC 6455 4.2.2: base64 of the SHA-1 of the key and the protocol's GUID.</summary>
			public virtual string CreateWebSocketAccept(string Key)
			{
				using (var Sha1 = System.Security.Cryptography.SHA1.Create())
					return SBEncoding.__Global.Base64EncodeArray(Sha1.ComputeHash(Encoding.ASCII.GetBytes(Key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")), false);
			}
		}

		public abstract MetaClass GetMetaClass();
	}
}
