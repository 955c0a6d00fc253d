/*
 * Holds one body part: its bytes, content type, disposition, description, file name, charset and
 * two optional streams. Setting the type parses its parameters for a charset, and setting the
 * disposition through k also derives the file name from it. LD exposes the charset.
 */
using System;
using System.Web;
using System.Windows;

namespace calvoTro{
	internal class Xuk : fC
	{
		private byte[] data = fk.vy;
		private string contentType = "application/edi-x12";
		private string contentDisposition = "";
		private string fileName = "rfc1767.edi";
		private string contentDescription = "";
		/// <summary>
		/// Stays null until H finds a charset parameter or e sets one.
		/// </summary>
		private string charset = null;
		private pX inputStream = null;
		private pX outputStream = null;

		public Xuk()
		{
		}

		public Xuk(byte[] content, string type)
		{
			this.N(content);
			this.H(type);
		}

		public Xuk(byte[] content, string type, string name) : this(content, type)
		{
			this.I(name);
		}

		public Xuk(string disposition, string type)
		{
			this.k(disposition);
			this.H(type);
		}

		public Xuk(string disposition, string type, string name) : this(disposition, type)
		{
			this.I(name);
		}

		public byte[] T()
		{
			return data;
		}

		public void N(byte[] content)
		{
			// A null argument restores the fk.vy default.
			data = content == null ? fk.vy : content;
		}

		public void l(byte[] buffer, int offset, int count)
		{
			data = Vm.Y(buffer, offset, count);
		}

		public string x()
		{
			return contentType;
		}

		/// <summary>
		/// Every charset parameter in the type overwrites the previous one, so the last one wins; a
		/// type without one keeps the earlier charset.
		/// </summary>
		public void H(string type)
		{
			contentType = type;
			aB parameters = iu.V(type);
			int index = 0;
			for (; index < parameters.Q(); index++)
			{
				iu parameter = ((iu) parameters.k(index));
				bool skip = !(parameter.b("charset"));
				if (!skip)
				{
					charset = parameter.u();
				}
			}
		}

		public string S()
		{
			return contentDisposition;
		}

		/// <summary>
		/// Also replaces the file name with the one parsed by gC, whereas Q stores the disposition
		/// alone.
		/// </summary>
		public void k(string disposition)
		{
			contentDisposition = disposition;
			this.I(new gC(disposition).a());
		}

		public void Q(string disposition)
		{
			contentDisposition = disposition;
		}

		public void d(string description)
		{
			contentDescription = description;
		}

		public pX G()
		{
			return inputStream;
		}

		public void O(pX stream)
		{
			inputStream = stream;
		}

		public pX Y()
		{
			return outputStream;
		}

		public void M(pX stream)
		{
			outputStream = stream;
		}

		public string V()
		{
			return fileName;
		}

		/// <summary>
		/// A null or empty name keeps the current file name. Otherwise leading and trailing double
		/// quotes are trimmed: for a name of quote, x, quote, start is 1 and end is 2. A name made
		/// only of quotes gives start equal to end.
		/// </summary>
		public void I(string name)
		{
			bool empty = name == null || name.Equals("");
			if (!empty)
			{
				int start = 0;
				int end = name.Length;
				while (start < name.Length && name[start] == '\"')
				{
					start++;
				}
				while (end > start && name[end - 1] == '\"')
				{
					end--;
				}
				fileName = Vm.a(name, start, end);
			}
		}

		public void e(string value)
		{
			charset = value;
		}

		public override string LD()
		{
			return charset;
		}
	}
}
