/*
 * Holds several independent helpers. MTM is a tree node: it has a tag, text content and an
 * attribute list wir, and its eaa base holds its child elements. It writes itself as markup
 * through SV. MTe and MTo collect written bytes in a buffer and push them onward, MTe through an
 * ICryptoTransform and MTo through its eVu object. MTN reads chunks from a source stream, hands
 * them to its eVu object and serves the bytes that come back through xW. MTH masks named secret
 * values in log messages before passing them to its owner, and MTB keeps five values that are
 * copied on Clone.
 */
using System;

namespace ipw240P
{
	/// <summary>
	/// Child elements are items of the eaa base, read with F() and n(index). g sets wiq, and SV and
	/// SZ clear it.
	/// </summary>
	internal class MTM : eaa
	{
		private string				tag		=	"";
		private string				content	=	"";
		internal bool				wiq		=	false;

		internal eaa				wir		=	new eaa();
		internal eaa				M		=	new eaa();
		public int					wis		=	0;

		public MTM(string name, string text)
		{
			tag		=	name;
			content	=	text;
		}

		public MTM(MIy document, MIB node, bool deep)
		{
			i(document, node, deep);
		}

		/// <summary>
		/// Takes the node's name, attributes and text. When deep is set, the text of each child is
		/// appended after the node's own text, and the builder is sized to xbi - xbh. Without deep
		/// it starts at 16.
		/// </summary>
		protected internal void i(MIy document, MIB node, bool deep)
		{
			tag		=	node.A();
			MIB	parent = node.P();
			// The "image" and "textinput" parents are matched case-insensitively; the prefixed tags
			// are later skipped by c, xD and b, so such nodes never appear in the output.
			if ( (parent != null) && (parent.A().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("image")) )
			{
				tag = "image/" + tag;
			}
			else if ( (parent != null) && (parent.A().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("textinput")) )
			{
				tag = "textInput/" + tag;
			}

			// wir becomes the node's own xbe list, so attributes added later through X also go
			// into that list.
			wir	=	node.xbe;

			MIB	current = node;
			int	capacity = 16;

			if ( deep )
			{
				capacity	=	current.xbi - current.xbh;
			}

			eaT	builder = new eaT(capacity);

			builder.aj(current.k());

			if ( deep )
			{
				for ( MIB child = current.e(); child != null; child = child.l())
				{
					builder.aj(document.k(child.xbj, child.I));
				}
			}

			content = builder.Y();
		}

		/// <summary>
		/// Compares tags exactly and returns the count as a string, so it returns "0" when there
		/// are no matches.
		/// </summary>
		public string V(string name)
		{
			int count = 0;
			for(int index = 0; index < F(); index++)
			{
				MTM	item = n(index);
				if(item.h().Equals(name))
				{
					count++;
				}
			}
			return count.ToString();
		}

		/// <summary>
		/// name has the form "child@attribute", for example "link@href". A missing child gives "",
		/// a missing attribute gives null (from q), and a bare child name gives that child's
		/// content.
		/// </summary>
		public string X(string name)
		{
			string[] parts = euT.Cm(name, "@");
			MTM	obj = d(parts[0]);
			if(obj == null)
			{
				return "";
			}
			if(parts.Length > 1)
			{
				return obj.q(parts[1]);
			}
			else
			{
				return obj.t();
			}
		}

		/// <summary>
		/// A missing child is created with the tag before "@" and empty content, and it is appended
		/// before its attribute or content is set.
		/// </summary>
		public void g(string name, string value)
		{
			string[] parts = euT.Cm(name, "@");
			MTM  obj = d(parts[0]);
			if(obj == null)
			{
				obj	=	new MTM(parts[0], "");
				this.Add(obj);
			}
			if(parts.Length > 1)
			{
				obj.X(parts[1], value);
			}
			else
			{
				obj.k(value);
			}

			wiq = true;
		}

		public string h()
		{
			return tag;
		}

		public string t()
		{
			return content;
		}

		public void k(string value)
		{
			content = value;
		}

		public string q(string attributeName)
		{
			MIu	attribute = FindAttribute(attributeName);
			if(attribute == null)	return null;
			return attribute.i;
		}

		/// <summary>
		/// Names are compared exactly, and the first match in list order is returned.
		/// </summary>
		private MIu FindAttribute(string attributeName)
		{
			for(int index=0; index<wir.Count; index++)
			{
				if ( (((MIu)wir[index]).V()).Equals(attributeName) )
				{
					return (MIu)wir[index];
				}
			}

			return null;
		}

		/// <summary>
		/// Replaces the value of an existing attribute and appends a new attribute only when the
		/// name is absent.
		/// </summary>
		public void X(string attributeName, string value)
		{
			MIu		attribute = FindAttribute(attributeName);

			if(attribute == null)
			{
				wir.Add( (attribute = new MIu()) );
				attribute.u = attributeName;
			}

			attribute.i = value;
		}

		public MTM n(int index)
		{
			return (MTM)(this.ay(index));
		}

		/// <summary>
		/// Children are checked in order, and for each one an exact tag match comes before the
		/// indexed form. In the indexed form, the name starts with the child's tag and ends in "]",
		/// and the number in the brackets is added to that child's position. For example, with
		/// children [title, item, item], "item[1]" skips title, reaches item at position 1, and
		/// returns n(1 + 1), the second item.
		/// </summary>
		public MTM d(string name)
		{
			for(int index = 0; index < F(); index++)
			{
				MTM	item	=	n(index);

				if(item.h().Equals(name))
				{
					return item;
				}

				if((name.StartsWith(item.h(), System.StringComparison.Ordinal) == true) && (name.EndsWith("]", System.StringComparison.Ordinal) == true))
				{
					return n(index + int.Parse(euT.Sy(name, name.IndexOf("[", System.StringComparison.Ordinal) + 1, name.Length - 1)));
				}
			}
			return null;
		}

		/// <summary>
		/// Writes "&gt;" when there is content, so text follows on the same line. It writes
		/// "&gt;\r\n" when the node has only children and a self-closing "/&gt;\r\n" when it has
		/// neither, in which case b writes no closing tag.
		/// </summary>
		public void c(eaT writer)
		{
			if (tag.StartsWith("image/", System.StringComparison.Ordinal) || tag.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{}
			else
			{
				writer.aj("<" + tag);
				i(writer);
				if ( Y() )
				{
					writer.aj( (content.Length > 0 ) ? ">":">\r\n" );
				}
				else
				{
					writer.aj("/>" + "\r\n");
				}
			}
		}

		public bool Y()
		{
			return ( content.Length > 0 ) || ( F() > 0 );
		}

		/// <summary>
		/// Each attribute is written as a space, an optional "M:" prefix, then name="value", with
		/// quotes in the value escaped.
		/// </summary>
		public void i(eaT writer)
		{
			for(int index=0; index<wir.Count; index++)
			{
				MIu	attribute	=	(MIu)wir[index];
				writer.aj(" ");
				if ( attribute.M.Length > 0 )
				{
					writer.aj(attribute.M + ":");
				}
				writer.aj(attribute.u + "=\"" + Escape(attribute.i,true) + "\"");
			}
		}

		public void b(eaT writer)
		{
			if (tag.StartsWith("image/", System.StringComparison.Ordinal) || tag.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{}
			else
			{
				if ( Y() )
				{
					writer.aj("</" + tag + ">" + "\r\n");
				}
			}
		}

		/// <summary>
		/// Content is escaped only while wis is 0. Each child is given this node's wis before its
		/// own SV, so a nonzero value applies to the whole subtree below it.
		/// </summary>
		public virtual void xD(eaT writer)
		{
			if (tag.StartsWith("image/", System.StringComparison.Ordinal) || tag.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal))
			{}
			else
			{
				if ( Y() )
				{
					writer.aj( (wis == 0) ? Escape(content,false) : content );
					for(int index=0; index<F(); index++)
					{
						n(index).z(wis);
						n(index).SV(writer);
					}
				}
			}
		}

		public void z(int indent)
		{
			wis = indent;
		}

		/// <summary>
		/// Only &lt;, &gt; and &amp; are always replaced, and " is replaced only inside attributes.
		/// For example, a&lt;b "c" becomes a&amp;lt;b &amp;quot;c&amp;quot; in an attribute value.
		/// Apostrophes pass through unchanged.
		/// </summary>
		protected static string Escape(string value, bool inAttribute)
		{
			eaT	builder = new eaT();

			for (int index=0; index<(value.Length); index++)
			{
				char current = value[index];

				switch (current)
				{
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						builder.aj(current);
						break;
					case '<':
						builder.aj("&lt;");
						break;
					case '>':
						builder.aj("&gt;");
						break;
					case '&':
						builder.aj("&amp;");
						break;
					case '\"':
					{
						if (inAttribute) builder.aj("&quot;"); else builder.aj(current);
						break;
					}
					default:
						builder.aj(current);
					break;
				}
			}

			return builder.Y();
		}

		/// <summary>
		/// Open tag, then content and children, then close tag. This order is what nests children
		/// inside their parent's tags.
		/// </summary>
		public void SV(eaT writer)
		{
			c(writer);
			xD(writer);
			b(writer);
			wiq = false;
		}

		/// <summary>
		/// Clears children, attributes, M and content. The tag is reset only when it is exactly
		/// "item".
		/// </summary>
		public virtual void SZ()
		{
			Clear();
			wir.Clear();
			M.Clear();
			if(tag.Equals("item"))
			{
				tag	=	"";
			}
			content	=	"";
			wiq = false;
		}

		public override object Clone()
		{
			return base.Clone();
		}
	}

	/// <summary>
	/// Written bytes fill buffer, whose size is dgc.m(transform) * 10000, and h(false) runs each
	/// time it is full. SO transforms what remains as the final block and then flushes target.
	/// </summary>
	internal sealed class MTe : eax
	{
		private eax							target		=	null;
		private System.Security.Cryptography.ICryptoTransform		transform	=	null;
		private byte[]						buffer		=	null;
		private int							count		=	0;

		public MTe(eax store, System.Security.Cryptography.ICryptoTransform cryptoTransform)
		{
			target = store;
			transform = cryptoTransform;
			buffer = new byte[dgc.m(cryptoTransform) * 10000];
		}

		public override void SO()
		{
			h(true);

			target.SO();
		}

		/// <summary>
		/// The buffer is flushed before the byte is stored, so a full buffer is never left
		/// untransformed once more data arrives.
		/// </summary>
		public override void xj(int value)
		{
			if (! (count < buffer.Length) )
			{
				h(false);
			}

			buffer[count++] = (byte) value;
		}

		public override void xj(byte[] data)
		{
			pM(data, 0, data.Length);
		}

		/// <summary>
		/// Each pass copies the smaller of the input left and the buffer space left. For example,
		/// 25 input bytes with 10 bytes of space copy 10, flush, and then copy the rest.
		/// </summary>
		public override void pM(byte[] data, int offset, int length)
		{
			int written = 0;
			while (written < length)
			{
				if (! (count < buffer.Length) )
				{
					h(false);
				}

				int	chunk = System.Math.Min(length-written, buffer.Length - count);
				eaJ.F(data, offset+written, buffer, count, chunk);

				written += chunk;
				count += chunk;
			}
		}

		/// <summary>
		/// Returns at once when nothing is buffered. A full buffer outside finalisation goes
		/// through TransformBlock into an output array sized from dgc.h(transform). Anything else
		/// goes through TransformFinalBlock.
		/// </summary>
		public void h(bool finalBlocks)
		{
			if (count == 0)
			{
				return;
			}

			try
			{
				if ( (count == buffer.Length) && !finalBlocks )
				{
					byte[] output = new byte[dgc.h(transform) * 10000];
					int outputLength = transform.TransformBlock(buffer, 0, count, output, 0);
					target.pM(output, 0, outputLength);
				}
				else
				{
					target.xj(transform.TransformFinalBlock(buffer, 0, count));
				}
			}
			catch (System.Exception ex)
			{
				// Any transform failure is rethrown as euS code 2801. count is reset only after
				// success.
				throw ( new euS(2801, "Error Encrypting data: " + euS.R(ex)));
			}

			count = 0;
		}

		public override void WL()
		{
			SO();
			target.WL();
		}
	}

	/// <summary>
	/// Takes the owner's TM() and Or() settings at construction. BS forwards each message to the
	/// owner with "SSO" added before source.
	/// </summary>
	internal sealed class MTH : MNJ
	{
		private MTy		owner		=	null;
		private string	filter		=	"";

		public MTH(MTy source) :
				base(null, new object())
		{
			owner				=	source;
			if(owner != null)
			{
				Wy(owner.TM());
				xZ(((Moy)owner).Or());
			}
		}

		public void b(string value)
		{
			filter = value;
		}

		/// <summary>
		/// Replaces every occurrence of filter with "******", but only when filter is non-empty and
		/// Or() is true.
		/// </summary>
		protected internal override string SK(string text)
		{
			if ( (filter.Length > 0) && (Or()))
				return text.Replace(filter, "******");
			else
				return text;
		}

		public override void BS(int level, string message, string source)
		{
			if (Or())
			{
				// Each name is handled in one form only: the quoted-key form "name": when it is
				// present, otherwise the <name> tag form. Names are matched case-sensitively,
				// which is why both casings of two of them appear.
				string[] secretNames = new string[7] {"clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken"};

				for(int index = 0; index < secretNames.Length; index++)
				{
					// JSON form: the text between the first quote after "name": and the next quote
					// is replaced. Every occurrence of each name is masked, and values
					// that are not quoted are left as is.
					if(message.Contains("\"" + secretNames[index] + "\":"))
					{
						string key = "\"" + secretNames[index] + "\":";
						int keyStart = message.IndexOf(key, System.StringComparison.Ordinal);

						while(keyStart >= 0) {

							int valueStart = message.IndexOf("\"", keyStart + key.Length, System.StringComparison.Ordinal);
							if(valueStart < 0) break;

							int valueEnd = message.IndexOf("\"", valueStart + 1, System.StringComparison.Ordinal);
							if(valueEnd < 0) break; // no ending quotation mark

							message = euT.Sy(message, 0, valueStart) + "******" + euT.JC(message, valueEnd);
							// Searching resumes at valueStart + 6, just past the six inserted
							// asterisks, so the mask itself is not scanned again.
							keyStart = message.IndexOf(key, valueStart + 6, StringComparison.Ordinal);
						}

					}
					else if(message.Contains("<" + secretNames[index] + ">"))
					{
						string openTag = "<" + secretNames[index] + ">";
						int openStart = message.IndexOf(openTag, System.StringComparison.Ordinal);
						while(openStart >= 0) {

							int valueStart = openStart + openTag.Length;
							int closeStart = message.IndexOf("</" + secretNames[index] + ">", valueStart + 1, System.StringComparison.Ordinal);
							if(closeStart < 0) break;

							message = euT.Sy(message, 0, valueStart) + "******" + euT.JC(message, closeStart);
							openStart = message.IndexOf(openTag, valueStart + 6, StringComparison.Ordinal);
						}

					}
				}
			}
			if ( owner != null)
			{
				owner.BS(level, message, "SSO" + source);
			}
		}
	}

	/// <summary>
	/// Each value sits in its own euH holder. The four-argument constructor leaves provider at a
	/// new, unset holder.
	/// </summary>
	internal sealed class MTB : System.ICloneable
	{
		private euH action = new euH();
		private euH targetDetails = new euH();
		private euH argument = new euH();
		private euH basePath = new euH();
		private euH provider = new euH();

		public MTB()
		{ }

		public MTB(string actionValue, string targetDetailsValue, string argumentValue, string basePathValue)
		{
			action.aE(actionValue);
			targetDetails.aE(targetDetailsValue);
			argument.aE(argumentValue);
			basePath.aE(basePathValue);
		}

		public string b()
		{
			return action.vT();
		}

		public void V(string value)
		{
			action.aE(value);
		}

		public string J()
		{
			return targetDetails.vT();
		}

		public void X(string value)
		{
			targetDetails.aE(value);
		}

		public string w()
		{
			return argument.vT();
		}

		public void k(string value)
		{
			argument.aE(value);
		}

		public string V()
		{
			return basePath.vT();
		}

		public void q(string value)
		{
			basePath.aE(value);
		}

		public string X()
		{
			return provider.vT();
		}

		public void P(string value)
		{
			provider.aE(value);
		}

		/// <summary>
		/// MemberwiseClone alone would share the holders. Fresh euH objects filled with the current
		/// values keep the copy independent of the original.
		/// </summary>
		public object Clone()
		{
			MTB copy = (MTB)this.MemberwiseClone();
			copy.action = new euH();
			copy.action.aE(b());
			copy.targetDetails = new euH();
			copy.targetDetails.aE(J());
			copy.argument = new euH();
			copy.argument.aE(w());
			copy.basePath = new euH();
			copy.basePath.aE(V());
			copy.provider = new euH();
			copy.provider.aE(X());
			return copy;
		}
	}

	/// <summary>
	/// A read stream over source. Raw chunks go to tls, and the bytes that tls hands back through
	/// xW, since tls was built with this object, are what Br serves.
	/// </summary>
	internal sealed class MTN : eax, eVI
	{
		private eax		source		=	null;

		private byte[]	buffer		=	new byte[327680];

		private eVu		tls			=	null;

		private int		length		=	0;
		private int		position	=	0;
		private byte[]	singleByte	= new byte[1];
		private bool	closed		= false;

		public MTN(eax store, int forcedTimeout)
		{
			source = store;

			tls	=	new eVu(this, new object());
			tls.V(forcedTimeout);
		}

		/// <summary>
		/// Returns -1 only when Fill produces nothing. Otherwise it returns the smaller of
		/// byteCount and the bytes available, so a read can return fewer bytes than asked for.
		/// </summary>
		public override int Br(byte[] target, int offset, int byteCount)
		{
			if (Available() == 0)
			{
				Fill();
				if (Available() == 0)
					return -1;
			}
			if (byteCount > Available())
			{
				int retlen = Available();
				eaJ.F(buffer, position, target, offset, retlen);

				position += retlen;

				return retlen;
			}
			else
			{
				eaJ.F(buffer, position, target, offset, byteCount);

				position += byteCount;

				return byteCount;
			}
		}

		public override int OB(byte[] target)
		{
			return Br(target, 0, target.Length);
		}

		public override int WI()
		{
			int ret = Br(singleByte, 0, 1);
			if (ret < 0)
				return ret;
			// Masking with 255 turns byte 0xFF into 255, so only end of stream returns a negative
			// value.
			return singleByte[0] & 255;
		}

		private int Available()
		{
			return length - position;
		}

		public override void WL()
		{
			source.WL();
		}

		/// <summary>
		/// Drops the consumed data and reads 64 KiB chunks from source until xW has delivered some
		/// bytes. When source ends, tls gets null and q(true) once, closed is set, and later calls
		/// return with nothing available.
		/// </summary>
		private void Fill()
		{
			byte[] chunk = new byte[65536];

			length = position = 0;

			while (Available() == 0)
			{
				int ret = source.OB(chunk);
				if (ret > 0)
				{
					tls.P(euT.V(chunk, 0, ret));
					tls.q(false);
				}
				else
				{
					if (closed) return;
					tls.P(null);
					tls.q(true);
					closed = true;
					return;
				}
			}
		}

		/// <summary>
		/// Appends at length, after bytes not yet read, and Br takes them from position.
		/// </summary>
		public void xW(byte[] data)
		{
			eaJ.F(data, 0, buffer, length, data.Length);

			length += data.Length;
		}

		public void xS(byte[] data)
		{

		}

		public void DC(int level, string message)
		{

		}
	}

	/// <summary>
	/// A write stream that collects bytes in a 64 KiB buffer. On each flush the buffer goes to tls
	/// and tls.V() is called, and bytes arriving through xS are written straight to target.
	/// </summary>
	internal sealed class MTo : eax, eVI
	{
		private eax		target		=	null;

		private byte[]	buffer		=	new byte[65536];

		private eVu		tls			=	null;

		private int		count		=	0;

		public MTo(eax store, int forcedTimeout)
		{
			target = store;

			tls	=	new eVu(this, new object());
			tls.V(forcedTimeout);
		}

		public override void xj(int value)
		{
			if (! (count < buffer.Length) )
			{
				Flush();
			}

			buffer[count++] = (byte) value;
		}

		public override void xj(byte[] data)
		{
			pM(data, 0, data.Length);
		}

		public override void pM(byte[] data, int offset, int length)
		{
			int written = 0;
			while (written < length)
			{
				if (! (count < buffer.Length) )
				{
					Flush();
				}

				// offset moves forward with written, so each pass copies the next part of data.
				int	chunk = System.Math.Min(buffer.Length-count, length-written);
				eaJ.F(data, offset, buffer, count, chunk);

				count += chunk;
				offset += chunk;
				written += chunk;
			}
		}

		/// <summary>
		/// Runs even when count is 0, as from SO, so tls also receives an empty chunk.
		/// </summary>
		private void Flush()
		{
			tls.P(euT.V(buffer, 0, count));
			tls.V();

			count = 0;
		}

		public override void SO()
		{
			Flush();

			target.SO();
		}

		public override void WL()
		{
			try
			{
				// target is closed even when the final flush fails.
				SO();
			}
			finally
			{
				target.WL();
			}
		}

		public void xW(byte[] data)
		{
		}

		public void xS(byte[] data)
		{
			target.pM(data, 0, data.Length);
		}

		public void DC(int level, string message)
		{

		}
	}
}
