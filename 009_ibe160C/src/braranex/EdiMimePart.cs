/*
 * Describes one MIME body part: its content as bytes or as text, its content type, file name,
 * description, charset and optional input and output streams. SetContentType takes the charset
 * from the type's parameters, SetCharset can override it, and BG returns it.
 */
using System;
using braranex;
namespace braranex
{
	internal class EdiMimePart : Lz
	{
		private byte[] data = LC.uj;
		private string contentType = "application/edi-x12";
		private string text = "";
		private string fileName = "rfc1767.edi";
		private string contentDescription = "";
		private string charset = null;
		private fs inputStream = null;
		private fs outputStream = null;
		public EdiMimePart()
		{
		}
		public EdiMimePart(byte[] content, string type)
		{
			this.SetData(content);
			this.SetContentType(type);
		}
		public EdiMimePart(byte[] content, string type, string name):this(content, type)
		{
			SetFileName(name);
		}
		public EdiMimePart(string content, string type)
		{
			SetText(content);
			this.SetContentType(type);
		}
		public EdiMimePart(string content, string type, string name):this(content, type)
		{
			SetFileName(name);
		}
		public byte[] GetData()
		{
			return data;
		}
		public void SetData(byte[] content)
		{
			// A null array is replaced with LC.uj, the same value the field starts with.
			data = (content == null) ? LC.uj : content;
			return;
		}
		public void SetData(byte[] content, int offset, int length)
		{
			data = Mq.n(content, offset, length);
			return;
		}
		public string GetContentType()
		{
			return this.contentType;
		}
		public void SetContentType(string type)
		{
			this.contentType = type;
			fL parameters = sA.a(type);
			// Each charset parameter overwrites the field, so the last one wins, and a type
			// without a charset parameter leaves the earlier charset in place.
			for (int i = 0; i < parameters.e(); i++ )
			{
				sA parameter = (sA)parameters.g(i);
				if (parameter.I("charset"))
				{
					this.charset = parameter.e();
				}
			}
			return;
		}
		public string GetText()
		{
			return text;
		}
		public void SetText(string value)
		{
			text = value;
			// Also sets the file name from gJ(value).I(); SetRawText stores the text alone.
			SetFileName(new gJ(value).I());
			return;
		}
		public void SetRawText(string value)
		{
			text = value;
			return;
		}
		public void SetContentDescription(string value)
		{
			contentDescription = value;
			return;
		}
		public fs GetInputStream()
		{
			return inputStream;
		}
		public void SetInputStream(fs stream)
		{
			inputStream = stream;
			return;
		}
		public fs GetOutputStream()
		{
			return outputStream;
		}
		public void SetOutputStream(fs stream)
		{
			outputStream = stream;
			return;
		}
		public string GetFileName()
		{
			return this.fileName;
		}
		public void SetFileName(string name)
		{
			// Null or empty names keep the current file name. Leading and trailing double quotes
			// are stripped, so x.edi written with surrounding quotes is stored as x.edi, while
			// quotes inside the name stay.
			if ((name != null) && !name.Equals(""))
			{
				int start = 0;
				int end = name.Length;
				while ((start < name.Length) && (name[start] == '\"'))
				{
					start++;
				}
				while ((end > start) && (name[end - 1] == '\"'))
				{
					end--;
				}
				this.fileName = Mq.p(name, start, end);
			}
			return;
		}
		public void SetCharset(string value)
		{
			this.charset = value;
			return;
		}
		public override string BG()
		{
			return this.charset;
		}
	}
}
