/*
 * Concrete ASN.1 element types built on Asn1Object. Each constructor sets the tag the type encodes
 * with and expects. OnDecoded turns the captured Content into a typed value such as an int, OID
 * string or time text, and EncodeTo passes that value with the tag to an AsnNode method.
 * Asn1ImplicitTagged and Asn1Time switch CheckTag off and, once content is decoded, adopt the tag
 * found. Asn1Constructed parses nested elements from the same buffer, resuming across calls and
 * finishing when the children's sizes reach ContentLength or an end-of-contents pair appears.
 */
using System;
using System.Globalization;
using System.Text;
namespace FtpClient
{
	internal class Asn1ImplicitTagged
	: Asn1Object
	{
		public Asn1ImplicitTagged()
		{
			this.CheckTag = false;
		}
		protected internal override void OnDecoded()
		{
			this.AdoptDecodedTag();
		}
	}
	internal class Asn1Generic
	: Asn1Object
	{
		public Asn1Generic()
		{
		}
	}
	internal class Asn1Null
	: Asn1Object
	{
		public Asn1Null()
		{
			this.ExpectedTag = 5;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._Mrb(this.ExpectedTag);
		}
		/// <summary>
		/// Decode completes a zero-length definite NULL before reaching here, so any nonzero length
		/// is malformed and throws.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			if (this.ContentLength != 0)
			{
				throw new OAuthException(446, "Error decoding: malformed NULL.");
			}
			return offset;
		}
	}
	internal class Asn1Integer
	: Asn1Object
	{
		internal int IntValue;
		private const int MaxLength = 4;
		public Asn1Integer()
		{
			this.ExpectedTag = 2;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._WvC(this.IntValue, this.ExpectedTag);
		}
		/// <summary>
		/// Content longer than 4 bytes cannot fit an int and throws.
		/// </summary>
		protected internal override void OnDecoded()
		{
			if (this.ContentLength > 4)
			{
				throw new OAuthException(446, "Error decoding.");
			}
			// Starting from -1 when the first byte's top bit is set sign-extends the value: for
			// content FF 7F, (-1 << 8) | 0xFF = -1, then (-1 << 8) | 0x7F = -129.
			this.IntValue = (this.Content[0] & 128) != 0 ? -1 : 0;
			for (int index = 0; index < this.ContentLength; index++)
			{
				this.IntValue = (this.IntValue << 8) | this.Content[index] & 255;
			}
		}
	}
	internal class Asn1BigInteger
	: Asn1Object
	{
		public CertificateList ToBigInteger()
		{
			return new CertificateList(1, this.Content);
		}
		public Asn1BigInteger()
		{
			this.ExpectedTag = 2;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._F9H(this.Content, this.ExpectedTag);
		}
	}
	internal class Asn1ObjectIdentifier
	: Asn1Object
	{
		internal string OidValue;
		public Asn1ObjectIdentifier()
		{
			this.ExpectedTag = 6;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._GI(this.OidValue, this.ExpectedTag);
		}
		protected internal override void OnDecoded()
		{
			this.OidValue = JoinIdentifiers(this.ParseSubIdentifiers());
		}
		/// <summary>
		/// Reads base-128 subidentifiers, where each byte adds its low seven bits and a set top bit
		/// means more bytes follow. Storing starts at index 1 so the first value can be split into
		/// two arcs: 2A 86 48 yields 42 and 6 * 128 + 72 = 840, and 42 becomes 1 and 2, giving
		/// 1.2.840.
		/// </summary>
		private int[] ParseSubIdentifiers()
		{
			int value;
			int count = 1;
			int[] buffer = new int[255];
			if (this.ContentLength == 0)
			{
				throw new OAuthException(446, "Error decoding.");
			}
			int position = 0;
			int remaining = this.ContentLength;
			int[] result;
			while (remaining > 0)
			{
				value = 0;
				int current;
				do
				{
					current = this.Content[position++] & 255;
					// Any of the top seven bits set means the next << 7 would overflow 32 bits.
					if (((long) value & 0xFE000000L) != 0L)
					{
						throw new OAuthException(446, "Error decoding: subidentifier too long.");
					}
					value = (value << 7) + (current & -129);
					remaining--;
				}
				while ((current & 128) != 0);
				if (count == 255)
				{
					throw new OAuthException(446, "Error decoding: MaxObjID value (" + 255.ToString() + ") has been reached.");
				}
				buffer[count++] = value;
			}
			result = new int[count];
			Array.Copy(buffer, 0, result, 0, count);
			value = result[1];
			result[0] = value/40;
			result[1] = value%40;
			return result;
		}
		private static string JoinIdentifiers(int[] identifiers)
		{
			StringBuilder builder = new StringBuilder();
			for (int length = identifiers.Length, index = 0; index < length; index++)
			{
				builder.Append((long) identifiers[index] & 4294967295L);
				if (index < length - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}
	}
	internal class Asn1PrintableString
	: Asn1Object
	{
		internal string Text = "";
		public Asn1PrintableString()
		{
			this.ExpectedTag = 19;
		}
		public Asn1PrintableString(string text)
		{
			this.ExpectedTag = 19;
			this.Text = text;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._70h(StringUtil._UtH(this.Text), this.ExpectedTag);
		}
		protected internal override void OnDecoded()
		{
			this.Text = StringUtil._dQC(this.Content);
		}
	}
	internal class Asn1Time
	: Asn1Object
	{
		internal string TimeText = "";
		public Asn1Time()
		{
			this.ExpectedTag = 23;
			this.SetCheckTag(false);
		}
		public Asn1Time(string timeText)
		{
			this.ExpectedTag = 23;
			this.TimeText = timeText;
			this.SetCheckTag(false);
		}
		/// <summary>
		/// The 13-character form yyMMddHHmmssZ takes UTCTime tag 23; the four-digit-year form takes
		/// GeneralizedTime tag 24.
		/// </summary>
		public void SetNowAsTime()
		{
			this.TimeText = FormatNowUtc();
			if (this.TimeText.Length == 13)
			{
				this.ExpectedTag = 23;
				return;
			}
			this.ExpectedTag = 24;
		}
		/// <summary>
		/// Returns the two-digit-year form for years before 2050 and the four-digit form from 2050
		/// on.
		/// </summary>
		private static string FormatNowUtc()
		{
			string shortForm = DateTime.UtcNow.ToString("yyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			string longForm = DateTime.UtcNow.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) + "Z";
			if (DateTime.UtcNow.Year < 2050)
			{
				return shortForm;
			}
			return longForm;
		}
		/// <summary>
		/// For tag 23, years below 50 get prefix 20 and others 19, so 490101120000Z becomes
		/// 20490101120000Z and 500101120000Z becomes 19500101120000Z before a trailing Z is handed
		/// to StringUtil._wEH. Tag 24 text is used as is; any other tag, or tag 23 text not 13
		/// characters long, throws.
		/// </summary>
		public string ToFullYearString()
		{
			string result = "";
			if (this.ExpectedTag == 23 && this.TimeText.Length == 13)
			{
				if (int.Parse(StringUtil._q0h(this.TimeText, 0, 2)) < 50)
				{
					result = "20" + this.TimeText;
				}
				else
				{
					result = "19" + this.TimeText;
				}
			}
			else
			{
				if (this.ExpectedTag == 24)
				{
					result = this.TimeText;
				}
				else
				{
					throw new OAuthException("Could not parse the ASN.1 Date.");
				}
			}
			if (!result.EndsWith("Z", StringComparison.Ordinal))
			{
				return result;
			}
			return StringUtil._wEH(result, new char[]{'Z'});
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._70h(StringUtil._UtH(this.TimeText), this.ExpectedTag);
		}
		protected internal override void OnDecoded()
		{
			// The tag actually found becomes ExpectedTag, since CheckTag is off and either time
			// tag may arrive; ToFullYearString and EncodeTo then follow the received form.
			this.TimeText = StringUtil._dQC(this.Content);
			this.ExpectedTag = this.Tag;
		}
	}
	internal class KeyIdentifierAsn
	: Asn1Object
	{
		public KeyIdentifierAsn()
		{
			this.ExpectedTag = 4;
		}
		public KeyIdentifierAsn(byte[] content)
		{
			this.ExpectedTag = 4;
			this.Content = content;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._70h(this.Content, this.ExpectedTag);
		}
	}
	internal class Asn1Ia5String
	: KeyIdentifierAsn
	{
		public Asn1Ia5String()
		{
			this.ExpectedTag = 22;
		}
	}
	internal class Asn1Utf8String
	: Asn1Object
	{
		public Asn1Utf8String()
		{
			this.ExpectedTag = 12;
		}
		public Asn1Utf8String(byte[] content)
		{
			this.ExpectedTag = 12;
			this.Content = content;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			encoder._70h(this.Content, this.ExpectedTag);
		}
	}
	internal class KeyUsageAsn
	: Asn1Object
	{
		public KeyUsageAsn()
		{
			this.ExpectedTag = 3;
		}
		public KeyUsageAsn(byte[] content)
		{
			this.ExpectedTag = 3;
			this.Content = content;
		}
		public override void EncodeTo(AsnNode encoder)
		{
			// In a BIT STRING the first content byte counts unused bits, 0 to 7, so empty content
			// or a larger value is refused.
			if (this.Content == null || this.Content.Length == 0 || this.Content[0] > 7)
			{
				throw new OAuthException(445, "Error encoding.");
			}
			encoder._70h(this.Content, this.ExpectedTag);
		}
	}
	internal abstract class Asn1Constructed
	: Asn1Object
	{
		internal CredentialTypes.ObjectList Children = new CredentialTypes.ObjectList();
		private int consumedLength;
		public Asn1Constructed()
		{
			this.ExpectedTag = 49;
		}
		public void AddChild(Asn1Object child)
		{
			this.Children.Add(child);
		}
		public int ChildCount()
		{
			return this.Children.Count;
		}
		public Asn1Object GetChild(int index)
		{
			return (Asn1Object)this.Children[index];
		}
		/// <summary>
		/// Continues the last child if it is still incomplete; otherwise appends a new one from
		/// CreateChild. Children decode with tag checks off and then adopt the tag they found. If a
		/// child runs out of data the method returns, and the next Decode call picks up that same
		/// child.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			while (!this.IsComplete)
			{
				Asn1Object child;
				int count = this.Children.Count;
				if (count > 0 && !this.GetChild(count - 1).IsComplete)
				{
					child = this.GetChild(count - 1);
				}
				else
				{
					child = this.CreateChild();
					this.Children.Add(child);
				}
				child.SetCheckTag(false);
				offset = child.Decode(data, offset);
				if (!child.IsComplete)
				{
					return offset;
				}
				child.AdoptDecodedTag();
				// A child's full size is HeaderLength + ContentLength; e.g. 02 01 05 adds 3.
				offset = this.AdvanceAfterChild(child.HeaderLength + child.ContentLength, data, offset);
			}
			return offset;
		}
		protected internal abstract Asn1Object CreateChild();
		/// <summary>
		/// consumedLength accumulates across calls. With a definite length the element finishes
		/// once that total reaches ContentLength, e.g. after two 3-byte children in a length-6 SET.
		/// With an indefinite length it finishes only when 00 00 follows a child.
		/// </summary>
		protected internal int AdvanceAfterChild(int childLength, byte[] data, int offset)
		{
			this.consumedLength += childLength;
			if (this.IsIndefinite)
			{
				if (data.Length > offset + 1 && (this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0))
				{
					offset = this.FinishDecoding(data, offset);
				}
			}
			else
			{
				if (this.consumedLength >= this.ContentLength)
				{
					offset = this.FinishDecoding(data, offset);
				}
			}
			return offset;
		}
		public abstract override void EncodeTo(AsnNode encoder);
	}
}
