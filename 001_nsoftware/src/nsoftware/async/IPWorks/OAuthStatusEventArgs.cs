/*
 * Carries an HTTP status line to a handler, split into a version string, a numeric status code and
 * a description. All three are read-only outside the assembly.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthStatusEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _HTTPVersion;
		/// <summary>
		/// Holds a numeric code such as 200 or 404.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;
		
		public OAuthStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string HTTPVersion { get {
			return _HTTPVersion; }
		}

		public int StatusCode { get {
			return _StatusCode; }
		}

		public string Description { get {
			return _Description; }
		}

	}
}
