// Written from its callers: the distributed-cryptography (DC) message classes of the SBDC unit, absent from
// the first commit (the first-commit TElDCAsyncState, the DC server units, the client factory and SBCMS/XML/PDF signers
// name them). A message is kept as a node (SBDCEnc.TElDCNode) named after its kind, with its fields as child nodes;
// binary fields as hex (as TElDCAsyncState keeps its UserData), distinguished-name parameters as their DER form in hex.
using System;
using SBDCEnc;
using SBRDN;
using SBStringList;
using Messaging;

namespace SBDC
{
	public class TElDCBaseMessage : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FID;
		protected internal string FName;
		protected internal TElDCBaseMessage FOriginalMessage;

		public TElDCBaseMessage()
		{
			FID = SBUtils.__Global.GenerateGUID();
			FName = "";
		}

		// A reply to Original: it keeps its own copy of the message it answers.
		public TElDCBaseMessage(TElDCBaseMessage Original) : this()
		{
			if (Original != null)
				FOriginalMessage = Original.CloneMessage();
		}

		// The node name a message kind is saved under.
		protected internal virtual string KindName() { return "Message"; }

		protected internal virtual TElDCBaseMessage CreateEmpty() { return new TElDCBaseMessage(); }

		public TElDCBaseMessage CloneMessage()
		{
			TElDCBaseMessage Result = CreateEmpty();
			Result.Assign(this);
			return Result;
		}

		public virtual void Assign(TElDCBaseMessage Source)
		{
			FID = Source.FID;
			FName = Source.FName;
			FOriginalMessage = Source.FOriginalMessage == null ? null : Source.FOriginalMessage.CloneMessage();
		}

		protected internal virtual void SaveContent(TElDCNode Node) { }

		protected internal virtual void LoadContent(TElDCNode Node) { }

		public void SaveToNode(TElDCNode Node)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Node.Name))
				Node.Name = KindName();
			Node.AddNode("ID", FID);
			Node.AddNode("Name", FName);
			SaveContent(Node);
			if (FOriginalMessage != null)
			{
				int Index = Node.AddNode();
				Node[Index].Name = "OriginalMessage";
				int Inner = Node[Index].AddNode();
				Node[Index][Inner].Name = FOriginalMessage.KindName();
				FOriginalMessage.SaveToNode(Node[Index][Inner]);
			}
		}

		public void LoadFromNode(TElDCNode Node)
		{
			FID = Node.ReadString("ID", "", false);
			FName = Node.ReadString("Name", "", false);
			LoadContent(Node);
			FOriginalMessage = null;
			TElDCNode Orig = Node.FindNode("OriginalMessage");
			if (Orig != null && Orig.NodeCount > 0)
				FOriginalMessage = TElDCMessageUtils.LoadMessage(Orig[0]);
		}

		// Writes the message alone (e.g. in the canonical encoding a request signature covers); RootName "" is the kind.
		public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding, string RootName)
		{
			TElDCNode Node = new TElDCNode();
			Node.Name = SBStrUtils.__Global.StringIsEmpty(RootName) ? KindName() : RootName;
			SaveToNode(Node);
			Node.SaveToStream(Stream, Encoding);
		}

		public string ID { get { return FID; } set { FID = value; } }
		public string Name { get { return FName; } set { FName = value; } }
		public TElDCBaseMessage OriginalMessage { get { return FOriginalMessage; } }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			public virtual Type ActualType() { return typeof(TElDCBaseMessage); }
		}
	}

	public class TElDCBatchMessage : TElDCBaseMessage
	{
		protected internal SBLists.ArrayList FItems = new SBLists.ArrayList();

		protected internal override string KindName() { return "BatchMessage"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCBatchMessage(); }

		public int Count { get { return FItems.Count; } }

		public TElDCBaseMessage this[int Index] { get { return (TElDCBaseMessage)FItems[Index]; } }

		// Clone: the batch keeps a copy; otherwise the message itself.
		public int Add(TElDCBaseMessage Msg, bool Clone)
		{
			return FItems.Add(Clone ? Msg.CloneMessage() : Msg);
		}

		public void Clear() { FItems.Clear(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			FItems.Clear();
			TElDCBatchMessage Batch = Source as TElDCBatchMessage;
			if (Batch != null)
				for (int i = 0; i < Batch.Count; i++)
					FItems.Add(Batch[i].CloneMessage());
		}

		protected internal override void SaveContent(TElDCNode Node)
		{
			int Index = Node.AddNode();
			Node[Index].Name = "Messages";
			for (int i = 0; i < Count; i++)
			{
				int Item = Node[Index].AddNode();
				Node[Index][Item].Name = this[i].KindName();
				this[i].SaveToNode(Node[Index][Item]);
			}
		}

		protected internal override void LoadContent(TElDCNode Node)
		{
			FItems.Clear();
			TElDCNode List = Node.FindNode("Messages");
			if (List != null)
				for (int i = 0; i < List.NodeCount; i++)
					FItems.Add(TElDCMessageUtils.LoadMessage(List[i]));
		}
	}

	public class TElDCOperationRequestMessage : TElDCBaseMessage
	{
		public TSBDCOperation Operation;
		public string OperationID = "";
		public byte[] Source = new byte[0];
		public byte[] HashAlgorithm = new byte[0];
		public TSBDCRequestedCertificatesOption RequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
		public TElRelativeDistinguishedName SigningCertInfo = new TElRelativeDistinguishedName();
		public TElRelativeDistinguishedName Pars = new TElRelativeDistinguishedName();
		public string TransactionID = "";
		public string DocumentID = "";

		protected internal override string KindName() { return "OperationRequest"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCOperationRequestMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCOperationRequestMessage M = Source as TElDCOperationRequestMessage;
			if (M == null) return;
			Operation = M.Operation; OperationID = M.OperationID; this.Source = (byte[])M.Source.Clone();
			HashAlgorithm = (byte[])M.HashAlgorithm.Clone(); RequestedCertificates = M.RequestedCertificates;
			SigningCertInfo.Assign(M.SigningCertInfo); Pars.Assign(M.Pars); TransactionID = M.TransactionID; DocumentID = M.DocumentID;
		}

		protected internal override void SaveContent(TElDCNode Node)
		{
			Node.AddNode("Operation", SBStrUtils.__Global.IntToStr((int)Operation));
			Node.AddNode("OperationID", OperationID);
			Node.AddNode("Source", SBBufferUtils.__Global.BinaryToString(Source));
			Node.AddNode("HashAlgorithm", SBBufferUtils.__Global.BinaryToString(HashAlgorithm));
			Node.AddNode("RequestedCertificates", SBStrUtils.__Global.IntToStr((int)RequestedCertificates));
			Node.AddNode("SigningCertInfo", TElDCMessageUtils.RDNToString(SigningCertInfo));
			Node.AddNode("Pars", TElDCMessageUtils.RDNToString(Pars));
			Node.AddNode("TransactionID", TransactionID);
			Node.AddNode("DocumentID", DocumentID);
		}

		protected internal override void LoadContent(TElDCNode Node)
		{
			Operation = (TSBDCOperation)int.Parse(Node.ReadString("Operation", "0", false));
			OperationID = Node.ReadString("OperationID", "", false);
			Source = SBEncoding.__Global.Base16DecodeString(Node.ReadString("Source", "", false));
			HashAlgorithm = SBEncoding.__Global.Base16DecodeString(Node.ReadString("HashAlgorithm", "", false));
			RequestedCertificates = (TSBDCRequestedCertificatesOption)int.Parse(Node.ReadString("RequestedCertificates", "1", false));
			TElDCMessageUtils.StringToRDN(Node.ReadString("SigningCertInfo", "", false), SigningCertInfo);
			TElDCMessageUtils.StringToRDN(Node.ReadString("Pars", "", false), Pars);
			TransactionID = Node.ReadString("TransactionID", "", false);
			DocumentID = Node.ReadString("DocumentID", "", false);
		}

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDCOperationRequestMessage); }
		}
	}

	public class TElDCOperationResponseMessage : TElDCBaseMessage
	{
		public TSBDCOperation Operation;
		public byte[] OperationResult = new byte[0];
		public TElRelativeDistinguishedName KeysRDN = new TElRelativeDistinguishedName();
		public TElRelativeDistinguishedName Pars = new TElRelativeDistinguishedName();

		public TElDCOperationResponseMessage() { }
		public TElDCOperationResponseMessage(TElDCBaseMessage Original) : base(Original) { }

		protected internal override string KindName() { return "OperationResponse"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCOperationResponseMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCOperationResponseMessage M = Source as TElDCOperationResponseMessage;
			if (M == null) return;
			Operation = M.Operation; OperationResult = M.OperationResult == null ? new byte[0] : (byte[])M.OperationResult.Clone();
			KeysRDN.Assign(M.KeysRDN); Pars.Assign(M.Pars);
		}

		protected internal override void SaveContent(TElDCNode Node)
		{
			Node.AddNode("Operation", SBStrUtils.__Global.IntToStr((int)Operation));
			Node.AddNode("OperationResult", SBBufferUtils.__Global.BinaryToString(OperationResult ?? new byte[0]));
			Node.AddNode("Keys", TElDCMessageUtils.RDNToString(KeysRDN));
			Node.AddNode("Pars", TElDCMessageUtils.RDNToString(Pars));
		}

		protected internal override void LoadContent(TElDCNode Node)
		{
			Operation = (TSBDCOperation)int.Parse(Node.ReadString("Operation", "0", false));
			OperationResult = SBEncoding.__Global.Base16DecodeString(Node.ReadString("OperationResult", "", false));
			TElDCMessageUtils.StringToRDN(Node.ReadString("Keys", "", false), KeysRDN);
			TElDCMessageUtils.StringToRDN(Node.ReadString("Pars", "", false), Pars);
		}

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDCOperationResponseMessage); }
		}
	}

	public class TElDCErrorMessage : TElDCBaseMessage
	{
		public int Code;
		public string ErrorMessage = "";

		public TElDCErrorMessage() { }
		public TElDCErrorMessage(TElDCBaseMessage Original) : base(Original) { }

		protected internal override string KindName() { return "Error"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCErrorMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCErrorMessage M = Source as TElDCErrorMessage;
			if (M != null) { Code = M.Code; ErrorMessage = M.ErrorMessage; }
		}

		protected internal override void SaveContent(TElDCNode Node)
		{
			Node.AddNode("Code", SBStrUtils.__Global.IntToStr(Code));
			Node.AddNode("ErrorMessage", ErrorMessage);
		}

		protected internal override void LoadContent(TElDCNode Node)
		{
			Code = int.Parse(Node.ReadString("Code", "0", false));
			ErrorMessage = Node.ReadString("ErrorMessage", "", false);
		}

		public new class MetaClass : TElDCBaseMessage.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDCErrorMessage); }
		}
	}

	// A request signature: SignatureType names the server handler ("psk", "pkcs1" ...), Targets the IDs of the messages it
	// covers, SignatureParams the handler's "Name=Value" parameters.
	public class TElDCSignatureMessage : TElDCBaseMessage
	{
		public string SignatureType = "";
		public byte[] Signature = new byte[0];
		public TElStringList SignatureParams = new TElStringList();
		public TElStringList Targets = new TElStringList();

		protected internal override string KindName() { return "Signature"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCSignatureMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCSignatureMessage M = Source as TElDCSignatureMessage;
			if (M == null) return;
			SignatureType = M.SignatureType; Signature = (byte[])M.Signature.Clone();
			SignatureParams.Assign(M.SignatureParams); Targets.Assign(M.Targets);
		}

		protected internal override void SaveContent(TElDCNode Node)
		{
			Node.AddNode("SignatureType", SignatureType);
			Node.AddNode("Signature", SBBufferUtils.__Global.BinaryToString(Signature));
			Node.AddNode("SignatureParams", SignatureParams, "Param");
			Node.AddNode("Targets", Targets, "Target");
		}

		protected internal override void LoadContent(TElDCNode Node)
		{
			SignatureType = Node.ReadString("SignatureType", "", false);
			Signature = SBEncoding.__Global.Base16DecodeString(Node.ReadString("Signature", "", false));
			Node.ReadStringList("SignatureParams", SignatureParams, false);
			Node.ReadStringList("Targets", Targets, false);
		}
	}

	public class TElDCParametersMessage : TElDCBaseMessage
	{
		public TElRelativeDistinguishedName Pars = new TElRelativeDistinguishedName();

		protected internal override string KindName() { return "Parameters"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCParametersMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCParametersMessage M = Source as TElDCParametersMessage;
			if (M != null) Pars.Assign(M.Pars);
		}

		protected internal override void SaveContent(TElDCNode Node) { Node.AddNode("Pars", TElDCMessageUtils.RDNToString(Pars)); }
		protected internal override void LoadContent(TElDCNode Node) { TElDCMessageUtils.StringToRDN(Node.ReadString("Pars", "", false), Pars); }
	}

	// Opaque data passed through a server unchanged.
	public class TElDCDataMessage : TElDCBaseMessage
	{
		public byte[] Data = new byte[0];

		protected internal override string KindName() { return "Data"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCDataMessage(); }

		public override void Assign(TElDCBaseMessage Source)
		{
			base.Assign(Source);
			TElDCDataMessage M = Source as TElDCDataMessage;
			if (M != null) Data = (byte[])M.Data.Clone();
		}

		protected internal override void SaveContent(TElDCNode Node) { Node.AddNode("Data", SBBufferUtils.__Global.BinaryToString(Data)); }
		protected internal override void LoadContent(TElDCNode Node) { Data = SBEncoding.__Global.Base16DecodeString(Node.ReadString("Data", "", false)); }
	}

	// A message-integrity (MDC) record, passed through a server unchanged like data.
	public class TElDCMessageMDCMessage : TElDCDataMessage
	{
		protected internal override string KindName() { return "MDC"; }
		protected internal override TElDCBaseMessage CreateEmpty() { return new TElDCMessageMDCMessage(); }
	}

	// Several states in one document (SecureBlackboxAsyncStateCollection).
	public class TElDCAsyncStateCollection : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FStates = new SBLists.ArrayList();
		protected internal bool FOwnsStates;

		public TElDCAsyncStateCollection(bool OwnsStates) { FOwnsStates = OwnsStates; }

		public int Count { get { return FStates.Count; } }
		public TElDCAsyncState this[int Index] { get { return (TElDCAsyncState)FStates[Index]; } }

		public int Add(TElDCAsyncState State, bool Clone)
		{
			return FStates.Add(Clone ? State.Clone() : State);
		}

		public void SaveToNode(TElDCNode Node)
		{
			Node.Name = "SecureBlackboxAsyncStateCollection";
			Node.AddNode("Type", "StateCollection.Generic");
			Node.AddNode("UserData", "");
			int Index = Node.AddNode();
			Node[Index].Name = "States";
			for (int i = 0; i < Count; i++)
			{
				int Item = Node[Index].AddNode();
				Node[Index][Item].Name = "SecureBlackboxAsyncState";
				this[i].SaveToNode(Node[Index][Item]);
			}
		}

		public void LoadFromNode(TElDCNode Node)
		{
			FStates.Clear();
			TElDCNode States = Node.FindNode("States");
			if (States == null) return;
			for (int i = 0; i < States.NodeCount; i++)
			{
				TElDCAsyncState State = new TElDCAsyncState();
				State.LoadFromNode(States[i]);
				FStates.Add(State);
			}
		}

		public void SaveToStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			SaveToNode(Node);
			Node.SaveToStream(Stream, Encoding);
		}

		public void LoadFromStream(System.IO.Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			Node.LoadFromStream(Stream, 0, Encoding);
			LoadFromNode(Node);
		}
	}

	public static class TElDCMessageUtils
	{
		// Makes the message a node holds, by the node's name.
		public static TElDCBaseMessage LoadMessage(TElDCNode Node)
		{
			TElDCBaseMessage Result;
			switch (SBStrUtils.__Global.LowerCase(Node.Name))
			{
				case "batchmessage": Result = new TElDCBatchMessage(); break;
				case "operationrequest": Result = new TElDCOperationRequestMessage(); break;
				case "operationresponse": Result = new TElDCOperationResponseMessage(); break;
				case "error": Result = new TElDCErrorMessage(); break;
				case "signature": Result = new TElDCSignatureMessage(); break;
				case "parameters": Result = new TElDCParametersMessage(); break;
				case "data": Result = new TElDCDataMessage(); break;
				case "mdc": Result = new TElDCMessageMDCMessage(); break;
				default: Result = new TElDCBaseMessage(); break;
			}
			Result.LoadFromNode(Node);
			return Result;
		}

		public static string RDNToString(TElRelativeDistinguishedName Rdn)
		{
			return Rdn.Count == 0 ? "" : SBBufferUtils.__Global.BinaryToString(Rdn.SaveToBuffer());
		}

		public static void StringToRDN(string S, TElRelativeDistinguishedName Rdn)
		{
			Rdn.Clear();
			if (SBStrUtils.__Global.StringIsEmpty(S)) return;
			byte[] B = SBEncoding.__Global.Base16DecodeString(S);
			Rdn.LoadFromBuffer(B, 0, B.Length, true);
		}
	}
}
