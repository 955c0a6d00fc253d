using System;
using System. Text;
namespace TlsHandshake {
	#region PKCS7 6.1
	/// <summary>
	/// Context tagged digest settings: the digest algorithm, the content algorithm, 
	/// the hash size and the signer version. 
	/// Fields that hold the default SHA-1 algorithm are not written on encoding. 
	/// </summary>
	internal class SignedData : AsnElement { internal AlgorithmIdentifier3 DigestAlgorithm = new AlgorithmIdentifier3();
/// <summary>
/// The algorithm identifier of the content.  
/// </summary>
		internal MaskGenAlgorithmIdentifier ContentInfo = new MaskGenAlgorithmIdentifier();
		/// <summary>
		/// The hash size in bytes.
		/// </summary>
		internal CertificateVersion Version = new CertificateVersion();
		/// <summary>
		/// The signer version.  
		/// </summary>
		internal CertificateVersion SignerVersion = new CertificateVersion();
		/// <summary>
		/// Constructor with the default mode.
		/// </summary>
		/// 
		public SignedData() {



			// set the default
			DigestAlgorithm.Algorithm.Oid = "1.3.14.3.2.26";
			// The defaults are no digest parameters, a hash size of 20 bytes and a signer version
			// of 1. The tag is 48 (0x30, SEQUENCE).
			DigestAlgorithm.Parameters.SetPresent(false);
			Version.IntValue = 20;
		 SignerVersion.IntValue = 1;
   Tag = 48;
   
		 }
		/// <summary>
		/// Constructor with the three fields. 
		/// </summary>
		/// <param name="digestOid">the message digest algorithm identiﬁer</param>
		/// <param name="contentOid">the algorithm identifier of the content</param>
		/// <param name="hashSize">the hash size; a negative value takes the size of the digest algorithm</param>
		public SignedData(string digestOid, string contentOid, int hashSize) {

			// The defaults are set first so that the arguments below override only the digest,
			// content and hash size.
			DigestAlgorithm.Algorithm.Oid = "1.3.14.3.2.26";
			DigestAlgorithm.Parameters.SetPresent(false);
			Version.IntValue = 20;
			SignerVersion.IntValue = 1;
			Tag = 48;

			DigestAlgorithm.Algorithm.Oid = digestOid;
			ContentInfo.MaskGenerator.Algorithm.Oid = contentOid;
			// A negative size is replaced by the size looked up from the digest algorithm's name.
			if (hashSize < 0) {

	    		hashSize = CryptoProvider.GetHashSizeByName(OidResolver.GetName(digestOid));

			}
			Version.IntValue = hashSize;
		}




		 /// <summary>
		 /// Decodes the content from the buffer.
		 /// </summary>
		 /// <param name="buffer">the underlined buffer.</param>
		 /// <param name="offset">the start offset</param>
		 /// <returns>the next offset</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
			// Each context field is optional but must come in order: [0] 0xA0, [1] 0xA1, [2] 0xA2,
			// [3] 0xA3. A missing field keeps its constructor default.
			if (PeekTag(buffer, offset) == 160) {
				AsnElement digestElement = new AsnElement();
				digestElement.SetTag(160);
				offset = digestElement.Decode(buffer, offset);
				DigestAlgorithm.LoadValue(digestElement.RawValue);

			}
   if (PeekTag(buffer, offset) == 161) {

    AsnElement contentElement = new AsnElement();
				contentElement.SetTag(161);
				offset = contentElement.Decode(buffer, offset);
				ContentInfo.LoadValue(contentElement.RawValue);

   }
   if (PeekTag(buffer, offset) == 162) {

    AsnElement versionElement = new AsnElement();
    versionElement.SetTag(162);
    offset = versionElement.Decode(buffer, offset);
    Version.LoadValue(versionElement.RawValue);

   }
			if (PeekTag(buffer, offset) == 163) {
				AsnElement signerElement = new AsnElement();
				signerElement.SetTag(163);
				offset = signerElement.Decode(buffer, offset);
				SignerVersion.LoadValue(signerElement.RawValue);

			}

   // This marks the element decoded once the tags run out, without a final length check on the
   // content.
   IsDecoded = true;
   return offset;
  }


		/// <summary>
		///  Encode the data to the buffer.
		/// </summary>
		/// <param name="output">to hold the data</param>
		public override void Encode(Asn1Node output) {
			Asn1Node node = new Asn1Node();
			Asn1Node digestNode;
			// A digest algorithm equal to the default OID is not written. On decode a missing [0]
			// keeps that same default, so the value survives a round trip. The OID must not be
			// null here, or Equals throws.
			if (DigestAlgorithm != null && !DigestAlgorithm.Algorithm.Oid.Equals("1.3.14.3.2.26")) {
				digestNode = new Asn1Node();
				DigestAlgorithm.Encode(digestNode);
				digestNode.Wrap(160);
				node.Append(digestNode.ToBytes());
			}

			Asn1Node contentNode;
			if (ContentInfo != null && ContentInfo.MaskGenerator != null && !ContentInfo.MaskGenerator.Algorithm.Oid.Equals("1.3.14.3.2.26")) {
				contentNode = new Asn1Node();
				ContentInfo.Encode(contentNode);
				contentNode.Wrap(161);
				node.Append(contentNode.ToBytes());
			}
			// The hash size and signer version are always written, even when they hold their
			// defaults.
			Asn1Node versionNode = new Asn1Node();
			Version.Encode(versionNode);
			versionNode.Wrap(162);
			node.Append(versionNode.ToBytes());
			Asn1Node signerNode = new Asn1Node();
			SignerVersion.Encode(signerNode);
			signerNode.Wrap(163);
			node.Append(signerNode.ToBytes());

			node.Wrap(Tag);
			output.Append(node.ToBytes());

		}
}
	#endregion PKCS7 PKCS7 6.1


	#region PKCS9 PKCS9 PKCS9 PKCS9 PKCS9
/// <summary>
/// The class defines the structure of an extended certificate info: 
/// a version, a certificate and attributes. 
/// </summary>
	internal class ExtendedCertificateInfo : AsnElement {
  		/// <summary>
		///  The version. 
		/// </summary>
		internal NullValue VersionNumber = new NullValue();
		/// <summary>
		///  The certificate. 
		/// </summary>
		internal SignerInfoEntry Certificate = new SignerInfoEntry();
   /// <summary>
   ///  The attributes. 
   /// </summary>
   internal AttributeValue Attributes = new AttributeValue();

   /// <summary>
   ///  Constructor. 
   /// </summary>
   public ExtendedCertificateInfo() {
    Tag = 48;
   }
   /// <summary>
   ///   Encode the data to the buffer. 
   /// </summary>
   /// <param name="output">The node to hold the data. </param>
			public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
    VersionNumber.Encode(node);
    Certificate.Encode(node);
    Attributes.Encode(node);

				node.Wrap(Tag);
    output.Append(node.ToBytes());
  }

		/// <summary>
		///   Decodes the content from the underlined buffer.  
		///   On return, the decoded flag will be false if the object can not be resolved properly. 
		///   If the object can not be decoded properly, exception will be raised.  
		/// </summary>
		/// <param name="buffer">the underlined buffer.</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next offset</returns>
   protected internal override int DecodeContent(byte[] buffer, int offset) {

    // The fields are decoded in order. An incomplete field returns at once, leaving this element
    // undecoded, and CompleteDecode runs only after all three are in.
    offset = VersionNumber.Decode(buffer, offset); 
				if (!VersionNumber.IsDecoded) { 
					return offset; 
				}
    offset = Certificate.Decode(buffer, offset);
				if (!Certificate.IsDecoded) {
					return offset;
				}
    offset = Attributes.Decode(buffer, offset);
				if (!Attributes.IsDecoded) {
					return offset;
				}

    offset = CompleteDecode(buffer, offset);

    return offset;
  }
}


/// <summary>
/// The class defines the structure of an extended certificate. 
/// </summary>
internal class ExtendedCertificateAlternative : AsnElement {
  /// <summary>
		///  The extended certificate info. 
		/// </summary>
		internal ExtendedCertificateInfo Info = new ExtendedCertificateInfo();
   /// <summary>
   ///  The algorithm identifier. 
   /// </summary>
   internal PlainAlgorithmIdentifier Identifier = new PlainAlgorithmIdentifier();
		/// <summary>
		///  The content bits. 
		/// </summary>
		internal KeyUsageEncoder Content = new KeyUsageEncoder();

		/// <summary>
		///   Ctor.  
		/// </summary>
		public ExtendedCertificateAlternative() {
			Tag = 48;
		}

		/// <summary>
		///   Encode the data to the buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
			Asn1Node node = new Asn1Node();
			Info.Encode(node);
			Identifier.Encode(node);
			Content.Encode(node);
			node.Wrap(Tag);
			output.Append(node.ToBytes());
		}

		/// <summary>
		///  Decodes the content from the underlined buffer. 
		///  On return, the decoded flag will be false if the object can not be resolved properly. 
		///  If the object can not be decoded properly, exception will be raised.   
		/// </summary>
		/// <param name="buffer">the underlined buffer.</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next offset</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {

   offset = Info.Decode(buffer, offset); 
			if (!Info.IsDecoded) { 
				return offset; 
			}
			offset = Identifier.Decode(buffer, offset);
			if (!Identifier.IsDecoded) {
				return offset;
			}
			offset = Content.Decode(buffer, offset);
			if (!Content.IsDecoded) {
				return offset;
			}

			offset = CompleteDecode(buffer, offset);

			return offset;
		}
}


internal class ExtendedCertificateOrCertificate : Asn1Choice {
		public const int ErrorCodeChoice = 226;

		/// <summary>
		/// The certificate option, tag 48. 
		/// </summary> 
		/// 
		internal SignerInfoEntry CertificateOption;
		/// <summary>
		/// The extended certificate option, tag 160. 
		/// </summary>
		internal ExtendedCertificateAlternative ExtendedOption;
		/// <summary>
		/// The attribute option, tag 161. 
		/// </summary>
		internal AttributeValue AttributeOption;
		// flags whether an option has been chosen
		private bool choiceSelected;


		/// <summary>
		///   the underlined BER/DER encoded buffer
		/// </summary>
		internal ByteBuffer EncodedBuffer = new ByteBuffer(0);



		public override void Encode(Asn1Node output) {
			// Encoding needs the certificate or the extended option. If both are set, only the
			// certificate is written.
			if (CertificateOption == null && ExtendedOption == null) {
				throw new MailException(ErrorCodeChoice, "None of the choices were specified in ExtendedCertificateOrCertificate.");
			}
			if (CertificateOption != null) {
				CertificateOption.Encode(output);
				return;
			} else {
				if (ExtendedOption != null) {
					ExtendedOption.Encode(output);
				}
				return;
			}
		}

		public override int Decode(byte[] buffer, int offset) {
			if (IsDecoded) {
				return offset;
			}
			int start = offset;

			// An option already fully decoded is dropped before decoding starts again.
			if (CertificateOption != null && CertificateOption.IsDecoded) {
				CertificateOption = null;

			}

			if (ExtendedOption != null && ExtendedOption.IsDecoded) {
				ExtendedOption = null;

			}

			// The option is chosen only once. Later calls on a longer buffer go on decoding the
			// same option.
			if (!choiceSelected) {
				// With no bytes left there is no tag to choose by, so this returns with nothing
				// selected and the element still undecoded.
				if (offset >= buffer.Length) {
     EncodedBuffer.AppendRange(buffer, start, offset);
					return offset;
				}
				// The first tag picks the option: 0xA0 means extended certificate, 0x30 means
				// certificate and 0xA1 means attribute. Any other tag throws error 222.
				if (PeekTag(buffer, offset) == 160) {
					ExtendedOption = new ExtendedCertificateAlternative();
     choiceSelected = true;

				} else if (PeekTag(buffer, offset) == 48) {
					CertificateOption = new SignerInfoEntry();
					choiceSelected = true;
				} else if (PeekTag(buffer, offset) == 161) {
					AttributeOption = new AttributeValue();
						choiceSelected = true;
				} else {
					throw new MailException(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
				}
			}

			if (ExtendedOption != null) {
				offset = ExtendedOption.Decode(buffer, offset);
				// The choice has no header of its own, so it reports the chosen option's header
				// and content lengths.
				HeaderLength = ExtendedOption.HeaderLength;
				ContentLength = ExtendedOption.ContentLength;
				IsDecoded = ExtendedOption.IsDecoded;
			} else if (CertificateOption != null) {
				offset = CertificateOption.Decode(buffer, offset);
				HeaderLength = CertificateOption.HeaderLength;
				ContentLength = CertificateOption.ContentLength;
				IsDecoded = CertificateOption.IsDecoded;
			} else if (AttributeOption != null) {
				offset = AttributeOption.Decode(buffer, offset);
				HeaderLength = AttributeOption.HeaderLength;
				ContentLength = AttributeOption.ContentLength;
				IsDecoded = AttributeOption.IsDecoded;

			}

			// Collects the bytes this call consumed, for GetEncoded.
			EncodedBuffer.AppendRange(buffer, start, offset);
			return offset;
		}
			/// <summary>
			/// After a decode, the captured input bytes are returned unchanged rather than
			/// re-encoded, so a signed structure keeps its exact original encoding.
			/// </summary>
			public byte[] GetEncoded() {
				if (IsDecoded && EncodedBuffer.GetLength() > 0) {
					return EncodedBuffer.ToArray();
				}
				return base.GetEncodedBytes();
			}
}


/// <summary>
/// The class define the structure of ExtendedCertificatesAndCertificates.  
/// It is SET OF ExtendedCertificateOrCertificate. 
/// </summary>
internal class ExtendedCertificateSet : Asn1Collection
 {
		/// <summary>
		/// the constructor. 
		/// </summary>
			public ExtendedCertificateSet() {
				// Tag 49 (0x31) is the universal SET tag.
				Tag = 49;
    }

		/// <summary>
    /// Encode the data to the buffer. 
    /// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				for (int index = 0; index < Items.Count; index++) {

					// Every item must be an ExtendedCertificateOrCertificate, because the cast
					// below requires it.
					if (!(Items[index] is AsnElement)) {
						throw new MailException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
					}
					((ExtendedCertificateOrCertificate)Items[index]).Encode(node);
				}
				node.Wrap(Tag);
     output.Append(node.ToBytes());
			}
		
		/// <summary>
		/// Supplies a new item of the type that Encode expects.
		/// </summary>
		protected internal override AsnElement CreateElement() {
				return new ExtendedCertificateOrCertificate();
			}
}


/// <summary>
/// The class define the structure of an algorithm identifier, containing an object id.  
/// </summary>
	internal class AlgorithmIdentifier3 : AlgorithmIdentifier { 
		/// <summary>
		/// the constructor. 
		/// </summary>
			public AlgorithmIdentifier3() {
   }
 }


/// <summary>
/// The class define the structure of DigestAlgorithmIdentifiers. 
/// it is SET OF AlgorithmIdentifier. 
/// </summary>
internal class DigestAlgorithmSet : Asn1Collection
 {
		/// <summary>
		/// the constructor. 
		/// </summary>
		public DigestAlgorithmSet() {
			Tag = 49;
		}
		/// <summary>
		/// Encode the data to the buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
			Asn1Node node = new Asn1Node();
			for (int index = 0; index < Items.Count; index++) {
				// Only AlgorithmIdentifier3 items are accepted. Any other item throws error 222
				// before anything is written.
				if (!(Items[index] is AlgorithmIdentifier3)) {
					throw new MailException(222, "Type validation error in DigestAlgorithmIdentifiers.");
				}
				((AlgorithmIdentifier3)Items[index]).Encode(node);
			}
			node.Wrap(Tag);
				output.Append(node.ToBytes());
		}
		
		protected internal override AsnElement CreateElement() {
				return new AlgorithmIdentifier3();
			}
}
/// <summary>
/// The class define the structure of the encrypted digest. 
/// </summary>
internal class NullParameters : SubjectKeyIdentifier { 
 	/// <summary>
 	/// the constructor. 
 	/// </summary>
			public NullParameters() {
   }
 }


/// <summary>
/// The class define the structure of SignerInfo. 
/// </summary>
internal class SignerInfo : AsnElement {
		/// <summary>
		/// The authenticated attributes kept as encoded.     
		/// </summary>
		public TaggedAttributes AuthenticatedAttributes;
  /// <summary>
  /// The ubribemexated attributes kept as encoded.
  /// </summary>
		public TaggedAttributes UbribemexatedAttributes;

		// Helper field, used to make sure it does not read the optional fields twice. 
		private bool authenticatedChecked;
		// Helper field, used to make sure it does not read the optional fields twice. 
		private bool ubribemexatedChecked;
		/// <summary>
		/// the version. 
		/// </summary>
		internal NullValue Version = new NullValue();
		/// <summary>
		/// the IssuerAndSerialNumber. 
		/// </summary>  
		internal IssuerAndSerial IssuerAndSerialNumber = new IssuerAndSerial();
		/// <summary>
		/// subjectKeyIdentifier. 
		/// </summary>  
		internal ContextSpecificParameters SubjectKeyIdentifier = new ContextSpecificParameters();
		/// 
		/// <summary>
		/// the digestAlgorithm   
		/// </summary>
		internal AlgorithmIdentifier3 DigestAlgorithmId = new AlgorithmIdentifier3();
		/// <summary>
		/// authenticatedAttributes.
		/// </summary>
		internal SignatureData AuthenticatedAttributesSlot = new SignatureData();
		/// <summary>
		/// digestEncryptionAlgorithm.
		/// </summary>
		internal AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier3();
		/// <summary>
		/// encryptedDigest.
		/// </summary>
	internal NullParameters Signature = new NullParameters();
	/// <summary>
	/// ubribemexatedAttributes.
	/// </summary>
		internal AttributeValue UbribemexatedAttributesSlot = new AttributeValue();
		/// <summary>
		/// Constructor with the default mode. 
		/// </summary> 
		public SignerInfo() {
			// Both attribute sets are optional and start absent. They are written as implicit [0]
			// (0xA0) and [1] (0xA1).
			Tag = 48;
			AuthenticatedAttributesSlot.SetPresent(false);
			UbribemexatedAttributesSlot.SetPresent(false);
			AuthenticatedAttributesSlot.Tag = 160;
			UbribemexatedAttributesSlot.Tag = 161;

		}

		/// <summary>
		/// The public interface for Encode the data to the buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
			Asn1Node node = new Asn1Node();
			Version.Encode(node);
			// The version chooses the signer identifier: 1 writes issuer and serial, 3 writes the
			// key identifier as implicit [0]. Any other version writes neither.
			if (Version.IntValue == 1) {
				IssuerAndSerialNumber.Encode(node);
			} else if (Version.IntValue == 3) {
				// The key identifier is written with the implicit context tag 0x80 instead of its
				// own tag.
				SubjectKeyIdentifier.Tag = 128;
				SubjectKeyIdentifier.Encode(node);
			}

   DigestAlgorithmId.Encode(node);
   // A present slot is written in preference to the stored encoded attributes. The stored bytes
   // are appended as already encoded content.
   if (AuthenticatedAttributesSlot.IsPresent()) {
    AuthenticatedAttributesSlot.SetTag(160);
    AuthenticatedAttributesSlot.Encode(node);
   } else if (AuthenticatedAttributes != null) {
    node.AppendContent(AuthenticatedAttributes.GetBytes());
   }
   SignatureAlgorithm.Encode(node);
   Signature.Encode(node);




			if (UbribemexatedAttributesSlot.IsPresent()) {
				UbribemexatedAttributesSlot.SetTag(161);
				UbribemexatedAttributesSlot.Encode(node);
			} else if (UbribemexatedAttributes != null) {
    node.AppendContent(UbribemexatedAttributes.GetBytes());
   }
   node.Wrap(Tag);
				output.Append(node.ToBytes());
		}
		/// <summary>
		///   native decoder.
		/// </summary>
		/// <param name="buffer">the buffer</param>
		/// <param name="offset">the offset</param>
		/// <returns>next position for decode</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
			// Each field is skipped once decoded, so the same instance can be decoded again with a
			// longer buffer and resume where it stopped.
			if (!Version.IsDecoded) {
				offset = Version.Decode(buffer, offset);
				if (!Version.IsDecoded) {
					return offset;
				}
			}
			if (Version.IntValue == 1) {
				if (!IssuerAndSerialNumber.IsDecoded) {
					offset = IssuerAndSerialNumber.Decode(buffer, offset);
					if (!IssuerAndSerialNumber.IsDecoded) {
						return offset;
					}
				}

			} else if (Version.IntValue == 3) {
				if (!SubjectKeyIdentifier.IsDecoded) {
					offset = SubjectKeyIdentifier.Decode(buffer, offset);
					if (!SubjectKeyIdentifier.IsDecoded) {
						return offset;
					}
				}
			} else {
				// Only versions 1 and 3 are understood. With StrictVersionCheck off, any other
				// version is read as if it carried an issuer and serial number.
				if (StrictVersionCheck) {
					throw new MailException(446, "not supported version number");
				} else {
					if (!IssuerAndSerialNumber.IsDecoded) {
						offset = IssuerAndSerialNumber.Decode(buffer, offset);
						if (!IssuerAndSerialNumber.IsDecoded) {
							return offset;
						}
					}
				}
			}

			if (!DigestAlgorithmId.IsDecoded) {
				offset = DigestAlgorithmId.Decode(buffer, offset);
				if (!DigestAlgorithmId.IsDecoded) {
					return offset;
				}
			}

			// The peek for the optional [0] attributes happens once. If the buffer ends here, the
			// check is left for the next call so the field is not wrongly marked absent.
			if (!authenticatedChecked) {
				if (offset >= buffer.Length) {
					return offset;
				}
				CheckAuthenticatedTag(buffer, offset);
			}
			if (AuthenticatedAttributesSlot.IsPresent() && !AuthenticatedAttributesSlot.IsDecoded) {
				offset = AuthenticatedAttributesSlot.Decode(buffer, offset);
				if (!AuthenticatedAttributesSlot.IsDecoded) {
					return offset;
				}
			}

			if (!SignatureAlgorithm.IsDecoded) {
				offset = SignatureAlgorithm.Decode(buffer, offset);
				if (!SignatureAlgorithm.IsDecoded) {
					return offset;
				}
			}

			if (!Signature.IsDecoded) {
				offset = Signature.Decode(buffer, offset);
				if (!Signature.IsDecoded) {
					return offset;
				}
			}
			// The ubribemexated attributes are the last optional field. They are only looked for
			// when bytes remain, so at the end of the buffer the slot keeps its absent setting.
			if (offset < buffer.Length) {
				if (!ubribemexatedChecked) {
					CheckUbribemexatedTag(buffer, offset);
				}
				if (UbribemexatedAttributesSlot.IsPresent() && !UbribemexatedAttributesSlot.IsDecoded) {
					offset = UbribemexatedAttributesSlot.Decode(buffer, offset);
					if (!UbribemexatedAttributesSlot.IsDecoded) {
						return offset;
					}
				}
			}

			offset = CompleteDecode(buffer, offset);

			// The attribute bytes are copied into the encoded holder only once, when it is still
			// null, so a holder set by the caller is kept.
			if (AuthenticatedAttributesSlot.IsPresent() && AuthenticatedAttributesSlot.IsDecoded && AuthenticatedAttributes == null) {
				AuthenticatedAttributes = new TaggedAttributes(160);
				AuthenticatedAttributes.Load(new AsnParser(AuthenticatedAttributesSlot.GetEncodedBytes()));
			}
			if (UbribemexatedAttributesSlot.IsPresent() && UbribemexatedAttributesSlot.IsDecoded && UbribemexatedAttributes == null) {
				UbribemexatedAttributes = new TaggedAttributes(161);
				UbribemexatedAttributes.Load(new AsnParser(UbribemexatedAttributesSlot.GetEncodedBytes()));
			}
			return offset;
		}
		protected internal void CheckAuthenticatedTag(byte[] buffer, int offset) {
			if (PeekTag(buffer, offset) == 160) {
				AuthenticatedAttributesSlot.SetPresent(true);
			} else {
				AuthenticatedAttributesSlot.SetPresent(false);
			}
			authenticatedChecked = true;
		}
		protected internal void CheckUbribemexatedTag(byte[] buffer, int offset) {
			// Unlike the authenticated check, this is a bit test. Any tag with both the 0x80 and
			// 0x20 bits set marks the slot present, not just 0xA1.
			if ((PeekTag(buffer, offset) & 160) == 160) {
				UbribemexatedAttributesSlot.SetPresent(true);
			} else {
				UbribemexatedAttributesSlot.SetPresent(false);
			}
			ubribemexatedChecked = true;
		}
		/// <summary>
		/// This is static, so changing it affects the decoding of every SignerInfo in the process.
		/// </summary>
		public static bool StrictVersionCheck = true;
	}



/// <summary>
/// The class define the structure of SignerInfos. 
/// it is set of SignerInfo. 
/// </summary>
internal class SignerInfoSet : Asn1Collection {
 /// <summary>
 /// the constructor. 
 /// </summary>
			public SignerInfoSet() {
				Tag = 49;
    }
  /// <summary>
  /// Encode the data to the buffer. 
  /// </summary>
		/// <param name="output">the node to hold the data</param>
			public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				for (int index = 0; index < Items.Count; index++) {

					if (!(Items[index] is SignerInfo)) {
						throw new MailException(222, "Type validation error in SignerInfos.");
					}
					((SignerInfo)Items[index]).Encode(node);
				}
				node.Wrap(Tag);
			output.Append(node.ToBytes());
			}
		
		protected internal override AsnElement CreateElement() {
				return new SignerInfo();
			}
 }

	internal class SignedDataBody : AsnElement {
		/// <summary>
		///  the version. 
		/// </summary>
		internal NullValue Version = new NullValue();
		/// <summary>
		/// the digestAlgorithms
		/// </summary>
		internal DigestAlgorithmSet DigestAlgorithms = new DigestAlgorithmSet();
		/// <summary>
		/// the content info. 
		/// </summary>
		internal ContentInfo ContentData = new ContentInfo();
		/// <summary>
		/// the extendedCertificatesAndCertificates. 
		/// </summary>
		internal ExtendedCertificateSet Certificates = new ExtendedCertificateSet();
		/// <summary>
		/// the certificate revocation lists. 
		/// </summary>
		internal AttributeValue Crls = new AttributeValue();
		/// <summary>
		/// the signerInfos. 
		/// </summary>
		internal SignerInfoSet SignerInfos = new SignerInfoSet();
		// Helper flag, used to make sure it does not read the optional certificates twice. 
		private bool certificatesChecked;
		// Helper flag, used to make sure it does not read the optional revocation lists twice. 
		private bool crlsChecked;
		/// <summary>
		/// Constructor with the default mode. 
		/// </summary> 
		public SignedDataBody() {
			// Certificates use the implicit [0] tag, and revocation lists start absent.
			Tag = 48;
			Certificates.Tag = 160;
			Crls.SetPresent(false);
		}

		/// <summary>
		///   Ctor.  
		/// </summary>
		public SignedDataBody(IDataWriter writer) {
			ContentData = new ContentInfo(writer);
			Tag = 48;
			Certificates.Tag = 160;
			Crls.SetPresent(false);
		}

		/// <summary>
		/// Encode the data to the buffer. 
		///  Not any data was cached in the native buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				// The version written is always 1, whatever value was decoded.
				Version.IntValue = 1;
				Version.Encode(node);
				DigestAlgorithms.Encode(node);
				ContentData.Encode(node);
				if (Certificates.IsPresent()) {
					Certificates.SetTag(160);
					Certificates.Encode(node);
				}
				if (Crls.IsPresent()) {
					Crls.SetTag(161);
					Crls.Encode(node);
				}
				SignerInfos.Encode(node);

    node.Wrap(Tag);
				output.Append(node.ToBytes());
			}

		/// <summary>
		///   native decode the buffer.
		/// </summary>
		/// <param name="buffer">the data buffer</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
			if (!Version.IsDecoded) {
				offset = Version.Decode(buffer, offset);
				if (!Version.IsDecoded) {
					return offset;
				}
			}

			if (!DigestAlgorithms.IsDecoded) {
				offset = DigestAlgorithms.Decode(buffer, offset);
				if (!DigestAlgorithms.IsDecoded) {
					return offset;
				}
			}
			if (!ContentData.IsDecoded) {
				offset = ContentData.Decode(buffer, offset);
				if (!ContentData.IsDecoded) {
					return offset;
				}
			}
			// As in SignerInfo, the optional-field peek is postponed when the buffer ends, so a
			// later call with more data still sees the tag.
			if (!certificatesChecked) {
				if (offset >= buffer.Length) {
					return offset;
				}
				CheckCertificatesTag(buffer, offset);
			}
			// Certificates are looked for only under 0xA0 and revocation lists only under 0xA1.
			// The tags must come in this order, before the signer infos.
			if (Certificates.IsPresent() && !Certificates.IsDecoded) {
				offset = Certificates.Decode(buffer, offset);
				if (!Certificates.IsDecoded) {
					return offset;
				}
			}
			if (!crlsChecked) {
				if (offset >= buffer.Length) {
					return offset;
				}
				CheckCrlsTag(buffer, offset);
			}
			if (Crls.IsPresent() && !Crls.IsDecoded) {
				offset = Crls.Decode(buffer, offset);
				if (!Crls.IsDecoded) {
					return offset;
				}
			}
			if (!SignerInfos.IsDecoded) {
				offset = SignerInfos.Decode(buffer, offset);
				if (!SignerInfos.IsDecoded) {
					return offset;
				}
			}
   offset = CompleteDecode(buffer, offset);
			return offset;
		}

		private void CheckCertificatesTag(byte[] buffer, int offset) {

			if (PeekTag(buffer, offset) == 160) {
				Certificates.SetPresent(true);
			} else {
				Certificates.SetPresent(false);
			}
			certificatesChecked = true;
		}
		private void CheckCrlsTag(byte[] buffer, int offset) {
			if (PeekTag(buffer, offset) == 161) {
				Crls.SetPresent(true);
			} else {
				Crls.SetPresent(false);
			}
			crlsChecked = true;
		}
	}


/// <summary>
/// The class define the structure of an empty value.  
/// </summary>
internal class NullContent : SubjectKeyIdentifier { 
 	/// <summary>
 	/// the constructor. 
 	/// </summary>
			public NullContent() {
	    }
 }




	/// <summary>
	/// The class define the structure of a digest info: an algorithm and a value.   
	/// </summary>
	internal class DigestInfo : AsnElement {
		/// <summary>
		/// the algorithm 
		/// </summary>
		internal AlgorithmIdentifier3 Algorithm = new AlgorithmIdentifier3();
		/// <summary>
		///  the value. 
		/// </summary>
		internal NullContent Null = new NullContent();
		/// <summary>
		/// Constructor with the default mode. 
		/// </summary>
		public DigestInfo() {

			Tag = 48;

		}

		/// <summary>
		/// The public interface for Encode the data to the buffer. 
		///  Not any data was cached in the native buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				Algorithm.Encode(node);
				Null.Encode(node);


				node.Wrap(Tag);
				output.Append(node.ToBytes());
			}

		/// <summary>
		///   native decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {

				offset = Algorithm.Decode(buffer, offset); 
				if (!Algorithm.IsDecoded) { 
					return offset; 
				}
				offset = Null.Decode(buffer, offset);
				if (!Null.IsDecoded) {
					return offset;
				}

				offset = CompleteDecode(buffer, offset);

			return offset;
		}
	}



/// <summary>
/// The class define the structure of a signature algorithm identifier.  
/// </summary>
internal class SignatureAlgorithmId : AlgorithmIdentifier { 
 	/// <summary>
 	/// the constructor. 
 	/// </summary>
			public SignatureAlgorithmId() {
	    }
 }


/// <summary>
/// The class defines a version, an algorithm and a content info. 
/// </summary>
internal class IssuerAndSerialSet : AsnElement {
 /// <summary>
 /// version field. 
 /// </summary>
		internal NullValue Version = new NullValue();
		/// <summary>
		/// algorithm field. 
		/// </summary>
		internal SignatureAlgorithmId Algorithm = new SignatureAlgorithmId();
		/// <summary>
		/// content info field. 
		/// </summary>
			internal ContentInfo Parameters = new ContentInfo();

  /// <summary>
  /// Constructor with the default mode. 
  /// </summary> 
  public IssuerAndSerialSet() {
    Tag = 48;
  }
		/// <summary>
		///Constructor with the paramters. 
		/// </summary>
		/// <param name="writer">the writer for the content info</param>
		public IssuerAndSerialSet(IDataWriter writer) {
			Tag = 48;
			Parameters = new ContentInfo(writer);
		}

  /// <summary>
  /// Encode the top of the hierarchy to the buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
  public override void Encode(Asn1Node output) {
			Asn1Node node = new Asn1Node();
			
   Version.Encode(node);
			Algorithm.Encode(node);
			Parameters.Encode(node);
			
			

			node.Wrap(Tag);
			output.Append(node.ToBytes());
		}

		/// <summary>
		///Native decode for the top of the hierarchy from the buffer. 
		/// </summary>
		/// <param name="buffer"> byte array holding the encoded value</param>
		/// <param name="offset"> position in the buffer to start decoding</param>
		/// <returns> offset the current buffer.</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
   
			offset = Version.Decode(buffer, offset); 
			if (!Version.IsDecoded) { 
				return offset; 
			}
			offset = Algorithm.Decode(buffer, offset);
			if (!Algorithm.IsDecoded) {
				return offset;
			}
			offset = Parameters.Decode(buffer, offset);
			if (!Parameters.IsDecoded) {
				return offset;
			}
			offset = CompleteDecode(buffer, offset);

			return offset;
		}
}


/// <summary>
/// The class define the structure of an element whose content is skipped. 
/// </summary>
internal class EndOfContent : AsnElement {
  /// <summary>
  ///  Constructor with default mode. 
  /// </summary> 
  public EndOfContent() {
    // Tag 4 is the universal OCTET STRING tag.
    Tag = 4;
  }

  /// <summary>
  /// Skips the content. 
  /// </summary>
			/// <param name="buffer">the byte array to decode</param>
			/// <param name="offset">position in the buffer where the content starts</param>
			/// <returns>offset for the current buffer</returns>
			protected internal override int DecodeContent(byte[] buffer, int offset) {

				IsDecoded = true;
				// The content is skipped unread. For example, with the content starting at 10 and
				// a length of 32, decoding resumes at 42.
				return offset + ContentLength;
			}
		}



/// <summary>
/// The class define the structure of a revocation list entry: a version and an encrypted content info. 
/// </summary>
internal class RevocationList : AsnElement {
 /// <summary>
 /// The version field. 
 /// </summary>
			internal NullValue Version = new NullValue();
  /// <summary>
  /// The value field. 
  /// </summary>
  internal EncryptedContentInfo Revoked = new EncryptedContentInfo();

  /// <summary>
  ///   Constructor.  
  /// </summary>
  public RevocationList() {
    Tag = 48;
  }

  /// <summary>
  ///   Encode the data to the buffer. 
  ///   Not any data was cached in the native buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
  public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				Version.Encode(node);
    Revoked.Encode(node);
    node.Wrap(Tag);
    output.Append(node.ToBytes());
  }

  /// <summary>
  /// From buffer to object.
  ///   If the object can not be decoded properly, exception will be raised.  
  /// </summary>
  /// <param name="buffer">the underlined buffer.</param>
  /// <param name="offset">the start offset</param>
  /// <returns>the next offset</returns>
  protected internal override int DecodeContent(byte[] buffer, int offset) {
    offset = Version.Decode(buffer, offset); 
				if (!Version.IsDecoded) { 
					return offset; 
				}
    offset = Revoked.Decode(buffer, offset);
				if (!Revoked.IsDecoded) {
					return offset;
				}

    offset = CompleteDecode(buffer, offset);

    return offset;
  }
}


/// <summary>
/// The class define the structure of a content type and its value. 
/// </summary>
internal class ContentTypeAndValue : AsnElement {
  /// <summary>
		/// The content type.   
		/// </summary>
		internal ContentTypeId ContentType = new ContentTypeId();

  /// <summary>
  /// The content value. 
  /// </summary>
  internal SubjectKeyIdentifier ContentValue = new SubjectKeyIdentifier();
		/// <summary>
		/// Constructor with the default mode. 
		/// </summary>
		public ContentTypeAndValue() {
			Tag = 48;

		}

		/// <summary>
		/// Encode the data to the buffer. 
		///  Not any data was cached in the native buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				ContentType.Encode(node);
				ContentValue.Encode(node);


				node.Wrap(Tag);
				output.Append(node.ToBytes());
			}
		/// <summary>
		///  Native decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
				offset = ContentType.Decode(buffer, offset); 
				if (!ContentType.IsDecoded) { 
					return offset; 
				}
				offset = ContentValue.Decode(buffer, offset);
				if (!ContentValue.IsDecoded) {
					return offset;
				}

				offset = CompleteDecode(buffer, offset);

			return offset;
		}

}

/// <summary>
/// The class define the structure of base object id class. 
/// No other field needed to be encoded/decoded. 
/// </summary>
internal class ContentTypeId : AlgorithmIdentifier { 
 	/// <summary>
 	/// the constructor. 
 	/// </summary>
			public ContentTypeId() {
    }
 }
/// <summary>
/// The class define the structure of an extension. 
/// </summary>
internal class Extension : AsnElement {
 // helper field to make sure it does not re-read the tag 
			private bool criticalChecked = false;
  /// <summary>
			/// The extension id. 
			/// </summary>
			internal ObjectIdentifier2 ExtensionId = new ObjectIdentifier2();
  /// <summary>
  /// The optional critical flag. 
  /// </summary>
  internal AsnElement Critical = new AsnElement();
  /// <summary>
			/// The extension value. 
			/// </summary>
			internal SubjectKeyIdentifier ExtensionValue = new SubjectKeyIdentifier();

				/// <summary>
				/// Constructor with the default mode. 
				/// </summary>
				public Extension() {
					Tag = 48;
					Critical.SetTag(1);
					 
				}

				/// <summary>
				/// Encode the data to the buffer. 
				/// </summary>
				/// <param name="output">the node to hold the data</param>
				public override void Encode(Asn1Node output) {
					Asn1Node node = new Asn1Node();
					ExtensionId.Encode(node);
					// The flag is written only when marked present, so an absent flag means "not
					// critical" to a reader.
					if (Critical.IsPresent()) {
						Critical.Encode(node);
					}
					ExtensionValue.Encode(node);


					node.Wrap(Tag);
					output.Append(node.ToBytes());
				}

		/// <summary>
		///  Object decode. 
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
   
			offset = ExtensionId.Decode(buffer, offset); 
			if (!ExtensionId.IsDecoded) { 
				return offset; 
			}
			if (!criticalChecked) {
				// At the end of the buffer the peek is postponed, so a later call can still find
				// the flag.
				if (offset >= buffer.Length) {
					return offset;
				}
				CheckCriticalTag(buffer, offset);
			}
			// The critical flag is an optional BOOLEAN (tag 1). Its presence is decided once by
			// peeking at the byte after the id.
			if (Critical.IsPresent()) {
				offset = Critical.Decode(buffer, offset);
			}
			offset = ExtensionValue.Decode(buffer, offset);
			if (!ExtensionValue.IsDecoded) {
				return offset;
			}

			offset = CompleteDecode(buffer, offset);
			return offset;
		}

		private void CheckCriticalTag(byte[] buffer, int offset) {
			if (PeekTag(buffer, offset) == 1) {
				Critical.SetPresent(true);
			} else {
				Critical.SetPresent(false);
			}
			criticalChecked = true;
		}
	}


	/// <summary>
	/// The class define the structure of Extensions. 
	/// </summary>
	internal class ExtensionList : Asn1Collection {
		/// <summary>
		/// constructor 
		/// </summary>
		public ExtensionList() {
			Tag = 48;
		}

		/// <summary>
		/// Encode the data to the buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				for (int index = 0; index < Items.Count; index++) {
					if (!(Items[index] is Extension)) {
						throw new MailException(222, "Type validation error in Extensions.");
					}
					((Extension)Items[index]).Encode(node);
				}

				node.Wrap(Tag);
				output.Append(node.ToBytes());
			}
		
		protected internal override AsnElement CreateElement() {
				return new Extension();
			}
	}


/// <summary>
/// The class define the structure of GeneralNames. 
/// </summary>
internal class GeneralNames : Asn1Collection {
 /// <summary>
 /// constructor 
 /// </summary>
			public GeneralNames() {
    Tag = 48;
  }

  /// <summary>
  /// Encode the data to the buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				for (int index = 0; index < Items.Count; index++) {
					if (!(Items[index] is GeneralName)) {
						throw new MailException(222, "Type validation error in Extensions.");
					}
					((GeneralName)Items[index]).Encode(node);
				}
				node.Wrap(Tag);
				output.Append(node.ToBytes());
			}

		
		protected internal override AsnElement CreateElement() {
			return new GeneralName();
		}

}
/// <summary>
/// The class define the structure of a general name in SubjectAltName.  
/// </summary>
internal class GeneralName : AsnElement {
 /// <summary>
 /// the tag number of the name 
 /// </summary>
 internal int NameType
 { 
  get; 
  
  set; 
 }
   /// <summary>
		/// the name as text.  
		/// </summary>
			internal string NameValue = "";

  /// <summary>
  /// Constructor with the default mode.
  /// </summary>
  public GeneralName() {
   // The default is [0]. Encode takes the name form from the low bits of this tag.
   Tag = 160;
  }


		/// <summary>
  /// Encode the top of the hierarchy to the buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
  public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
    // The context number sits in the low four bits of the tag. For example, 0x87 gives 7, an IP
    // address.
    NameType = Tag & 0x000F;
				int tagNumber = (int)(Tag & 0x000F);

				switch (tagNumber) {
					case (0x01): 
					case (0x02): 
					case (0x06): {

							// Forms 1, 2 and 6 are written as the raw bytes of the text.
							node.AppendContent(StringUtil.ToBytes(NameValue));

						} break;
					case (0x07): {

							string[] parts = StringUtil.Split(NameValue, ".");
							// An IP name must be exactly four dot-separated parts. A 16-byte
							// address cannot be written here, although Decode can read one.
							if (parts.Length != 4) {
								throw new MailException(NameValue + " not supported");
							}

							byte[] address = new byte[4];
							// Each part is cut to its low 8 bits, so "300" becomes 44 (300 &
							// 0xFF). Int32.Parse throws on a part that is not a number.
							address[0] = (byte)((Int32.Parse(parts[0]) & 0x000000FF));
							address[1] = (byte)((Int32.Parse(parts[1]) & 0x000000FF));
							address[2] = (byte)((Int32.Parse(parts[2]) & 0x000000FF));
							address[3] = (byte)((Int32.Parse(parts[3]) & 0x000000FF));
							node.AppendContent(address);

						} break;
					default: {
							// Forms other than 1, 2, 6 and 7 cannot be encoded, although form 0
							// can be decoded.
							throw new MailException("SubjectAltName:" + Tag.ToString() + " not supported.");
						}

				}

				node.Wrap(Tag);
				output.Append(node.ToBytes());
			}



		/// <summary>
		///  Decodes from the underlined buffer. 
		///  On return, the decoded flag will be false if the object can not be resolved properly. 
		///  If the object can not be decoded properly, exception will be raised.  
		/// </summary>
		/// <param name="buffer">the underlined buffer.</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next offset</returns>
  public override int Decode(byte[] buffer, int offset) {

			if (offset >= buffer.Length) {
				return offset;
			}

			int start = offset;
			// based on the tag of the optional field, it choose different constructor to decode the buffer. 
			AsnElement element = null;
			// Only the low four bits choose the name form, so the class and constructed bits of
			// the read tag are ignored.
			int tagNumber = (int)((int)PeekTag(buffer, offset) & 0x000F);
			NameType = tagNumber;

			switch (tagNumber) {
				case (0x00): {
						element = new OtherName();

					} break;
				case (0x01): {
						element = new Asn1IA5String();
						break;
					} 
				case (0x02): {


						element = new Asn1IA5String();

						break;
					}
				case (0x06): {
						element = new Asn1IA5String();
						break;
					}
				case (0x07): {
						element = new SubjectKeyIdentifier();
						break;
					}
				default: {
						element = new AsnElement();
						break;
					}
			}
			// The stored tag is rebuilt as a primitive context tag. For example, 0xA0 read from
			// the buffer is stored as 0x80.
			Tag = (int)(tagNumber | 0x80);

			// The inner element is told the exact tag found, so it accepts the implicit context
			// tag instead of its own universal one.
			element.SetTag(PeekTag(buffer, offset));
			offset = element.Decode(buffer, offset);
			if (!element.IsDecoded) {
				// On an incomplete element this returns the start offset, not the advanced one, so
				// the caller can retry the whole name.
				return start;
			}

			// Only an otherName with this type id gets its text from the inner string bytes. Any
			// other otherName falls through to the generic text conversion of the raw value.
			if (tagNumber == 0 && ((OtherName)element).TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) {
				byte[] value = ((OtherName)element).Value.Content.RawValue;
				int length = 0;
				// Stops at the first zero byte, so trailing padding is dropped. For example, bytes
				// 61 62 00 00 give a length of 2. With no zero byte the whole value is used.
				for (length = 0; (length < value.Length) && (value[length] != 0); length++) ;
				NameValue = StringUtil.GetString(value, 0, length);
			} else if (tagNumber == 7) {
				// Only 4-byte (IPv4) and 16-byte (IPv6) addresses are accepted. Any other length
				// throws error 446.
				if (element.RawValue.Length == 4) {

					NameValue = (element.RawValue[0] & 0x000000FF).ToString() + "." + (element.RawValue[1] & 0x000000FF).ToString() + "." + (element.RawValue[2] & 0x000000FF).ToString() + "." + (element.RawValue[3] & 0x000000FF).ToString();

				} else if (element.RawValue.Length == 16) {
					NameValue = StringUtil.FormatIPv6(element.RawValue);
				} else {
					throw new MailException(446, "Error decoding.");
				}
			} else {
				NameValue = StringUtil.ToText(element.RawValue);
			}


			// The name reports the inner element's sizes as its own, because it has no header of
			// its own.
			HeaderLength = element.HeaderLength;
			ContentLength = element.ContentLength;

			offset = CompleteDecode(buffer, offset);

			return offset;
		}
}
/// <summary>
/// The class define the structure of otherName.  
/// </summary>
internal class OtherName : AsnElement {

		/// <summary>
		/// The typeId.  
		/// </summary>
				internal ObjectIdentifier2 TypeId = new ObjectIdentifier2();
  /// <summary>
  /// The optional value.  
  /// </summary>
  internal ContextTagged Value = new ContextTagged(0xA0);

  /// <summary>
  ///  Constructor.  
  /// </summary>
  public OtherName() {
    Tag = 48;
  }

  /// <summary>
  /// Encode the data to the buffer. 
  /// </summary>
  /// <param name="output">the node holding the encoded buffer </param>
  public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				TypeId.Encode(node);
				Value.Encode(node);
				node.Wrap(Tag);

				output.Append(node.ToBytes());
			}

		/// <summary>
		///  Decodes the content from the underlined buffer. 
		///  On return, the decoded flag will be false if the object can not be resolved properly. 
		///  If the object can not be decoded properly, exception will be raised.   
		/// </summary>
		/// <param name="buffer">the underlined buffer.</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next offset</returns>
  protected internal override int DecodeContent(byte[] buffer, int offset) {
    offset = TypeId.Decode(buffer, offset); 
				if (!TypeId.IsDecoded) { 
      return offset; 
				}
				// Only these two type ids decode a value: the first as a UTF-8 string, the second
				// as an octet-string element inside the explicit [0].
				if (TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) {
					offset = Value.DecodeWithElement(buffer, offset, new Asn1Utf8String());
					if (!Value.IsDecoded) {
						return offset;
					}

				} else if (TypeId.Oid.Equals("1.3.6.1.4.1.311.25.1")) {
					offset = Value.DecodeWithElement(buffer, offset, new SubjectKeyIdentifier());
					if (!Value.IsDecoded) {
						return offset;
					}
				} else {
					new MailException(224, "Unrecognized Content-Type object identifier " + TypeId.Oid);

				}

				offset = CompleteDecode(buffer, offset);

				return offset;
  }
}


/// <summary>
/// The class define the structure of ExtKeyUsage. 
/// it is SEQUENCE OF oid. 
/// </summary>
internal class KeyPurposeIdList : Asn1Collection {
 /// <summary>
 /// constructor 
 /// </summary>
			public KeyPurposeIdList() {
    Tag = 48;
  }

  /// <summary>
  /// Encode the data to the buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				for (int index = 0; index < Items.Count; index++) {
					if (!(Items[index] is ObjectIdentifier2)) {
						throw new MailException(222, "Type validation error in ExtKeyUsage.");
					}
					((ObjectIdentifier2)Items[index]).Encode(node);
				}
				node.Wrap(Tag);
    output.Append(node.ToBytes());
  }

		
		protected internal override AsnElement CreateElement() {
			return new ObjectIdentifier2();
		}
	} // end of ExtKeyUsage Class


/// <summary>
/// The class define the structure of an attribute type with optional attributes.
/// </summary>
internal class PkcsAttributeSet : AsnElement {
 /// <summary>
 /// The optional attributes 
 /// </summary>
 internal ContentInfo OptionalAttributes;
  /// <summary>
  /// The attribute type 
  /// </summary>
  internal PkcsParameters AttributeType = new PkcsParameters();
		/// <summary>
		///  Constructor.  
		/// </summary>
		public PkcsAttributeSet() {
			Tag = 48;
		}

		/// <summary>
		/// Encode the data to the buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				AttributeType.Encode(node);
				if (OptionalAttributes != null && OptionalAttributes.IsPresent()) {
					OptionalAttributes.Encode(node);
				}

    node.Wrap(Tag);
				output.Append(node.ToBytes());
			}
		/// <summary>
		///  Native decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
					offset = AttributeType.Decode(buffer, offset);
					// The attribute content is optional and read only when bytes remain in this
					// element.
					if (HasMoreData(buffer, offset)) {
						OptionalAttributes = new ContentInfo();
						offset = OptionalAttributes.Decode(buffer, offset);
					}

				offset = CompleteDecode(buffer, offset);

			return offset;
			}
	}


/// <summary>
/// The class define the structure of a value with an optional description and timestamp.
/// </summary>
internal class PkcsParameters : AsnElement {
 /// <summary>
 /// the description 
 /// </summary>
 internal string Description;
  /// <summary>
  /// The optional timestamp 
  /// </summary>
  internal KeyUsageEncoder Timestamp;
  /// <summary>
  /// The value 
  /// </summary>
  internal CertificateVersion Value = new CertificateVersion();
		/// <summary>
		///  Constructor.  
		/// </summary>
		public PkcsParameters() {
			Tag = 48;
		}

		/// <summary>
		///  The object decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
				offset = Value.Decode(buffer, offset);
				// The first extra element is always taken as the description, and the lines are
				// joined with CRLF. A timestamp can only follow a description.
				if (HasMoreData(buffer, offset)) {
					Asn1LineReader lines = new Asn1LineReader();
					offset = lines.Decode(buffer, offset);
					Description = lines.JoinLines("\r\n");

				}
				if (HasMoreData(buffer, offset)) {
					Timestamp = new KeyUsageEncoder();
					offset = Timestamp.Decode(buffer, offset);
				}

				offset = CompleteDecode(buffer, offset);

			return offset;
			}
	}


/// <summary>
/// The class wraps a certificate body in an octet string and keeps its raw bytes. 
/// </summary>
internal class OctetStringHolder : AsnElement {

/// <summary>
/// The certificate body. 
/// </summary>
internal TbsCertificate Payload = new TbsCertificate();

  /// <summary>
  /// The data to be returned to the caller.  
  /// </summary>
  private byte[] content;


		/// <summary>
		///  Constructor.  
		/// </summary>
		public OctetStringHolder() {
			Tag = 4;
		}

		/// <summary>
		///  The object decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
				// The body is decoded straight from this element's content.
				offset = Payload.Decode(buffer, offset);
				offset = CompleteDecode(buffer, offset);
				// The raw bytes are taken only after the whole body is decoded. GetContent returns
				// null until then.
				content = Payload.ExtractRaw(buffer);
   return offset;
  }

		/// <summary>
		///  Data get method. 
		/// </summary>
		public byte[] GetContent() {
			return content;
		}
	}


/// <summary>
/// The class defines the structure of a certificate body. 
/// </summary>
internal class TbsCertificate : AsnElement {

		/// <summary>
		/// The optional section
		/// </summary>
		internal OptionalParameters OptionalSection;
  /// <summary>
			/// The optional boolean flag 
			/// </summary>
			internal bool Enabled = false;
  /// <summary>
  /// serial number 
  /// </summary>
  internal Asn1Serial SerialNumber;
  /// <summary>
  /// UniqueIdentifier of the issuer 
  /// </summary>
  internal ImplicitAttributes IssuerUniqueId;
  /// <summary>
  /// UniqueIdentifier of the subject 
  /// </summary>
  internal ImplicitAttributesOne SubjectUniqueId;
  /// <summary>
  /// Version 
  /// </summary>
  internal CertificateVersion Version = new CertificateVersion();
  /// <summary>
  /// signature 
  /// </summary>
  internal ObjectIdentifier2 SignatureAlgorithm = new ObjectIdentifier2();
  /// <summary>
  /// issuer 
  /// </summary>
  internal AlgorithmAndKey Issuer = new AlgorithmAndKey();
  /// <summary>
  /// validity 
  /// </summary>
  internal Asn1Serial Validity = new Asn1Serial();
  /// <summary>
  /// subject 
  /// </summary>
  internal ValidityPeriod Subject = new ValidityPeriod();

		/// <summary>
		///  Constructor.  
		/// </summary>
		public TbsCertificate() {
			Tag = 48;
		}

		/// <summary>
		///  The object decode.
		/// </summary>
		/// <param name="buffer">the data</param>
		/// <param name="offset">the offset</param>
		/// <returns>the next position</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
					// The mandatory fields are decoded without checking IsDecoded. This method
					// therefore expects the whole body to be in the buffer.
					offset = Version.Decode(buffer, offset);
					offset = SignatureAlgorithm.Decode(buffer, offset);
					offset = Issuer.Decode(buffer, offset);
					offset = Validity.Decode(buffer, offset);
					offset = Subject.Decode(buffer, offset);

					// The optional tail is probed in a fixed order: SEQUENCE, BOOLEAN, INTEGER,
					// [0], [1]. An element that appears out of this order is not recognised by the
					// later checks.
					if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x30) {
						OptionalSection = new OptionalParameters();
						offset = OptionalSection.Decode(buffer, offset);
					}
					// The BOOLEAN is read by hand and assumes a one-byte length: tag, length,
					// value. For example, 01 01 FF gives true and moves the offset by 3. Any value
					// byte other than 0xFF gives false.
					if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x01) {
						offset += 2;
						Enabled = buffer[offset] == 0xFF ? true : false;
						offset++;
					}


					if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x02) {
						SerialNumber = new Asn1Serial();
						offset = SerialNumber.Decode(buffer, offset);
					}


					if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0xA0) {
						IssuerUniqueId = new ImplicitAttributes();
						offset = IssuerUniqueId.Decode(buffer, offset);
					}

					if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0xA1) {
						SubjectUniqueId = new ImplicitAttributesOne();
						offset = SubjectUniqueId.Decode(buffer, offset);
					}

					offset = CompleteDecode(buffer, offset);

			return offset;
			}
		}



/// <summary>
/// The class defines the structure of algorithm and subject public key. 
/// </summary>
internal class AlgorithmAndKey : AsnElement {
  /// <summary>
  /// The algorithm field 
  /// </summary>
  internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
  /// <summary>
  /// The subject public key  field 
  /// </summary>
  internal SubjectKeyIdentifier KeyData = new SubjectKeyIdentifier();

  /// <summary>
  ///  Constructor.  
  /// </summary>
  public AlgorithmAndKey() {
    Tag = 48;
  }

  /// <summary>
  /// Encode the data to the buffer. 
  /// </summary>
  /// <param name="output">the node to hold the data</param>
  public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				Algorithm.Encode(node);
				KeyData.Encode(node);
				node.Wrap(Tag);
    output.Append(node.ToBytes());
  }

		/// <summary>
		///  Decodes the content.  
		///  On return, the decoded flag will be false if the object can not be resolved properly. 
		///  If the object can not be decoded properly, exception will be raised.   
		/// </summary>
		/// <param name="buffer">the underlined buffer.</param>
		/// <param name="offset">the start offset</param>
		/// <returns>the next offset</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
				offset = Algorithm.Decode(buffer, offset);
				offset = KeyData.Decode(buffer, offset);

				offset = CompleteDecode(buffer, offset);

			return offset;
		}
 }


/// <summary>
/// The class define the structure of a header with two optional context tagged values.  
/// </summary>
internal class OptionalParameters : AsnElement {
 /// <summary>
 /// the value with context tag 0 
 /// </summary>
 internal CertificateVersion ContextZero
 { 
  get; 
  
  set; 
 }
  /// <summary>
  /// the value with context tag 1 
  /// </summary>
  internal CertificateVersion ContextOne
  { 
   get; 
   
   set; 
  }
		/// <summary>
		/// The header value. 
		/// </summary>
			internal CertificateVersion Header = new CertificateVersion();

  /// <summary>
  /// Constructor with the default mode. 
  /// </summary>
  public OptionalParameters() {
    Tag = 48;
  }


		/// <summary>
		/// Encode the data to the buffer. 
		///  Not any data was cached in the native buffer. 
		/// </summary>
		/// <param name="output">the node to hold the data</param>
		public override void Encode(Asn1Node output) {
				Asn1Node node = new Asn1Node();
				Header.Encode(node);
				if (ContextZero != null) {
					// The tags are set again because the properties can be assigned from outside
					// with any tag.
					ContextZero.SetTag(0x80);
					ContextZero.Encode(node);
				}

				if (ContextOne != null) {
					ContextOne.SetTag(0x81);
					ContextOne.Encode(node);
				}
    node.Wrap(Tag);
				output.Append(node.ToBytes());
			}


		/// <summary>
		///   Decode the object from its binary representation. 
		/// </summary>
		/// <param name="buffer"> byte array to hold the data.</param>
		/// <param name="offset">position in the array to remember which byte has already been decoded.</param>
		/// <returns>offset for the current buffer.</returns>
		protected internal override int DecodeContent(byte[] buffer, int offset) {
				// The leading INTEGER header is optional. [0] and [1] are primitive implicit tags
				// (0x80, 0x81) and are only recognised in that order.
				if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x02) {
					offset = Header.Decode(buffer, offset);
				}

				if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x80) {
					ContextZero = new CertificateVersion();
					ContextZero.SetTag(0x80);
					offset = ContextZero.Decode(buffer, offset);
				}

				if (HasMoreData(buffer, offset) && PeekTag(buffer, offset) == 0x81) {
					ContextOne = new CertificateVersion();
					ContextOne.SetTag(0x81);
					offset = ContextOne.Decode(buffer, offset);
				}

				offset = CompleteDecode(buffer, offset);

			return offset;
			}
	}


/// <summary>
/// The part with context tag 0. 
/// </summary>
internal class ImplicitAttributes : AsnElement {
  /// <summary>
  /// Ctor.  
  /// </summary>
  public ImplicitAttributes() {
    // 160 is 0xA0, a constructed context-specific [0].
    Tag = 160;
  }
}
/// <summary>
/// The part with context tag 1. 
/// </summary>
internal class ImplicitAttributesOne : AsnElement {
  /// <summary>
  /// Ctor.  
  /// </summary>
			public ImplicitAttributesOne() {
    // 161 is 0xA1, a constructed context-specific [1].
    Tag = 161;
  }
 }
	#endregion
}
