// Written from its callers: the parts of the SBLDAPSCore unit the first commit lacks and the built LDAP message
// classes and TElLDAPSClient call: the errors, the result codes, the LDAPResult reader, the result/reference/SASL bind/
// unbind/delete/modify messages, the message framing helpers and the string filter encoder (RFC 4511/4515).
using System;
using System.Collections.Generic;
using System.Text;
using SBASN1Tree;
using SBBaseClasses;

namespace SBLDAPSCore
{
	public class EElLDAPSClientError : ESecureBlackboxError
	{
		public EElLDAPSClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElLDAPSClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElLDAPSClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
	}

	/// <summary>A search filter string that does not follow the filter syntax.</summary>
	public class EElLDAPSFilterError : EElLDAPSClientError
	{
		public EElLDAPSFilterError(string AMessageFormat, string Param1) : base(85, AMessageFormat, Param1) { }
	}

	/// <summary>Error groups of EElLDAPSClientError.ErrorCode: a server result (the result code as the supplementary code),
	/// a SASL failure. 81-85 are the codes the units raise by number.</summary>
	public enum TSBLDAPSErrorCode : int
	{
		LDAPS_RESULT_STATUS = 1,
		LDAPS_SASL = 2,
	}

	public enum TSBLDAPSSASLErrorCode : int
	{
		LDAPS_SASL_CREATE = 1,
	}

	/// <summary>Server result codes (RFC 4511 4.1.9) the client tests.</summary>
	public enum TSBLDAPSResultCode : int
	{
		LDAP_RESULT_SUCCESS = 0,
		sLDAP_RESULT_SASL_BIND_IN_PROGRESS = 14,
	}

	/// <summary>Protocol op tags (application class, as the identifier octet).</summary>
	public enum TSBLDAPSProtocolOp : int
	{
		pLDAP_MESSAGE_SEARCH_RESULT = 101,
	}

	public enum TSBLDAPSTimeoutValue : int
	{
		/// <summary>Milliseconds the client waits for the first octet of a response.</summary>
		iLDAP_DEFAULT_RECEIVE_TIMEOUT = 30000,
	}

	/// <summary>An LDAPResult (resultCode, matchedDN, diagnosticMessage, optional referral [3]) read from the fields of a
	/// response op.</summary>
	public class TElLDAPResult : TSBDisposableBase
	{
		internal int FResultCode;
		internal string FMatchedDN;
		internal string FDiagnosticMessage;
		internal SBStringList.TElStringList FReferal;

		public TElLDAPResult(ref TElASN1ConstrainedTag Tag) : base()
		{
			FReferal = new SBStringList.TElStringList();
			TElASN1SimpleTag Code = Tag.Count >= 3 ? Tag.GetField(0) as TElASN1SimpleTag : null;
			TElASN1SimpleTag DN = Tag.Count >= 3 ? Tag.GetField(1) as TElASN1SimpleTag : null;
			TElASN1SimpleTag Msg = Tag.Count >= 3 ? Tag.GetField(2) as TElASN1SimpleTag : null;
			if ((Code == null) || (DN == null) || (Msg == null) || (Code.TagId != 10))
				throw new EElLDAPSClientError(82, "Wrong message content");
			FResultCode = SBASN1Tree.__Global.ASN1ReadInteger(Code);
			FMatchedDN = SBStrUtils.__Global.UTF8ToStr(DN.Content);
			FDiagnosticMessage = SBStrUtils.__Global.UTF8ToStr(Msg.Content);
			if ((Tag.Count >= 4) && Tag.GetField(3).CheckType(0xA3, true))
			{
				TElASN1ConstrainedTag Refs = (TElASN1ConstrainedTag)Tag.GetField(3);
				for (int i = 0; i < Refs.Count; i++)
					FReferal.Add(SBStrUtils.__Global.UTF8ToStr(Refs.GetField(i).Content));
			}
		}

		public override void Destroy()
		{
			object o = FReferal;
			SBUtils.__Global.FreeAndNil(ref o);
			FReferal = null;
			base.Destroy();
		}

		public int ResultCode { get { return FResultCode; } }
		public string MatchedDN { get { return FMatchedDN; } }
		public string DiagnosticMessage { get { return FDiagnosticMessage; } }
		public SBStringList.TElStringList Referal { get { return FReferal; } }
		public bool HasReferal { get { return FReferal != null && FReferal.Count > 0; } }
		public bool Success { get { return FResultCode == (int)TSBLDAPSResultCode.LDAP_RESULT_SUCCESS; } }
	}

	/// <summary>A response that is an LDAPResult: search done (101), modify (103), add (105), delete (107).</summary>
	public class TElLDAPResultMessage : TElLDAPMessage
	{
		internal TElLDAPResult FLDAPResult;

		public TElLDAPResultMessage(ref byte[] Buf, int StartIndex, int Size) : base()
		{
			LoadFromBuffer(ref Buf, StartIndex, Size);
			TElASN1ConstrainedTag Op = FOpTag as TElASN1ConstrainedTag;
			if (Op == null)
				throw new EElLDAPSClientError(82, "Wrong message content");
			FLDAPResult = new TElLDAPResult(ref Op);
		}

		public override void Destroy()
		{
			object o = FLDAPResult;
			SBUtils.__Global.FreeAndNil(ref o);
			FLDAPResult = null;
			base.Destroy();
		}

		public int ResultCode { get { return FLDAPResult.ResultCode; } }
		public bool Success { get { return FLDAPResult.Success; } }
	}

	/// <summary>A search result reference (115): the URIs of other servers to continue the search at.</summary>
	public class TElLDAPSearchReferenceMessage : TElLDAPMessage
	{
		internal SBStringList.TElStringList FURIs = new SBStringList.TElStringList();

		public TElLDAPSearchReferenceMessage(ref byte[] Buf, int StartIndex, int Size) : base()
		{
			LoadFromBuffer(ref Buf, StartIndex, Size);
			if (!FOpTag.IsConstrained)
				throw new EElLDAPSClientError(82, "Wrong message content");
			for (int i = 0; i < FOpTag.Count; i++)
				FURIs.Add(SBStrUtils.__Global.UTF8ToStr(FOpTag.GetField(i).Content));
		}
	}

	/// <summary>A bind request (96) with SASL credentials [3]: the mechanism and, when given, the credentials.</summary>
	public class TElLDAPSASLBindMessage : TElLDAPMessage
	{
		public TElLDAPSASLBindMessage(int MessageID, string LDAPDN, string Password, string Mechanism, byte[] Creds, int CredsLen) : base(MessageID, 96)
		{
			FOpTag = FRootTag.GetField(FRootTag.AddField(true));
			TElASN1ConstrainedTag Op = (TElASN1ConstrainedTag)FOpTag;
			Op.TagId = 96;
			TElASN1SimpleTag Tag = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
			SBASN1Tree.__Global.ASN1WriteInteger(Tag, 3);
			Tag = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
			Tag.TagId = 4;
			Tag.Content = SBStrUtils.__Global.StrToUTF8(LDAPDN);
			TElASN1ConstrainedTag Sasl = (TElASN1ConstrainedTag)Op.GetField(Op.AddField(true));
			Sasl.TagId = 0xA3;
			Tag = (TElASN1SimpleTag)Sasl.GetField(Sasl.AddField(false));
			Tag.TagId = 4;
			Tag.Content = SBStrUtils.__Global.StrToUTF8(Mechanism);
			if (CredsLen > 0)
			{
				Tag = (TElASN1SimpleTag)Sasl.GetField(Sasl.AddField(false));
				Tag.TagId = 4;
				Tag.Content = SBBufferUtils.__Global.CloneArray(Creds, 0, CredsLen);
			}
		}
	}

	/// <summary>A message whose op is a primitive application tag with text content: unbind (66, empty), delete (74, the DN).</summary>
	public class TElLDAPSimpleOpMessage : TElLDAPMessage
	{
		public TElLDAPSimpleOpMessage(int MessageID, int Code, string Content) : base(MessageID, Code)
		{
			FOpTag = FRootTag.GetField(FRootTag.AddField(false));
			FOpTag.TagId = (byte)Code;
			FOpTag.Content = SBStrUtils.__Global.StrToUTF8(Content);
		}
	}

	public class TElLDAPUnbindMessage : TElLDAPSimpleOpMessage
	{
		public TElLDAPUnbindMessage(int MessageID) : base(MessageID, 0x42, "") { }
	}

	public class TElLDAPDeleteMessage : TElLDAPSimpleOpMessage
	{
		public TElLDAPDeleteMessage(int MessageID, string DN) : base(MessageID, 0x4A, DN) { }
	}

	/// <summary>A modify request (102): the DN and one change per attribute (its operation and values, as the attribute saves them).</summary>
	public class TElLDAPModifyMessage : TElLDAPMessage
	{
		public TElLDAPModifyMessage(int MessageID, string DN, TElLDAPPartialAttribute[] Attrs) : base(MessageID, 0x66)
		{
			FOpTag = FRootTag.GetField(FRootTag.AddField(true));
			TElASN1ConstrainedTag Op = (TElASN1ConstrainedTag)FOpTag;
			Op.TagId = 0x66;
			TElASN1SimpleTag Tag = (TElASN1SimpleTag)Op.GetField(Op.AddField(false));
			Tag.TagId = 4;
			Tag.Content = SBStrUtils.__Global.StrToUTF8(DN);
			TElASN1ConstrainedTag Changes = (TElASN1ConstrainedTag)Op.GetField(Op.AddField(true));
			for (int i = 0; Attrs != null && i < Attrs.Length; i++)
			{
				TElASN1ConstrainedTag Change = (TElASN1ConstrainedTag)Changes.GetField(Changes.AddField(true));
				Attrs[i].Save(ref Change);
			}
		}
	}

	public class __Global
	{
		/// <summary>Number of length octets of the message whose first two octets are in Buf (the first length octet
		/// included).</summary>
		public static int GetMessageLenSize(ref byte[] Buf, int Offset)
		{
			return (Buf[1] & 0x80) == 0 ? 1 : 1 + (Buf[1] & 0x7F);
		}

		/// <summary>Whole size of the message whose identifier and length octets (Offset of them) are in Buf; 0 for the
		/// indefinite form.</summary>
		public static int GetMessageLen(ref byte[] Buf, int Offset)
		{
			if ((Buf[1] & 0x80) == 0)
				return Offset + Buf[1];
			long Len = 0;
			for (int i = 2; i < Offset; i++)
				Len = (Len << 8) | Buf[i];
			return (Len == 0) || (Len > int.MaxValue - Offset) ? 0 : Offset + (int)Len;
		}

		/// <summary>The protocol op tag of the whole message in Buf[0..Size): the field after the message ID.</summary>
		public static int GetMessageType(ref byte[] Buf, int Size)
		{
			int Pos = HeaderSize(Buf, 0, Size);
			if (Pos < 0 || Pos >= Size)
				return -1;
			int IDHeader = HeaderSize(Buf, Pos, Size);
			if (IDHeader < 0)
				return -1;
			Pos = IDHeader + ContentSize(Buf, Pos);
			return Pos < Size ? Buf[Pos] : -1;
		}

		static int HeaderSize(byte[] Buf, int Pos, int Size)
		{
			if (Pos + 2 > Size)
				return -1;
			return (Buf[Pos + 1] & 0x80) == 0 ? Pos + 2 : Pos + 2 + (Buf[Pos + 1] & 0x7F);
		}

		static int ContentSize(byte[] Buf, int Pos)
		{
			if ((Buf[Pos + 1] & 0x80) == 0)
				return Buf[Pos + 1];
			int Len = 0;
			for (int i = 0; i < (Buf[Pos + 1] & 0x7F); i++)
				Len = (Len << 8) | Buf[Pos + 2 + i];
			return Len;
		}

		/// <summary>Encodes the string filter Filter (RFC 4515) into Tag: Tag writes no header of its own and holds the
		/// encoded Filter choice as its one field.</summary>
		public static void PutFilterList(ref TElASN1ConstrainedTag Tag, string Filter)
		{
			int Pos = 0;
			Tag.WriteHeader = false;
			ParseFilter(Tag, Filter, ref Pos);
			if (Pos != Filter.Length)
				throw new EElLDAPSFilterError("Invalid search filter %s", Filter);
		}

		static void ParseFilter(TElASN1ConstrainedTag Parent, string F, ref int Pos)
		{
			if (Pos >= F.Length || F[Pos] != '(')
				throw new EElLDAPSFilterError("Invalid search filter %s", F);
			Pos++;
			if (Pos < F.Length && (F[Pos] == '&' || F[Pos] == '|' || F[Pos] == '!'))
			{
				char Op = F[Pos++];
				TElASN1ConstrainedTag Set = (TElASN1ConstrainedTag)Parent.GetField(Parent.AddField(true));
				Set.TagId = (byte)(Op == '&' ? 0xA0 : Op == '|' ? 0xA1 : 0xA2);
				do
					ParseFilter(Set, F, ref Pos);
				while (Op != '!' && Pos < F.Length && F[Pos] == '(');
			}
			else
			{
				int Close = F.IndexOf(')', Pos);
				if (Close < 0)
					throw new EElLDAPSFilterError("Invalid search filter %s", F);
				ParseItem(Parent, F.Substring(Pos, Close - Pos), F);
				Pos = Close;
			}
			if (Pos >= F.Length || F[Pos] != ')')
				throw new EElLDAPSFilterError("Invalid search filter %s", F);
			Pos++;
		}

		static void ParseItem(TElASN1ConstrainedTag Parent, string Item, string F)
		{
			int Eq = Item.IndexOf('=');
			if (Eq <= 0)
				throw new EElLDAPSFilterError("Invalid search filter %s", F);
			string Attr = Item.Substring(0, Eq);
			string Value = Item.Substring(Eq + 1);
			byte Kind = 0xA3;
			char Last = Attr[Attr.Length - 1];
			if (Last == '~' || Last == '>' || Last == '<' || Last == ':')
			{
				Kind = (byte)(Last == '~' ? 0xA8 : Last == '>' ? 0xA5 : Last == '<' ? 0xA6 : 0xA9);
				Attr = Attr.Substring(0, Attr.Length - 1);
			}
			if (Kind == 0xA9)
			{
				// extensible: [attr][:dn][:rule]:=value
				string[] Parts = Attr.Split(':');
				TElASN1ConstrainedTag Ext = (TElASN1ConstrainedTag)Parent.GetField(Parent.AddField(true));
				Ext.TagId = 0xA9;
				bool DN = false;
				string Rule = null;
				for (int i = 1; i < Parts.Length; i++)
					if (Parts[i].Equals("dn", StringComparison.OrdinalIgnoreCase)) DN = true; else Rule = Parts[i];
				if (Rule != null) AddOctets(Ext, 0x81, Encoding.UTF8.GetBytes(Rule));
				if (Parts[0].Length > 0) AddOctets(Ext, 0x82, Encoding.UTF8.GetBytes(Parts[0]));
				AddOctets(Ext, 0x83, Unescape(Value, F));
				if (DN) AddOctets(Ext, 0x84, new byte[] { 0xFF });
				return;
			}
			if (Kind == 0xA3 && Value == "*")
			{
				AddOctets(Parent, 0x87, Encoding.UTF8.GetBytes(Attr));
				return;
			}
			TElASN1ConstrainedTag Ava = (TElASN1ConstrainedTag)Parent.GetField(Parent.AddField(true));
			if (Kind == 0xA3 && Value.IndexOf('*') >= 0)
			{
				Ava.TagId = 0xA4;
				AddOctets(Ava, 4, Encoding.UTF8.GetBytes(Attr));
				TElASN1ConstrainedTag Subs = (TElASN1ConstrainedTag)Ava.GetField(Ava.AddField(true));
				string[] Parts = Value.Split('*');
				for (int i = 0; i < Parts.Length; i++)
					if (Parts[i].Length > 0)
						AddOctets(Subs, (byte)(i == 0 ? 0x80 : i == Parts.Length - 1 ? 0x82 : 0x81), Unescape(Parts[i], F));
				return;
			}
			Ava.TagId = Kind;
			AddOctets(Ava, 4, Encoding.UTF8.GetBytes(Attr));
			AddOctets(Ava, 4, Unescape(Value, F));
		}

		static void AddOctets(TElASN1ConstrainedTag Parent, byte TagId, byte[] Content)
		{
			TElASN1SimpleTag T = (TElASN1SimpleTag)Parent.GetField(Parent.AddField(false));
			T.TagId = TagId;
			T.Content = Content;
		}

		/// <summary>The value's octets: UTF-8, with each \XX escape as the octet it names.</summary>
		static byte[] Unescape(string Value, string F)
		{
			List<byte> Res = new List<byte>();
			for (int i = 0; i < Value.Length; i++)
			{
				if (Value[i] == '\\')
				{
					int B;
					if (i + 2 >= Value.Length || !int.TryParse(Value.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out B))
						throw new EElLDAPSFilterError("Invalid search filter %s", F);
					Res.Add((byte)B);
					i += 2;
				}
				else
					Res.AddRange(Encoding.UTF8.GetBytes(Value[i].ToString()));
			}
			return Res.ToArray();
		}
	}
}
