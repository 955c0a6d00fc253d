/*
 * Captures the current HTTP request at construction. o() reads the header collection and drains
 * Request.InputStream in 4096-byte chunks into body, and R() and S() return the header text and
 * the body. A missing HttpContext throws Mz 704; other failures become Mz 703, while an Mz passes
 * through unchanged.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using System.IO;

namespace braranex {
	internal sealed class OOt {
		private string headerText = "";
		private byte[] body = new byte[0];
		private NameValueCollection headers = null;

		public static HttpContext Q() {
			HttpContext context = null;

			context = HttpContext.Current;

			return context;
		}

		public OOt() {
			o();
		}

		public string R() {
			return headerText;
		}

		public byte[] S() {
			return body;
		}

		/// <summary>
		/// Builds one "Name: value\r\n" line per key. For example, Host h and Content-Length 5 give
		/// "Host: h\r\nContent-Length: 5\r\n". A key with several values gets them joined by commas
		/// through Get.
		/// </summary>
		private void BuildHeaderText() {
			headerText = "";
			string[] keys = this.headers.AllKeys;
			foreach(string key in keys) {
				this.headerText += key + ": " + this.headers.Get(key) + "\r\n";
			}
		}

		public void o() {
			HttpContext context = Q();
			if(context == null) {
				throw new Mz(704, "There is not a current HTTP Context.");
			}
			try {
				HttpRequest request = context.Request;
				this.headers = request.Headers;
				System.IO.Stream input = request.InputStream;
				bk output = new bk();
				byte[] buffer = new byte[4096];
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
					output.v(buffer, 0, read);
				}
				this.body = output.k();
				this.BuildHeaderText();
			} catch (Exception ex) {
				if(ex is Mz) {
					throw (((Mz)ex));
				}
				throw new Mz(703, Mz.M(ex));
			}
            // Reached only on success. It drops the collection, while R() keeps the text already
            // built from it.
            this.headers = null;
		}
	}
}
