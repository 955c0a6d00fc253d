using System;

namespace Core {
	/// <summary>
	/// Adapter over the response of an HTTPS client: with no client bound, every value lives in the
	/// cached fields and is writable; with a client bound, values are read live from it and every
	/// setter throws.
	/// </summary>
	[ParamInfo("HTTPResponseParameters", 771, "")]
	public class HttpResponseAdapter : CloneableItem {
		protected internal SBHTTPSClient.TElHTTPSClient FClient; 
		protected internal DateTime CachedDate; 
		protected internal long CachedLength; 
		protected internal int CachedStatus; 
		protected internal string CachedReason; 

		///<summary>
		/// Copies the settings of another HTTP response parameters item.
		///</summary>
		///<param name="source">The source item.</param>
		public override void CopyFrom(CloneableItem source) {
			// Any other item type is rejected before anything is copied, so a wrong source leaves
			// this item unchanged.
			if (!(source is HttpResponseAdapter))
				ValueUtilities.ThrowInvalidObjectType();
			
			// Goes through the setters, so copying into an item bound to a client throws on the
			// first field and copies nothing.
			SetDate(((HttpResponseAdapter)source).Date);
			SetContentLength(((HttpResponseAdapter)source).ContentLength);
			SetStatusCode(((HttpResponseAdapter)source).StatusCode);
			SetReasonPhrase(((HttpResponseAdapter)source).ReasonPhrase);
		}

		/// <summary>
		/// The date is held as a DateTime and turned into a string on every read, so the text
		/// returned may differ in form from the text that was set.
		/// </summary>
		public string GetDate() {
			if (FClient == null) {
				return ValueUtilities.FormatDateTime(CachedDate);
			} else {
				return ValueUtilities.FormatDateTime(FClient.Date);
			}
		}

		public void SetDate(string value) {
			if (FClient == null) {
				// The string is parsed on assignment, so a malformed date fails here rather than
				// on a later read.
				CachedDate = ValueUtilities.ParseDateTime(value);
			} else {
				// Values bound to a client mirror the live response and cannot be overridden.
				ValueUtilities.ThrowWithCode((Int32)1048579, "The property is read-only");
			}
		}

		public long GetContentLength() {
			if (FClient == null) {
				return CachedLength;
			} else {
				return FClient.ContentLength;
			}
		}

		public void SetContentLength(long value) {
			if (FClient == null) {
				CachedLength = value;
			} else {
				ValueUtilities.ThrowWithCode((Int32)1048579, "The property is read-only");
			}
		}

		public int GetStatusCode() {
			if (FClient == null) {
				return CachedStatus;
			} else {
				return FClient.ServerStatusCode;
			}
		}

		public void SetStatusCode(int value) {
			if (FClient == null) {
				CachedStatus = value;
			} else {
				ValueUtilities.ThrowWithCode((Int32)1048579, "The property is read-only");
			}
		}

		public string GetReasonPhrase() {
			if (FClient == null) {
				return CachedReason;
			} else {
				return FClient.ServerReasonPhrase;
			}
		}

		public void SetReasonPhrase(string value) {
			if (FClient == null) {
				CachedReason = value;
			} else {
				ValueUtilities.ThrowWithCode((Int32)1048579, "The property is read-only");
			}
		}

		public HttpResponseAdapter() {
			FClient = null;
			// The reason phrase starts as an empty string rather than null; the other cached
			// fields keep their type defaults (zero and DateTime.MinValue).
			CachedReason = "";
		}

		public HttpResponseAdapter(SBHTTPSClient.TElHTTPSClient Client)
			: this() {
			// Chains to the default constructor first so the cached fields are initialised even
			// though reads go to the client while it is bound.
			FClient = Client;
		}

		public override void DisposeManaged() {
			base.DisposeManaged();
		}

		///<summary>
		/// Date header.
		/// 
		/// The Date element is a string containing the Date header for this message.
		///</summary>
		public string Date
		{
			get
			{
				return GetDate();
			}

			set
			{
				SetDate(value);
			}
		}

		///<summary>
		/// Content-length header.
		/// 
		/// The ContentLength element is a 64-bit integer designating the Content-length header for this messages.
		///</summary>
		public long ContentLength
		{
			get
			{
				return GetContentLength();
			}

			set
			{
				SetContentLength(value);
			}
		}

		///<summary>
		/// Status code of the response.
		/// 
		/// The HTTP server assigns a three-digit code to each found circumstance of processing a specific request. This code is called status code.
		/// Statuses are grouped by categories (the first digit, 1xx, 2xx, etc.) Each group falls into one of the following categories:
		/// 
		/// <list type="table">
		/// <item type="text">
		/// Informational (1xx) 
		/// </item>
		/// <item type="text">
		/// Successful (2xx) 
		/// </item>
		/// <item type="text">
		/// Redirection (3xx) 
		/// </item>
		/// <item type="text">
		/// Client error (4xx) 
		/// </item>
		/// <item type="text">
		/// Server error (5xx). 
		/// </item>
		/// </list>
		///</summary>
		public int StatusCode
		{
			get
			{
				return GetStatusCode();
			}

			set
			{
				SetStatusCode(value);
			}
		}

		///<summary>
		/// Meaningful description for the status code returned by the server.
		/// 
		/// For example, for the status 200 the ReasonPhrase will be OK
		///</summary>
		public string ReasonPhrase
		{
			get
			{
				return GetReasonPhrase();
			}

			set
			{
				SetReasonPhrase(value);
			}
		}
	}
}
