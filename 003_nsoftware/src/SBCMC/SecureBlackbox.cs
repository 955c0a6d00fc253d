/*
 * Converts CMC message structures to and from ASN.1 DER using the SBASN1Tree tag tree. TElPKIData
 * and TElPKIResponse parse a whole buffer into a tag tree, check its outer shape, and pass each
 * child element to a fresh item object's LoadFromTag. SaveToBuffer does the reverse: it builds a
 * tag tree by calling each item's SaveToTag and serializes it. TElContentInfo and TElOtherMsg keep
 * their variable payload as already-encoded bytes, including the inner element's own header, and
 * write those bytes back verbatim. Container classes own the items in their lists and free them in
 * Destroy.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using SBUtils;
using SBLists;
using SBASN1Tree;
using SBPKCS10;

namespace SBCMC
{
	// Defines CMS ContentInfo structure
	public class TElContentInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds the content octets of the OBJECT IDENTIFIER tag exactly as read. It is never
		/// decoded to dotted form.
		/// </summary>
		internal byte[] FContentType;
		/// <summary>
		/// Holds the complete DER encoding, header included, of the single element found inside the
		/// [0] wrapper. It does not hold only that element's content octets.
		/// </summary>
		internal  byte[] FContent;
		
		/// <summary>
		/// Precondition: Tag is a constructed tag with exactly two fields. The first must be a
		/// primitive OID (tag 6) and the second a constructed context tag [0] (0xA0). Any other
		/// shape throws EElCertificateRequestError before any field is changed.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			// ASN.1 representation of the CMC request is as follows:
			//  ContentInfo ::= Sequence {
			//    contentType ContentType,
			//    content [0] EXPLICIT CMS Content

			// check the tag being consistent with PKCS#7 Content Info specification
			if ((!Tag.IsConstrained) || (Tag.Count != 2) || (!(Tag.GetField(0).CheckType(6, false))) || (!(Tag.GetField(1).CheckType(0xA0, true))))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			// content type - just an Object Identifier of the PKCS#7 message type
			FContentType = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0)).Content;

			// This cast relies on the CheckType(0xA0, true) check above, which already required
			// the second field to be constructed.
			SBASN1Tree.TElASN1ConstrainedTag content = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1));

			// The EXPLICIT [0] wrapper must hold exactly one element. An empty wrapper, or one
			// with two or more children, is rejected.
			if (content.Count != 1)
				throw new EElCertificateRequestError("Invalid full PKI request data");

			// The inner element may be primitive or constructed. It is re-serialized as a whole
			// rather than interpreted.
			SBASN1Tree.TElASN1CustomTag inTag = content.GetField(0);
			
			// Two-pass serialization: the first SaveToBuffer call runs against an empty buffer
			// with size 0, and the size it reports is used to allocate FContent. The second call
			// fills the buffer, and the last SetLength trims it to the size actually written.
			SBUtils.__Global.SetLength(ref FContent, 0);
			int size = 0;
			inTag.SaveToBuffer(ref FContent, 0, ref size);
			SBUtils.__Global.SetLength(ref FContent, size);
			inTag.SaveToBuffer(ref FContent, 0, ref size);
			SBUtils.__Global.SetLength(ref FContent, size);
		}
	
		/// <summary>
		/// Mirrors LoadFromTag: it turns Tag into a SEQUENCE holding the OID field and a
		/// constructed [0] wrapper that carries the stored content.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag  Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag seq;
			SBASN1Tree.TElASN1SimpleTag fld;

			// see LoadFromTag for comments

			Tag.TagId = 48;

			// FContentType is assigned as the OID's raw content octets, so it must already be in
			// encoded OID form.
			fld = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			fld.TagId = 6;
			fld.Content = FContentType;

			seq = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField( true));
			seq.TagId = 0xA0;

			fld = (SBASN1Tree.TElASN1SimpleTag)seq.GetField(seq.AddField(false));
			// FContent already contains a full encoded element with its own header. Turning off
			// WriteHeader makes the simple tag emit those bytes as they are, so the output matches
			// what LoadFromTag captured.
			fld.WriteHeader = false;
			fld.Content = FContent;
		}
		
		/// <summary>
		/// Reached through the ContentType property setter. The getter returns FContentType itself,
		/// so changes a caller makes to the returned array change this object's state.
		/// </summary>
		protected internal void SetContentType(byte[] V)
		{
			FContentType = (byte[])((byte[])(SBBufferUtils.__Global.CloneArray(V)));
		}

		/// <summary>
		/// Reached through the Content property setter. As with ContentType, the getter hands out
		/// the stored array directly.
		/// </summary>
		protected internal void SetContent(byte[] V)
		{
			FContent = (byte[])((byte[])(SBBufferUtils.__Global.CloneArray(V)));
		}

		/// <summary>
		/// Both arrays start from EmptyArray rather than null, so SaveToTag can run on a freshly
		/// constructed object.
		/// </summary>
		public TElContentInfo()
			: base()
		{
			FContentType = SBUtils.__Global.EmptyArray();
			FContent = SBUtils.__Global.EmptyArray();
		}
		
		
		/// <summary>
		/// This class owns no child objects, so only the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public byte[] ContentType { get { return FContentType; } set { ((TElContentInfo)(this)).SetContentType(value);} }

		public byte[] Content { get { return FContent; } set { ((TElContentInfo)(this)).SetContent(value);} }

	}
	
	// Defines CMS TaggedContentInfo structure
	public class TElTaggedContentInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Stored unsigned but written as int in SaveToTag. Values above 2147483647 wrap on save;
		/// for example, 2147483648 is encoded as -2147483648.
		/// </summary>
		internal uint FBodyPartId;
		/// <summary>
		/// Created in the constructor and freed in Destroy. The ContentInfo setter replaces the
		/// reference directly, so Destroy frees whichever object is assigned at that time.
		/// </summary>
		internal TElContentInfo FContentInfo;
		
		public TElTaggedContentInfo()
			: base()
		{
			// A new instance has body part id 0 and an empty ContentInfo.
			FBodyPartId = (uint)(uint)(0);
			FContentInfo = new TElContentInfo();
		}
		
		
		public override void Destroy()
		{
			// FreeAndNil takes an object-typed ref parameter, so the field goes through an object
			// temporary and is cast back. This leaves FContentInfo null afterwards.
			object tmpFreeVarFContentInfo = FContentInfo;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFContentInfo);
			FContentInfo = tmpFreeVarFContentInfo as TElContentInfo;
			
			base.Destroy();
		}

		/// <summary>
		/// Requires a constructed tag with exactly two fields: a primitive INTEGER (tag 2) and a
		/// constructed SEQUENCE (tag 48). The integer is read as int and cast to uint, so a
		/// negative encoded value such as -1 becomes 4294967295.
		/// </summary>
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag contentBSequence;

			// ASN.1 representation of the TaggedContentInfo is defined in the CMC specification as follows:
			//  TaggedContentInfo ::= SEQUENCE {
			//    bodyPartID	BodyPartID,
			//    contentInfo	ContentInfo
			//  }

			if ((!Tag.IsConstrained) || (Tag.Count != 2) || (!(Tag.GetField(0).CheckType(2, false))) || (!(Tag.GetField(1).CheckType(48, true))))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			// get the bodyPartId
			FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0));
			// get the ContentInfo
			contentBSequence = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
			// ContentInfo runs its own shape checks and throws on mismatch. By that point
			// FBodyPartId has already been overwritten.
			FContentInfo.LoadFromTag(contentBSequence);
		}

		 /// <summary>
		 /// Writes a SEQUENCE of INTEGER bodyPartID followed by the nested ContentInfo SEQUENCE,
		 /// the same order LoadFromTag expects.
		 /// </summary>
		 public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag contentBSequence;
			SBASN1Tree.TElASN1SimpleTag ASNBPtr;

			// see LoadFromTag for comments

			Tag.TagId = 48;
			
			// set bodyPartID
			ASNBPtr = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			// The uint-to-int cast here is the point where large ids wrap, as noted on
			// FBodyPartId.
			SBASN1Tree.__Global.ASN1WriteInteger(ASNBPtr, (int)FBodyPartId);

			// set contentInfo
			contentBSequence = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			// The child field is created constructed, and ContentInfo.SaveToTag sets its tag id to
			// SEQUENCE (48).
			FContentInfo.SaveToTag(contentBSequence);
		}

		 public uint BodyPartId { get { return FBodyPartId; } set { FBodyPartId = value;} }

		 public TElContentInfo ContentInfo { get { return FContentInfo; } set { FContentInfo = value;} }

	}
	
	// Defines CMS OtherMsg structure
	public class TElOtherMsg : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Like in TElTaggedContentInfo, read via an int-to-uint cast and written back via a
		/// uint-to-int cast.
		/// </summary>
		internal uint FBodyPartId;
		/// <summary>
		/// Raw OID content octets, not decoded.
		/// </summary>
		internal byte[] FMsgType;
		/// <summary>
		/// Full DER encoding, header included, of the otherMsgValue element.
		/// </summary>
		internal byte[] FMsgValue;
		
		/// <summary>
		/// Requires exactly three fields: a primitive INTEGER and a primitive OID, followed by a
		/// third element. The third element is checked separately below and must be constructed; a
		/// primitive otherMsgValue is rejected even though ANY would allow it.
		/// </summary>
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag content;

			// ASN.1 representation of the CMC request is as follows:
			//	OtherMsg ::= SEQUENCE {
			//  bodyPartID	BodyPartID,
			//	otherMsgType OBJECT IDENTIFIER,
			//  otherMsgValue ANY DEFINED BY otherMessageType }

			// check the tag being consistent with CMC OtherMsg specification
			if ((!Tag.IsConstrained) || (Tag.Count != 3) || (!(Tag.GetField(0).CheckType(2, false))) || (!(Tag.GetField(1).CheckType(6, false))))
				throw new EElCertificateRequestError("Invalid full PKI request data");
				
			// ok, read 	bodyPartID
			FBodyPartId = (uint)SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(0));
			
			// otherMsgType
			FMsgType = ((SBASN1Tree.TElASN1SimpleTag)Tag.GetField(1)).Content;

			// otherMsgValue
			if (!(Tag.GetField(2).IsConstrained))
				throw new EElCertificateRequestError("Invalid full PKI request data");

			// Same two-pass pattern as TElContentInfo.LoadFromTag: measure with an empty buffer,
			// allocate, write again, then trim to the reported size.
			content = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(2);
			SBUtils.__Global.SetLength(ref FMsgValue, 0);
			int size = 0;
			content.SaveToBuffer(ref FMsgValue, 0, ref size);
			SBUtils.__Global.SetLength(ref FMsgValue, size);
			content.SaveToBuffer(ref FMsgValue, 0, ref size);
			SBUtils.__Global.SetLength(ref FMsgValue, size);
		}
		
		/// <summary>
		/// Rebuilds the three-field SEQUENCE. The value is produced by re-parsing the stored
		/// encoding into a constructed tag rather than copying bytes.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag  Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag content;
			SBASN1Tree.TElASN1SimpleTag simpleTag;

			// see LoadFromTag for comments

			Tag.TagId = 48;
			// set BodyPartId tag
			simpleTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			SBASN1Tree.__Global.ASN1WriteInteger(simpleTag, (int)FBodyPartId);
			// set msg type
			simpleTag = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			simpleTag.TagId = 6;
			simpleTag.Content = FMsgType;

			// set msg value into raw encoded fragment
			content = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			// With WriteHeader off, the parsed element's own encoding takes the place of this
			// wrapper tag, so the output is not wrapped in an extra constructed layer.
			content.WriteHeader = false;
			// A null FMsgValue is passed as length 0. If LoadFromBuffer reports failure, the
			// method throws "Wrong parameters set", leaving Tag partly filled with the first two
			// fields.
			if (!(content).LoadFromBuffer(FMsgValue, 0, ((FMsgValue != null) ? ((byte[])FMsgValue).Length : 0)))
				throw new EElCertificateRequestError("Wrong parameters set");
		}
		
		/// <summary>
		/// Reached through the MsgType property setter. The getter returns the stored array
		/// directly.
		/// </summary>
		protected internal void SetMsgType(byte[] V)
		{
			FMsgType = (byte[])((byte[])(SBBufferUtils.__Global.CloneArray(V)));
		}

		protected internal void SetMsgValue(byte[] V)
		{
			FMsgValue = (byte[])((byte[])(SBBufferUtils.__Global.CloneArray(V)));
		}

		/// <summary>
		/// Unlike MsgType and MsgValue, this property is protected internal, so code outside the
		/// assembly cannot set the body part id.
		/// </summary>
		protected internal uint BodyPartId { get { return FBodyPartId; } set { FBodyPartId = value;} }

		public TElOtherMsg()
			: base()
		{
			// Starts with id 0 and both byte arrays from EmptyArray.
			FBodyPartId = (uint)(uint)(0);
			FMsgType = SBUtils.__Global.EmptyArray();
			FMsgValue = SBUtils.__Global.EmptyArray();
		}
		
		
		public override void Destroy()
		{
			// Both byte arrays are handed to ReleaseArrays before the base cleanup runs.
			SBUtils.__Global.ReleaseArrays(ref FMsgType, ref FMsgValue);
			
			base.Destroy();
		}
		
		public byte[] MsgType { get { return FMsgType; } set { ((TElOtherMsg)(this)).SetMsgType(value);} }

		public byte[] MsgValue { get { return FMsgValue; } set { ((TElOtherMsg)(this)).SetMsgValue(value);} }

	}
	
	// Defines CMS PKIData structures
	public class TElPKIData : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Each list is expected to hold one item type: TElTaggedAttribute here, TElTaggedRequest,
		/// TElTaggedContentInfo and TElOtherMsg in the next three. Destroy and SaveToBuffer cast
		/// entries to those types.
		/// </summary>
		internal SBLists.ArrayList FControlSequence;
		internal SBLists.ArrayList FReqSequence;
		internal SBLists.ArrayList FCMSSequence;
		internal SBLists.ArrayList FOtherMsgSequence;
		
		/// <summary>
		/// All four lists exist from construction on, so the load, save and destroy loops never
		/// meet a null list.
		/// </summary>
		public TElPKIData()
			: base()
		{
			FControlSequence = new SBLists.ArrayList();
			FReqSequence = new SBLists.ArrayList();
			FCMSSequence = new SBLists.ArrayList();
			FOtherMsgSequence = new SBLists.ArrayList();
		}
		
		
		/// <summary>
		/// Frees every item in each list first, then the four lists themselves. Items added by
		/// callers through the list properties are therefore owned and freed here too.
		/// </summary>
		public override void Destroy()
		{
			object item = null;
			object tmpFreeVarItem = null;
			for (int i = 0, stopVar0 = FControlSequence.Count - 1; i <= stopVar0; i++)
			{
				// The as cast gives null for an entry of another type, so such entries are not
				// cast to the expected class.
				item = FControlSequence[i] as TElTaggedAttribute;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElTaggedAttribute);
			}

			for (int i = 0, stopVar1 = FReqSequence.Count - 1; i <= stopVar1; i++)
			{
				item = FReqSequence[i] as TElTaggedRequest;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElTaggedRequest);
			}

			for (int i = 0, stopVar2 = FCMSSequence.Count - 1; i <= stopVar2; i++)
			{
				item = FCMSSequence[i] as TElTaggedContentInfo;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElTaggedContentInfo);
			}

			for (int i = 0, stopVar3 = FOtherMsgSequence.Count - 1; i <= stopVar3; i++)
			{
				item = FOtherMsgSequence[i] as TElOtherMsg;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElOtherMsg);
			}

			object tmpFreeVarFControlSequence = FControlSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFControlSequence);
			FControlSequence = tmpFreeVarFControlSequence as SBLists.ArrayList;
			
			object tmpFreeVarFReqSequence = FReqSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFReqSequence);
			FReqSequence = tmpFreeVarFReqSequence as SBLists.ArrayList;
			
			object tmpFreeVarFCMSSequence = FCMSSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFCMSSequence);
			FCMSSequence = tmpFreeVarFCMSSequence as SBLists.ArrayList;
			
			object tmpFreeVarFOtherMsgSequence = FOtherMsgSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFOtherMsgSequence);
			FOtherMsgSequence = tmpFreeVarFOtherMsgSequence as SBLists.ArrayList;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Serializes a SEQUENCE of four SEQUENCEs in the fixed order control, request, CMS, other.
		/// An empty list still produces an empty SEQUENCE, so the output always has the four
		/// children LoadFromBuffer requires.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SBASN1Tree.TElASN1ConstrainedTag dataSequence, sequence;
			TElTaggedAttribute taggedAttr;
			TElTaggedRequest taggedReq;
			TElTaggedContentInfo taggedContentInfo;
			TElOtherMsg otherMsg;

			try
			{
				tag.TagId = 48;

				// The same dataSequence variable is reused for each of the four groups. Each
				// AddField call appends the next group to the root.
				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;

				// add control sequence
				for (int i = 0, stopVar0 = FControlSequence.Count - 1; i <= stopVar0; i++)
				{
					// Each item gets a fresh constructed child, and the item's own SaveToTag gives
					// it its tag id and fields.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					taggedAttr = FControlSequence[i] as TElTaggedAttribute;
					// If an entry is not a TElTaggedAttribute, the as cast yields null and this
					// call throws a NullReferenceException.
					taggedAttr.SaveToTag(sequence);
				}

				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;

				// add request sequence
				for (int i = 0, stopVar1 = FReqSequence.Count - 1; i <= stopVar1; i++)
				{
					// Request entries follow the same per-item pattern as the control group.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					taggedReq = FReqSequence[i] as TElTaggedRequest;
					taggedReq.SaveToTag(sequence);
				}

				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;
				
				// add cms sequence
				for (int i = 0, stopVar2 = FCMSSequence.Count - 1; i <= stopVar2; i++)
				{
					// Each TElTaggedContentInfo tags its child as SEQUENCE (48) inside its own
					// SaveToTag.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					taggedContentInfo = FCMSSequence[i] as TElTaggedContentInfo;
					taggedContentInfo.SaveToTag(sequence);
				}
				
				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;
				
				// add other sequence
				for (int i = 0, stopVar3 = FOtherMsgSequence.Count - 1; i <= stopVar3; i++)
				{
					// TElOtherMsg.SaveToTag can throw if an item's MsgValue does not parse.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					otherMsg = FOtherMsgSequence[i] as TElOtherMsg;
					otherMsg.SaveToTag(sequence);
				}
				
				// The returned bool and the Size reported through ref come straight from the
				// tree's SaveToBuffer. The buffer handling is whatever that method implements.
				return tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				// The finally block frees the temporary tree whether serialization returns or
				// throws.
				object tmpFreeVartag = tag;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVartag);
				tag = tmpFreeVartag as SBASN1Tree.TElASN1ConstrainedTag;
			}
		}
		
		/// <summary>
		/// Parses the buffer and appends the decoded items to the existing lists. The lists are not
		/// cleared first, so loading twice into one object accumulates entries.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SBASN1Tree.TElASN1ConstrainedTag sequence;
			TElTaggedAttribute taggedAttr;
			TElTaggedRequest taggedReq;
			TElTaggedContentInfo taggedContentInfo;
			TElOtherMsg otherMsg;

			try
			{
				if (!(tag.LoadFromBuffer(Buffer, StartIndex, Size)))
					throw new EElCertificateRequestError("Invalid full PKI request data");
					
				// After parsing, the root holds the top-level elements found. The first element
				// must exist and be constructed.
				if ((tag.Count == 0) || (!(tag.GetField(0).IsConstrained)))
					throw new EElCertificateRequestError("Invalid full PKI request data");
					
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);

				// The element must be a SEQUENCE with exactly four constructed SEQUENCE children.
				// A buffer with three groups, such as a PKIResponse, fails here.
				if ((!(tag.CheckType(48, true))) || (tag.Count != 4) || (!(tag.GetField(0).CheckType(48, true))) || (!(tag.GetField(1).CheckType(48, true))) || (!(tag.GetField(2).CheckType(48, true))) || (!(tag.GetField(3).CheckType(48, true))))
					throw new EElCertificateRequestError("Invalid full PKI request data");

				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0));
				for (int i = 0, stopVar0 = sequence.Count - 1; i <= stopVar0; i++)
				{
					// Each new item is freed if its LoadFromTag throws, and the exception is
					// rethrown. Items already added from earlier elements stay in their lists.
					taggedAttr = new TElTaggedAttribute();
					try
					{
						// A primitive child makes this cast throw InvalidCastException. That
						// happens inside the try, so the new item is still freed.
						taggedAttr.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FControlSequence.Add(taggedAttr);
					}
					catch (System.Exception)
					{
						object tmpFreeVartaggedAttr = taggedAttr;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVartaggedAttr);
						taggedAttr = tmpFreeVartaggedAttr as TElTaggedAttribute;
						throw;
					}
				}

				// The second group holds TElTaggedRequest items, loaded with the same
				// free-on-failure pattern.
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(1));
				for (int i = 0, stopVar1 = sequence.Count - 1; i <= stopVar1; i++)
				{
					taggedReq = new TElTaggedRequest();
					try
					{
						taggedReq.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FReqSequence.Add(taggedReq);
					}
					catch (System.Exception)
					{
						object tmpFreeVartaggedReq = taggedReq;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVartaggedReq);
						taggedReq = tmpFreeVartaggedReq as TElTaggedRequest;
						throw;
					}
				}

				// The third group holds TElTaggedContentInfo items. Each one checks for an INTEGER
				// plus a SEQUENCE.
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(2));
				for (int i = 0, stopVar2 = sequence.Count - 1; i <= stopVar2; i++)
				{
					taggedContentInfo = new TElTaggedContentInfo();
					try
					{
						taggedContentInfo.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FCMSSequence.Add(taggedContentInfo);
					}
					catch (System.Exception)
					{
						object tmpFreeVartaggedContentInfo = taggedContentInfo;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVartaggedContentInfo);
						taggedContentInfo = tmpFreeVartaggedContentInfo as TElTaggedContentInfo;
						throw;
					}
				}

				// The fourth group holds TElOtherMsg items. Each one needs three fields and a
				// constructed value.
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(3));
				for (int i = 0, stopVar3 = sequence.Count - 1; i <= stopVar3; i++)
				{
					otherMsg = new TElOtherMsg();
					try
					{
						otherMsg.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FOtherMsgSequence.Add(otherMsg);
					}
					catch (System.Exception)
					{
						object tmpFreeVarotherMsg = otherMsg;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVarotherMsg);
						otherMsg = tmpFreeVarotherMsg as TElOtherMsg;
						throw;
					}
				}
			}
			finally
			{
				object tmpFreeVartag = tag;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVartag);
				tag = tmpFreeVartag as SBASN1Tree.TElASN1ConstrainedTag;
			}
		}

		 /// <summary>
		 /// The list itself is returned, so callers add or remove items directly. Whatever it holds
		 /// is serialized by SaveToBuffer and freed by Destroy.
		 /// </summary>
		 public SBLists.ArrayList ControlSequence { get { return FControlSequence; } }

		 public SBLists.ArrayList ReqSequence { get { return FReqSequence; } }

		 public SBLists.ArrayList CMSSequence { get { return FCMSSequence; } }

		 public SBLists.ArrayList OtherMsgSequence { get { return FOtherMsgSequence; } }

	}
	
	// Defines CMS PKIResponce structures
	public class TElPKIResponse : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Same ownership rules as TElPKIData, with three groups and no request list.
		/// </summary>
		internal SBLists.ArrayList FControlSequence;
		internal SBLists.ArrayList FCMSSequence;
		internal SBLists.ArrayList FOtherMsgSequence;
		
		public TElPKIResponse()
			: base()
		{
			FControlSequence = new SBLists.ArrayList();
			FCMSSequence = new SBLists.ArrayList();
			FOtherMsgSequence = new SBLists.ArrayList();
		}
		
		
		/// <summary>
		/// Frees the items of all three lists and then the lists, as in TElPKIData.Destroy.
		/// </summary>
		public override void Destroy()
		{
			object item = null;
			object tmpFreeVarItem = null;
			for (int i = 0, stopVar0 = FControlSequence.Count - 1; i <= stopVar0; i++)
			{
				item = FControlSequence[i] as TElTaggedAttribute;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElTaggedAttribute);
			}

			for (int i = 0, stopVar1 = FCMSSequence.Count - 1; i <= stopVar1; i++)
			{
				item = FCMSSequence[i] as TElTaggedContentInfo;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElTaggedContentInfo);
			}

			for (int i = 0, stopVar2 = FOtherMsgSequence.Count - 1; i <= stopVar2; i++)
			{
				item = FOtherMsgSequence[i] as TElOtherMsg;
				tmpFreeVarItem = item;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVarItem);
				item = (object)(tmpFreeVarItem as TElOtherMsg);
			}

			object tmpFreeVarFControlSequence = FControlSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFControlSequence);
			FControlSequence = tmpFreeVarFControlSequence as SBLists.ArrayList;
			
			object tmpFreeVarFCMSSequence = FCMSSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFCMSSequence);
			FCMSSequence = tmpFreeVarFCMSSequence as SBLists.ArrayList;
			
			object tmpFreeVarFOtherMsgSequence = FOtherMsgSequence;
			SBUtils.__Global.FreeAndNil(ref tmpFreeVarFOtherMsgSequence);
			FOtherMsgSequence = tmpFreeVarFOtherMsgSequence as SBLists.ArrayList;
			
			base.Destroy();
		}
		
        /// <summary>
        /// Writes a SEQUENCE of three SEQUENCEs in the order control, CMS, other. Empty lists still
        /// yield empty SEQUENCEs, so LoadFromBuffer's three-child check is met.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SBASN1Tree.TElASN1ConstrainedTag dataSequence, sequence;
			TElTaggedAttribute taggedAttr;
			TElTaggedContentInfo taggedContentInfo;
			TElOtherMsg otherMsg;

			try
			{
				tag.TagId = 48;

				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;

				// add control sequence
				for (int i = 0, stopVar0 = FControlSequence.Count - 1; i <= stopVar0; i++)
				{
					// Each control item gets its own constructed child, which
					// TElTaggedAttribute.SaveToTag fills in.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					taggedAttr = FControlSequence[i] as TElTaggedAttribute;
					taggedAttr.SaveToTag(sequence);
				}

				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;
				
				// add cms sequence
				for (int i = 0, stopVar1 = FCMSSequence.Count - 1; i <= stopVar1; i++)
				{
					// CMS entries become TElTaggedContentInfo SEQUENCEs inside the second group.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					taggedContentInfo = FCMSSequence[i] as TElTaggedContentInfo;
					taggedContentInfo.SaveToTag(sequence);
				}
				
				dataSequence = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField( true));
				dataSequence.TagId = 48;
				
				// add other sequence
				for (int i = 0, stopVar2 = FOtherMsgSequence.Count - 1; i <= stopVar2; i++)
				{
					// Other-message entries fill the third group, and their stored value encodings
					// are re-parsed on the way out.
					sequence = (SBASN1Tree.TElASN1ConstrainedTag)dataSequence.GetField(dataSequence.AddField( true));
					otherMsg = FOtherMsgSequence[i] as TElOtherMsg;
					otherMsg.SaveToTag(sequence);
				}
				
				// The result and Size come from the tree's SaveToBuffer, and the finally below
				// frees the tree.
				return tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object tmpFreeVartag = tag;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVartag);
				tag = tmpFreeVartag as SBASN1Tree.TElASN1ConstrainedTag;
			}
        }

        /// <summary>
        /// Same flow as TElPKIData.LoadFromBuffer, but the top element must have exactly three
        /// SEQUENCE children. A four-group PKIData buffer is rejected. Items are appended to the
        /// current lists.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
			SBASN1Tree.TElASN1ConstrainedTag tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			SBASN1Tree.TElASN1ConstrainedTag sequence;
			TElTaggedAttribute taggedAttr;
			TElTaggedContentInfo taggedContentInfo;
			TElOtherMsg otherMsg;

			try
			{
				if (!(tag.LoadFromBuffer(Buffer, StartIndex, Size)))
					throw new EElCertificateRequestError("Invalid full PKI request data");

				if ((tag.Count == 0) || (!(tag.GetField(0).IsConstrained)))
					throw new EElCertificateRequestError("Invalid full PKI request data");
					
				tag = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);

				// A count other than 3, or any child that is not a constructed SEQUENCE, throws
				// before any item is created.
				if ((!(tag.CheckType(48, true))) || (tag.Count != 3) || (!(tag.GetField(0).CheckType(48, true))) || (!(tag.GetField(1).CheckType(48, true))) || (!(tag.GetField(2).CheckType(48, true))))
					throw new EElCertificateRequestError("Invalid full PKI request data");

				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(0));
				for (int i = 0, stopVar0 = sequence.Count - 1; i <= stopVar0; i++)
				{
					// A failed item is freed and the exception rethrown. Earlier successfully
					// loaded items stay in the lists.
					taggedAttr = new TElTaggedAttribute();
					try
					{
						taggedAttr.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FControlSequence.Add(taggedAttr);
					}
					catch (System.Exception)
					{
						object tmpFreeVartaggedAttr = taggedAttr;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVartaggedAttr);
						taggedAttr = tmpFreeVartaggedAttr as TElTaggedAttribute;
						throw;
					}
				}

				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(1));
				for (int i = 0, stopVar1 = sequence.Count - 1; i <= stopVar1; i++)
				{
					// CMS elements map to TElTaggedContentInfo, the same type TElPKIData uses for
					// its third group.
					taggedContentInfo = new TElTaggedContentInfo();
					try
					{
						taggedContentInfo.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FCMSSequence.Add(taggedContentInfo);
					}
					catch (System.Exception)
					{
						object tmpFreeVartaggedContentInfo = taggedContentInfo;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVartaggedContentInfo);
						taggedContentInfo = tmpFreeVartaggedContentInfo as TElTaggedContentInfo;
						throw;
					}
				}

				sequence = (SBASN1Tree.TElASN1ConstrainedTag)(tag.GetField(2));
				for (int i = 0, stopVar2 = sequence.Count - 1; i <= stopVar2; i++)
				{
					// Other-message elements map to TElOtherMsg, and the item is freed if its
					// shape check throws.
					otherMsg = new TElOtherMsg();
					try
					{
						otherMsg.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(sequence.GetField(i)));
						FOtherMsgSequence.Add(otherMsg);
					}
					catch (System.Exception)
					{
						object tmpFreeVarotherMsg = otherMsg;
						SBUtils.__Global.FreeAndNil(ref tmpFreeVarotherMsg);
						otherMsg = tmpFreeVarotherMsg as TElOtherMsg;
						throw;
					}
				}
			}
			finally
			{
				object tmpFreeVartag = tag;
				SBUtils.__Global.FreeAndNil(ref tmpFreeVartag);
				tag = tmpFreeVartag as SBASN1Tree.TElASN1ConstrainedTag;
			}
        }

		 /// <summary>
		 /// The three list properties expose the owned lists directly, with no setters.
		 /// </summary>
		 public SBLists.ArrayList ControlSequence { get { return FControlSequence; } }

		 public SBLists.ArrayList CMSSequence { get { return FCMSSequence; } }

		 public SBLists.ArrayList OtherMsgSequence { get { return FOtherMsgSequence; } }
	}

	// Defines bodyPartid structures
	public class TElBodyPartID : TElBodyPartReference
	{
		/// <summary>
		/// A signed value, unlike the uint body part ids stored in TElTaggedContentInfo and
		/// TElOtherMsg.
		/// </summary>
		internal int FBodyPartID;

		internal int GetBodyPartID()
		{
			int result = FBodyPartID;
			return result;
		}

		internal void SetBodyPartID(int Value)
		{
			FBodyPartID = Value;
		}

		/// <summary>
		/// Tag must be a TElASN1SimpleTag. Null throws EElCertificateRequestError, while a non-null
		/// tag of another class fails the cast with InvalidCastException.
		/// </summary>
		protected internal override void SaveToTag(SBASN1Tree.TElASN1CustomTag  Tag)
		{
			if (Tag != null)
				SBASN1Tree.__Global.ASN1WriteInteger((SBASN1Tree.TElASN1SimpleTag)Tag, FBodyPartID);
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}
		
		/// <summary>
		/// Same type rule as SaveToTag: null raises the library error, and a constrained tag raises
		/// InvalidCastException.
		/// </summary>
		protected internal override void LoadFromTag(SBASN1Tree.TElASN1CustomTag  Tag)
		{
			if (Tag != null)
				FBodyPartID = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)Tag);
			else
				throw new EElCertificateRequestError("Wrong ASN.1 tag type");
		}
		

		/// <summary>
		/// The parameterless constructor starts with id 0, and the other constructor sets the id
		/// directly.
		/// </summary>
		public TElBodyPartID()
			: base()
		{
			FBodyPartID = 0;
		}
		
		public TElBodyPartID(int Value)
			: base()
		{
			FBodyPartID = Value;
		}
		
		
		/// <summary>
		/// There are no owned objects to free, so only the base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// The getter and setter go through GetBodyPartID and SetBodyPartID, which only read and
		/// write FBodyPartID.
		/// </summary>
		public int BodyPartID { get { return ((TElBodyPartID)(this)).GetBodyPartID();} set { ((TElBodyPartID)(this)).SetBodyPartID(value);} }

	}
}
