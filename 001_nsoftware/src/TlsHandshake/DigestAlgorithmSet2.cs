using System;
using System.Security.Cryptography.X509Certificates;
using Common;
namespace TlsHandshake {
	/// <summary>
	/// Algorithm parameters with optional digest, mask generation and hash algorithm fields.
	/// </summary>
	internal class DigestAlgorithmSet2 : ObjectIdentifier2 {

		internal AlgorithmIdentifier DigestAlgorithm = new AlgorithmIdentifier();	// [0]
		internal MaskGenAlgorithmIdentifier MaskGenAlgorithm = new MaskGenAlgorithmIdentifier();	// [1]
		internal AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();	// [2]

        public DigestAlgorithmSet2() {
        	Tag = 0x30;
        	// The default digest identifier set here is the same one Encode skips, so a new
        	// instance writes no [0] field.
        	DigestAlgorithm.Algorithm.ObjectId = "1.3.14.3.2.26";
		}

		protected internal override void Reset()	{
		}

		protected internal override int DecodeContent(byte [] bytes, int offset)	{

			// is this the digest algorithm?
			if (PeekByte(bytes, offset) == 0xA0)	{
				AsnElement sctf = new AsnElement();
				sctf.SetTag(0xA0);
				offset = sctf.Decode(bytes, offset);
				DigestAlgorithm = new AlgorithmIdentifier();
				DigestAlgorithm.Load(sctf.Value);
			}

			// is this the mask gen structure?
			if (PeekByte(bytes, offset) == 0xA1) {
				AsnElement sctf = new AsnElement();
				sctf.SetTag(0xA1);
				offset = sctf.Decode(bytes, offset);
				MaskGenAlgorithm = new MaskGenAlgorithmIdentifier();
				MaskGenAlgorithm.Load(sctf.Value);
			}

			// is this the hash algorithm?
			if (PeekByte(bytes, offset) == 0xA2)	{
				AsnElement sctf = new AsnElement();
				sctf.SetTag(0xA2);
				offset = sctf.Decode(bytes, offset);
				HashAlgorithm = new AlgorithmIdentifier();
				HashAlgorithm.Load(sctf.Value);
			}
			
			IsDecoded = true;
			return offset;
		}

		public override void Encode(Asn1Node e)
		{
			Asn1Node o = new Asn1Node();

			// write the digest algorithm unless it is the default
			if (!DigestAlgorithm.Algorithm.ObjectId.Equals("1.3.14.3.2.26")) {
				Asn1Node sb = new Asn1Node();
				DigestAlgorithm.Encode(sb);
				sb.Wrap(0xA0);
				o.Append(sb.ToArray());
			}

			// write the mask gen unless it uses the default hash
			if (!MaskGenAlgorithm.MaskGenerator.Algorithm.ObjectId.Equals("1.3.14.3.2.26")) {
				Asn1Node sb = new Asn1Node();
				MaskGenAlgorithm.Encode(sb);
				sb.Wrap(0xA1);
				o.Append(sb.ToArray());
			}

			// write the hash algorithm
			{
				Asn1Node sb = new Asn1Node();
				HashAlgorithm.Encode(sb);
				sb.Wrap(0xA2);
				o.Append(sb.ToArray());
			}

			o.Wrap(Tag);
			e.Append(o.ToArray());
		}
    }




}
