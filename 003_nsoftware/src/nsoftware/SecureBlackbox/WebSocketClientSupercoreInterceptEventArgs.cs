/*
 * Event data exposing an operation number, an ID and an untyped object as read-only, while Charset
 * alone can be set by the handler.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	public class WebSocketClientSupercoreInterceptEventArgs : EventArgs {

		internal string _charset;
		internal int _opId;
		internal string _id;
		/// <summary>
		/// Typed as object, so handlers must cast it.
		/// </summary>
		internal object _obj;

		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get { return _id; }
		}

		public object Obj {
			get { return _obj; }
		}

		public string Charset {
			get { return _charset; }
			set { _charset = value; }
		}

		public WebSocketClientSupercoreInterceptEventArgs() {

		}
	}
}
