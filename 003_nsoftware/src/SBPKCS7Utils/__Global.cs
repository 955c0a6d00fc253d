// Absent from the first commit: the unit's __Global and issuer-type enum, written from their callers
// (TElPKCS7Attributes, TElPKCS7Issuer, SBPKCS7, SBPKCS10, SBPKCS12). Only the called members.
using SBASN1Tree;

namespace SBPKCS7Utils
{
	public enum TSBPKCS7IssuerType
	{
		itIssuerAndSerialNumber,
		itSubjectKeyIdentifier
	}

	public class __Global
	{
		/// <summary>
		/// Reads SET (or [n]) OF SEQUENCE { OID, SET OF value } into Attributes: the OID content, each value as its
		/// whole DER encoding, and the attribute's encoded SEQUENCE. Returns 0, or 7694 on malformed input.
		/// </summary>
		public static int ProcessAttributes(TElASN1CustomTag Tag, TElPKCS7Attributes Attributes)
		{
			if (!Tag.IsConstrained)
				return 7694;
			int Start = Attributes.Count;
			Attributes.Count = Start + Tag.Count;
			for (int I = 0; I < Tag.Count; I++)
			{
				TElASN1CustomTag Seq = Tag.GetField(I);
				if (!Seq.CheckType(48, true) || Seq.Count != 2 || !Seq.GetField(0).CheckType(6, false) || !Seq.GetField(1).CheckType(49, true))
				{
					Attributes.Count = Start;
					return 7694;
				}
				Attributes.SetAttribute(Start + I, Seq.GetField(0).Content);
				Attributes.SetRawAttributeSequence(Start + I, Seq.Encode());
				TElASN1CustomTag Values = Seq.GetField(1);
				for (int J = 0; J < Values.Count; J++)
					Attributes.get_Values(Start + I).Add(Values.GetField(J).Encode());
			}
			return 0;
		}

		/// <summary>
		/// Writes Attributes into Tag as TagId OF SEQUENCE { OID, SET OF value }; the values are stored encodings.
		/// </summary>
		public static void SaveAttributes(TElASN1ConstrainedTag Tag, TElPKCS7Attributes Attributes, byte TagId)
		{
			Tag.TagId = TagId;
			for (int I = 0; I < Attributes.Count; I++)
			{
				TElASN1ConstrainedTag Seq = TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
				Seq.TagId = 48;
				TElASN1SimpleTag Oid = TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(false)));
				Oid.TagId = 6;
				Oid.Content = Attributes[I];
				TElASN1ConstrainedTag Set = TElASN1CustomTag.op_Implicit(Seq.GetField(Seq.AddField(true)));
				Set.TagId = 49;
				for (int J = 0; J < Attributes.get_Values(I).Count; J++)
				{
					TElASN1SimpleTag V = TElASN1CustomTag.op_Implicit(Set.GetField(Set.AddField(false)));
					V.WriteHeader = false;
					V.Content = Attributes.get_Values(I)[J];
				}
			}
		}

		/// <summary>
		/// Reads an AlgorithmIdentifier SEQUENCE { OID, parameters OPTIONAL } (any constructed tag when ImplicitTagging):
		/// the OID content and the parameters' whole DER encoding (empty when absent). Returns 0, or 7694 on malformed input.
		/// </summary>
		public static int ProcessAlgorithmIdentifier(TElASN1CustomTag Tag, ref byte[] OID, ref byte[] Params, bool ImplicitTagging)
		{
			if (Tag == null || !Tag.IsConstrained || (!ImplicitTagging && !Tag.CheckType(48, true)) || Tag.Count < 1 || Tag.Count > 2
				|| !Tag.GetField(0).CheckType(6, false))
				return 7694;
			OID = Tag.GetField(0).Content;
			Params = Tag.Count > 1 ? Tag.GetField(1).Encode() : SBUtils.__Global.EmptyArray();
			return 0;
		}

		/// <summary>
		/// Writes an AlgorithmIdentifier into Tag (SEQUENCE, or ImplicitTag when nonzero): the OID, then Params (a DER
		/// encoding) or, when Params is empty and WriteNullIfParamsAreEmpty, NULL.
		/// </summary>
		public static void SaveAlgorithmIdentifier(TElASN1ConstrainedTag Tag, byte[] OID, byte[] Params, byte ImplicitTag, bool WriteNullIfParamsAreEmpty)
		{
			Tag.TagId = ImplicitTag != 0 ? ImplicitTag : (byte)48;
			TElASN1SimpleTag Oid = TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
			Oid.TagId = 6;
			Oid.Content = OID;
			if (Params != null && Params.Length > 0)
			{
				TElASN1SimpleTag P = TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
				P.WriteHeader = false;
				P.Content = Params;
			}
			else if (WriteNullIfParamsAreEmpty)
			{
				TElASN1SimpleTag P = TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(false)));
				P.TagId = 5;
			}
		}
	}
}
