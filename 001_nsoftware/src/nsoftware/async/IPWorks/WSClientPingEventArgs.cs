/*
 * Event data for a ping, holding the raw payload bytes and a flag read through the Response
 * property.
 */
using System.Threading;
using Common;

namespace nsoftware.@async.IPWorks {

	public class WSClientPingEventArgs : AsyncEventArgs {

		internal string Charset;

		// constructor 
		public WSClientPingEventArgs(CancellationToken cancellationToken): base(cancellationToken) {
		}

		// property accessors

		internal byte[] _PayloadB; 
		public byte[] PayloadB
		{
			get { return _PayloadB; }
		}

		/// <summary>
		/// Text view of PayloadB, decoded on every read with the Charset field.
		/// </summary>
		public string Payload
		{
			get { return TextCodec.DecodeText(PayloadB, Charset); }
		}

		internal bool _Response; 
		public bool Response
		{
			get { return _Response; }
		}


	}

}
