namespace Core {
	// Written from SecureHttpClient's, HTTPClient's and RESTClient's use (the first commit has no such types in Core): the engine's
	// progress and redirection event types (declared, raised nowhere) and the sink interface the engine asks for
	// on-demand request body data through.
	public delegate void ByteProgressEvent(object Sender, long Total, long Current, ref bool Cancel);
	public delegate void RedirectEvent(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);

	public interface IDynamicDataEvents {
		void FireDynamicDataNeeded(int BytesNeeded);
	}

	// The REST session interface RESTClient names; no caller calls through it, so it has no members.
	public interface IRestSessionCore {
	}
}
