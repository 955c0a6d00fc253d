// Written from its callers (the extension classes of this unit): the base TElCustomExtension is absent from the first commit.
// Only the members the subclasses use or override: the extension's OID, criticality and raw value (stored before a subclass decodes it);
// the CRL extension lists' SaveToTag/SaveDefaultASN1Tags.
namespace SBX509Ext
{
	public class EElCertificateExtensionError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCertificateExtensionError(string AMessage) : base(AMessage) { }
	}

	public class TElCustomExtension : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FOID = new byte[0];
		protected internal byte[] FValue = new byte[0];
		protected internal bool FCritical;

		protected internal virtual void Clear()
		{
			FValue = new byte[0];
		}

		protected internal virtual byte[] GetOID()
		{
			return SBBufferUtils.__Global.CloneArray(FOID);
		}

		protected internal virtual void SetOID(byte[] Value)
		{
			FOID = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal virtual byte[] GetValue()
		{
			return SBBufferUtils.__Global.CloneArray(FValue);
		}

		/// <summary>Stores the raw extension value; subclasses then decode it.</summary>
		protected internal virtual void SetValue(byte[] Value)
		{
			FValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void RaiseInvalidExtensionError()
		{
			throw new EElCertificateExtensionError("Invalid extension");
		}

		public byte[] OID
		{
			get { return GetOID(); }
			set { SetOID(value); }
		}

		public byte[] Value
		{
			get { return GetValue(); }
			set { SetValue(value); }
		}

		public bool Critical
		{
			get { return FCritical; }
			set { FCritical = value; }
		}

		/// <summary>When set, SaveToTag also writes a FALSE criticality (the DER default, otherwise left out).</summary>
		public bool SaveDefaultASN1Tags
		{
			get { return FSaveDefaultASN1Tags; }
			set { FSaveDefaultASN1Tags = value; }
		}

		protected internal bool FSaveDefaultASN1Tags;

		/// <summary>Writes Extension ::= SEQUENCE { extnID, critical BOOLEAN DEFAULT FALSE, extnValue OCTET STRING } into Tag.</summary>
		public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = 0x30;
			SBASN1Tree.TElASN1SimpleTag Field = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Field.TagId = 6;
			Field.Content = OID;
			if (FCritical || FSaveDefaultASN1Tags)
			{
				Field = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
				Field.TagId = 1;
				Field.Content = new byte[] { (byte)(FCritical ? 0xFF : 0) };
			}
			Field = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Field.TagId = 4;
			Field.Content = Value;
		}
	}
}
