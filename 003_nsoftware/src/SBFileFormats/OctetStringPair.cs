/*
 * Holds two byte arrays that are read from and written as a SEQUENCE of exactly two OCTET STRINGs.
 * Flag is not part of that encoding and is carried over only by Assign. Reset empties both arrays
 * and clears Flag, and runs at construction, at destruction and before each load or assign.
 */
namespace SBFileFormats
{
	internal sealed class OctetStringPair : SBBaseClasses.TSBDisposableBase
	{
		
		
		protected internal byte[] First;
		
		protected internal byte[] Second;
		
		protected internal bool Flag;
		
		public OctetStringPair() : base()
		{
			OctetStringPair a = this;
			a.Reset();
			
		}
		
		public override void Destroy()
		{
			OctetStringPair a = this;
			a.Reset();
			base.Destroy();
			
		}
		
		
		public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			OctetStringPair k = this;
			k.Reset();
			
			// Anything but a SEQUENCE of exactly two OCTET STRINGs throws, leaving the pair empty
			// from Reset.
			if (!((a.TagId == 48) && (a.Count == 2) && a.GetField(0).CheckType((byte) 4, false) && a.GetField(1).CheckType((byte) 4, false)))
			{
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}

			this.First = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(0))).Content;
			this.Second = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(1))).Content;
		}
		
		
		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			// Clearing the target first leaves only these two strings in it.
			a.Clear();
			a.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(false))));
			b.TagId = 4;
			b.Content = this.First;
			b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(false))));
			b.TagId = 4;
			b.Content = this.Second;

		}
		
		
		public void Assign(OctetStringPair a)
		{
			OctetStringPair b = this;
			b.Reset();
			this.First = SBBufferUtils.__Global.CloneArray(a.First);
			this.Second = SBBufferUtils.__Global.CloneArray(a.Second);
			this.Flag = a.Flag;
		}
		
		public void Reset()
		{
            SBUtils.__Global.SetLength(ref First, 0);
			SBUtils.__Global.SetLength(ref Second, 0);
			Flag = false;
		}
		
		
	}

	
}
