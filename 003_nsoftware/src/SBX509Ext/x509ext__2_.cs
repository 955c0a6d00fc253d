/*
 * Holds two more certificate extensions. TElSubjectDirectoryAttributesExtension decodes a DER
 * SEQUENCE of attributes into an owned TElPKCS7Attributes collection, each entry an attribute OID
 * with its values kept as encoded bytes. TElOCSPNoCheckExtension accepts only a value equal to an
 * encoded ASN.1 NULL.
 */
namespace SBX509Ext
{
				/* TElSubjectDirectoryAttributesExtension */



















	public class TElSubjectDirectoryAttributesExtension : TElCustomExtension
	{
		internal SBPKCS7Utils.TElPKCS7Attributes FAttributes;

		protected internal override void Clear()
		{
			base.Clear();

			// Emptying the collection is done after the base reset, so no attribute survives a
			// Clear.
			FAttributes.Count = 0;
		}


		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES);
			return result;
		}


		protected internal override void SetOID(byte[] Value)
		{

			// read only
			return;

		}



		protected internal override void SetValue(byte[] Value)
		{
			SBASN1Tree.TElASN1ConstrainedTag TempTag, f1, f2, f3;
			int l1, l2, l3;
			byte[] tmp = null;

			base.SetValue(Value);

			// The collection is reset before parsing, so a reload replaces the attributes instead
			// of adding to them.
			FAttributes.Count = 0;
			TempTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Unlike the other extension parsers, malformed input is skipped silently. A bad
				// top-level value leaves the collection empty, and entries not of the form
				// SEQUENCE { OBJECT, SET } are ignored.
				if ((TempTag.LoadFromBuffer(Value) && (TempTag.Count == 1) && TempTag.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true)))
				{
					f1 = ((SBASN1Tree.TElASN1ConstrainedTag)TempTag.GetField(0));
					int tmp0 = f1.Count - 1;
					l1 = 0;
					if (l1 <= tmp0)
						do
						{
							if ((f1.GetField(l1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true)))
							{
								f2 = ((SBASN1Tree.TElASN1ConstrainedTag)f1.GetField(l1));
								if (((f2.Count == 2) && f2.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false)) && (f2.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SET, true)))
								{
									// Grows the collection by one and stores the OID content in
									// the new last slot; that slot's values are then filled from
									// the SET.
									FAttributes.Count++;
									FAttributes[FAttributes.Count - 1] = ((SBASN1Tree.TElASN1CustomTag)f2.GetField(0)).Content;
									f3 = ((SBASN1Tree.TElASN1ConstrainedTag)f2.GetField(1));
									int tmp1 = f3.Count - 1;
									l2 = 0;
									if (l2 <= tmp1)
										do
										{
											// The first SaveToBuffer call starts with a zero
											// length, so l3 comes back holding the size the
											// element needs. The buffer is sized to that, and the
											// second call writes the encoded bytes.
											l3 = 0;
											f3.GetField(l2).SaveToBuffer(ref tmp, ref l3);
											SBUtils.__Global.SetLength(ref tmp, l3);
											f3.GetField(l2).SaveToBuffer(ref tmp, ref l3);
											SBUtils.__Global.SetLength(ref tmp, l3);
											FAttributes.get_Values(FAttributes.Count - 1).Add(tmp);
											l2++;
										} while (l2 <= tmp1);
								}
							}
							l1++;
						} while (l1 <= tmp0);
				}
			}
			finally
			{
				{
					object tmp2 = TempTag; SBUtils.__Global.FreeAndNil(ref tmp2); TempTag = (SBASN1Tree.TElASN1ConstrainedTag)tmp2;
				}
			}
		}

		public TElSubjectDirectoryAttributesExtension() : base()
		{
			FAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		}


		public override void Destroy()
		{
			{
				object tmp0 = FAttributes; SBUtils.__Global.FreeAndNil(ref tmp0); FAttributes = (SBPKCS7Utils.TElPKCS7Attributes)tmp0;
			}
			base.Destroy();
		}


		public SBPKCS7Utils.TElPKCS7Attributes Attributes { get {
				return FAttributes;
			} }
	}

				/* TElOCSPNoCheckExtension */



















	public class TElOCSPNoCheckExtension : TElCustomExtension
	{
		protected internal byte[] FNull;

		protected internal override void Clear()
		{
			base.Clear();

		}


		protected internal override void SetValue(byte[] Value)
		{
			TElOCSPNoCheckExtension self;
			self = this;

			base.SetValue(Value);
			// Any value whose bytes differ from the encoded NULL held in FNull raises the
			// invalid-extension error.
			if (SBBufferUtils.__Global.CompareArrays(Value, FNull) != 0)
				self.RaiseInvalidExtensionError();
		}


		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_OCSP_NO_CHECK);
			return result;
		}

		public TElOCSPNoCheckExtension() : base()
		{
			// The encoded NULL is built once per instance for comparison in SetValue and released
			// in Destroy.
			FNull = SBASN1.__Global.WriteNULL();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FNull);
			base.Destroy();
		}
	}
}
