using System.Security.Cryptography.X509Certificates;
using Common;
namespace TlsHandshake
{
	/// <summary>
	/// Context-specific tagged wrapper around an inner element.
	/// </summary>
	internal class ContextTagged : AsnElement
	{

		internal AsnElement Content; // the wrapped element

		public ContextTagged() 
		{
			Tag = 0xA0;
		}

		public ContextTagged(int tagToSet) 
		{
			Tag = tagToSet;
		}

		public override void Encode(Asn1Node e)
		{
			Asn1Node bytesToEncode = new Asn1Node();
			Content.Encode(bytesToEncode);
			bytesToEncode.Wrap(Tag);
			e.Append(bytesToEncode.ToArray());
		}

		/// <summary>
		/// Once decoded, the offset comes back unchanged, so a repeated call consumes no input.
		/// </summary>
		public override int Decode(byte [] e, int o)
		{
			if (IsDecoded) return o;

			o = base.Decode(e, o);
			
			if (Content == null) Content = new AsnElement();			
			o = Content.Decode(e, o);
			// If the inner element needs more input, the offset goes back without finishing, and a
			// later call resumes from it.
			if (! Content.IsDecoded) return o;

			o = FinishDecode(e, o);
				
			return o;
		}

		/// <summary>
		/// Decodes the wrapped content into the given element if none is set yet.
		/// </summary>
		public int DecodeWithElement(byte [] e, int o, AsnElement contentElement)
		{
			o = base.Decode(e, o);
			
            // A Content that is already assigned takes precedence over the supplied element.
            if (Content == null) Content = contentElement;
            if (!Content.IsDecoded)
            {
                o = Content.Decode(e, o);
                if (!Content.IsDecoded) return o;
            }
				
			o = FinishDecode(e, o);
				
			return o;
		}

		/// <summary>
		/// The wrapped content is read by Decode and DecodeWithElement, so nothing is read here.
		/// </summary>
		protected internal override int DecodeContent(byte [] e, int o)
        {
            return o;
        }
	}
}
