/*
 * Takes the request's header collection as one text block and its body as a byte array when the
 * object is created. Creation raises error 704 when HttpContext.Current is null and wraps other
 * failures as 703. e() and r() then return these values without reading the request again.
 */
namespace ibe160C {
using System;
using System.IO;
using System.Collections.Specialized;
using System.Web;

// Reads the headers and the body of the current HTTP request.
internal sealed class Ifh
{
    public Ifh()
    {
        // Field initializers run before this body, so context already holds HttpContext.Current
        // from the creating thread when A() runs.
        A();
    }

	private String headerText = "";
	private byte[] body = new byte[0];
	private HttpContext context = HttpContext.Current;
	private NameValueCollection headers = null;

	public string e() {
        return headerText;
    }

	public byte[] r() {
        return body;
    }

	private void C() { 
        //Will produce a string listing the header attributes in the form "Name1: Value\r\nName2: Value..."
        headerText = "";
        // Keys come in AllKeys order, and headers.Get joins repeated values with commas. Every
        // line, the last included, ends in CRLF, so Host and Accept give "Host: a\r\nAccept:
        // b\r\n".
        string[] keys = headers.AllKeys;
		string key;
		string[] list = keys;
		int index = 0;
		while (index < list.Length) {
			key = list[index];
			Ifh target = this;
			string current = target.headerText;
			string[] parts = new string[5];
			parts[0] = current;
			parts[1] = key;
			parts[2] = ": ";
			parts[3] = Convert.ToString(headers.Get(key));
			parts[4] = "\r\n";
			target.headerText = string.Concat(parts);
			index++;
		}
	}

	public void A() { 
        //populate the string and the byte[]
        bool flag = this.context == null;
		if (flag) {
			throw new EdiEngineException(704, "There is not a current HTTP Context.");
		}

		try {
			HttpContext current = this.context;
			HttpRequest request = current.Request;
			headers = request.Headers;
            Stream input = request.InputStream;
			ByteBuffer buffer = new ByteBuffer();
			int read = 0;
			byte[] chunk = new byte[4096];
			// The body is read in 4096-byte chunks until Read returns 0.
			while ((read = input.Read(chunk, 0, chunk.Length)) > 0) {
				buffer.o(chunk, 0, read);
			}
			body = buffer.S();
			C();
		}
		catch (Exception ex) {
			flag = ex is EdiEngineException;
			if (flag) {
				throw (EdiEngineException) ex;
			}
			throw new EdiEngineException(703, "System error: " + EdiEngineException.G(ex));
		}
		// Only the text form of the headers is kept after reading.
		this.headers = null;

    }

}

}
