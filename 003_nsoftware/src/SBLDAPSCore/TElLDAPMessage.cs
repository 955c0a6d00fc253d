/*
 * Parses and builds the outer envelope of an LDAP message, encoded as ASN.1 BER tags.
 * LoadFromBuffer fills FRootTag from raw bytes and then calls DoLoad, which checks the structure
 * and extracts the message ID into FMessageID and the operation element into FOpTag and FCode.
 * Subclasses such as the search entry message call LoadFromBuffer first and then read FOpTag. The
 * two-argument constructor goes the other way: it starts a root SEQUENCE holding only the message
 * ID, and SaveToBuffer serializes whatever FRootTag holds at that point. Each public method has
 * the same error rule: if DefaultExceptionHandler returns true the original exception is rethrown,
 * otherwise it is wrapped as error 81.
 */
using System;

using SBASN1Tree;
using SBBaseClasses;
using SBUtils;

namespace SBLDAPSCore
{
    public class TElLDAPMessage : TSBDisposableBase
    {
        protected internal int FMessageID;
        protected internal int FCode;
        /// <summary>
        /// Owned by this message and freed in Destroy.
        /// </summary>
        protected internal TElASN1ConstrainedTag FRootTag;
        /// <summary>
        /// Points into the tree under FRootTag, so it is valid only while FRootTag is alive.
        /// </summary>
        protected internal TElASN1CustomTag FOpTag;

        protected internal void LoadFromBuffer( ref byte[] Buf, int StartIndex, int Size ) 
        {
            TElLDAPMessage t = this;
            // The trace dump runs only when a dumper exists and its level is not ddlNone, so with
            // logging off the buffer is never written out.
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "LDAP", "SBLDAPSCore", "TElLDAPMessage", "LoadFromBuffer", "Buf:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "LDAP", "SBLDAPSCore", "TElLDAPMessage", "LoadFromBuffer", Buf, StartIndex, Size);
            }
            if (FRootTag.LoadFromBuffer( Buf, StartIndex, Size))
            {
                t.DoLoad();
            }
            else
            {
                throw new EElLDAPSClientError(82, "Wrong message content");
            }
        }

        /// <summary>
        /// The loaded root must hold exactly one constructed SEQUENCE (tag 48). That SEQUENCE must
        /// have 2 or 3 children: an INTEGER message ID, then the operation element. A third child,
        /// if present, is accepted but not read. Any "Wrong message content" thrown here passes
        /// through the catch below, so it may be rethrown as is or rewrapped as error 81.
        /// </summary>
        internal void DoLoad() 
        {
            try 
            {
                if ((FRootTag.Count != 1) || 
						!(FRootTag.GetField(0).CheckType(48, true)))
				{
					throw new EElLDAPSClientError(82, "Wrong message content");
				}
				TElASN1ConstrainedTag Tag = FRootTag.GetField(0) as TElASN1ConstrainedTag;
				TElASN1SimpleTag Tag1;
				int I;
				I = Tag.Count;
				if ((I < 2) || (I > 3))
				{
					throw new EElLDAPSClientError(82, "Wrong message content");
				}
				Tag1 = Tag.GetField(0) as TElASN1SimpleTag;
				FOpTag = Tag.GetField(1);
				if ((Tag1 != null) && (FOpTag != null))
				{
					FMessageID = SBASN1Tree.__Global.ASN1ReadInteger(Tag1);
					// The operation's tag id becomes Code, which subclasses check to confirm the
					// message type.
					FCode = FOpTag.TagId;
				}
				else
				{
					throw new EElLDAPSClientError(82, "Wrong message content");
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				else
					throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
	
		public TElLDAPMessage() : base()
		{
			
			try 
			{
				FMessageID = 0;
				// A default-built message has ID 0 and Code -1 until LoadFromBuffer succeeds.
				FCode = - 1;
				FRootTag = TElASN1ConstrainedTag.CreateInstance();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				else
					throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}

		public TElLDAPMessage( int MessageID, int Code ) : base()
		{
			
			try 
			{
				FRootTag = TElASN1ConstrainedTag.CreateInstance();
				FRootTag.TagId  = 48;
				TElASN1SimpleTag Tag;
				// AddField(false) adds a simple (non-constructed) child. Its index is passed
				// straight to GetField to get the new tag.
				Tag = FRootTag.GetField(FRootTag.AddField(false)) as TElASN1SimpleTag;
				Tag.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(Tag, MessageID);
				FMessageID = MessageID;
				FCode = Code;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				else
					throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}
		public override void Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through a temporary and the
			// result is written back.
			object TempObj = FRootTag;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FRootTag = (TElASN1ConstrainedTag)(TempObj);
			base.Destroy();
		}

		public void SaveToBuffer( ref byte[] Buf, int StartIndex, ref int Size ) 
		{
			
			try 
			{
				FRootTag.SaveToBuffer(ref Buf, StartIndex, ref Size);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				else
					throw new EElLDAPSClientError(81, "Internal error: %s", E.Message);
			}
		}

		public int Code 
		{ 
			get 
			{ 
				return FCode;
			}
		}

		public int ID 
		{ 
			get 
			{ 
				return FMessageID;
			}
		}
	}
}
