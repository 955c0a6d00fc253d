using System.Text;
using System.Xml.Serialization;
using IRP.Common.Enumerator;

// Absent from the first commit: the IRP message layer, written for the client (IRP.Client) from its callers in 002.
namespace IRP.Message
{
	/// <summary>Name/value pair of the provisioning attributes a certificate comes with.</summary>
	public class Attribute
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}

	/// <summary>One named argument of a request.</summary>
	public class Argument
	{
		[XmlAttribute] public string Name { get; set; }
		[XmlText] public string Value { get; set; }
	}

	/// <summary>
	/// One request or response: an operation name, its arguments, the status of the answer and its body (an IRP.Common
	/// object in XML). On the wire: a 4-byte big-endian length, then the envelope as UTF-8 XML.
	/// </summary>
	public class Envelope
	{
		[XmlAttribute] public string Operation { get; set; }
		[XmlAttribute] public ResponseStatus Status { get; set; }
		public string Error { get; set; }
		public List<Argument> Arguments { get; set; } = new List<Argument>();
		public string Body { get; set; }

		public string this[string name] => Arguments.FirstOrDefault(a => a.Name == name)?.Value;

		public static string ToXml<T>(T value)
		{
			if (value == null) return null;
			using var w = new StringWriter();
			new XmlSerializer(typeof(T)).Serialize(w, value);
			return w.ToString();
		}

		public static T FromXml<T>(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return default;
			using var r = new StringReader(xml);
			return (T)new XmlSerializer(typeof(T)).Deserialize(r);
		}

		public void Write(Stream stream)
		{
			byte[] data = Encoding.UTF8.GetBytes(ToXml(this));
			byte[] len = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
			stream.Write(len, 0, 4);
			stream.Write(data, 0, data.Length);
			stream.Flush();
		}

		/// <summary>Reads one envelope; null when the peer closed the connection.</summary>
		public static Envelope Read(Stream stream)
		{
			byte[] len = ReadExactly(stream, 4);
			if (len == null) return null;
			int size = (len[0] << 24) | (len[1] << 16) | (len[2] << 8) | len[3];
			byte[] data = ReadExactly(stream, size);
			return data == null ? null : FromXml<Envelope>(Encoding.UTF8.GetString(data));
		}

		private static byte[] ReadExactly(Stream stream, int size)
		{
			byte[] buffer = new byte[size];
			int read = 0;
			while (read < size)
			{
				int n = stream.Read(buffer, read, size - read);
				if (n <= 0) return null;
				read += n;
			}
			return buffer;
		}
	}
}
