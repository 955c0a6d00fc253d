/*
 * Builds and sends form-style HTTP requests on top of HttpConnection, keeping a list of form
 * variables that PerformActionAsync serializes according to the current encoding mode. In
 * URL-encoded mode the pairs become the request body. In multipart mode they become parts of a
 * MimeMessage, whose boundary goes into the content type. In raw mode they are appended to the
 * current URL as a query string. A lock-guarded action field lets only one send or interrupt run
 * at a time, and the event overrides forward notifications to the event sink when it implements
 * IHttpBaseEvents.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	internal class FormRequest : HttpConnection
	{
		// Encoding modes.
		protected internal const int UrlEncodedMode = 0;
		protected internal const int MultipartMode = 1;
		protected internal const int RawMode = 2;

		// Form formats.
		internal const int UrlEncodedFormat = 0;
		internal const int MultipartFormat = 1;
		internal const int RawFormat = 2;

		/// <summary>
		/// Zero means idle; PerformActionAsync reads and writes it only under the lock on _pMe, and
		/// any nonzero value makes a second call throw.
		/// </summary>
		private int currentAction;
		/// <summary>
		/// Starts at 0, which is UrlEncodedMode, because this is an unset int field;
		/// PerformActionAsync branches on it.
		/// </summary>
		private int encodingMode;
	    /// <summary>
	    /// Rebuilt on each multipart send, reset on interrupt and disposed in Dispose3.
	    /// </summary>
	    private MimeMessage mimeMessage;
		private IHttpBaseEvents events;

	    private ObjectList formVars = new ObjectList();
		
		// Constructors.
		public FormRequest( object eventSink, object owner ) : base( eventSink, owner )
		{
			// When the sink does not implement the interface, events stays null and every
			// forwarding override below does nothing.
			if ( eventSink is IHttpBaseEvents )
			{
				events = ( IHttpBaseEvents )eventSink;
			}

			mimeMessage = new MimeMessage( null, owner );
		    mimeMessage.SetMaxParts( -1 );
		}

		public override void Dispose3( bool disposing )
		{
            // The MIME message is disposed before the base connection cleanup runs.
            if ( mimeMessage != null ) {
                mimeMessage.Dispose();
            }

		    base.Dispose3( disposing );
		}

		// Adds a form variable.
		public async Task AddFormVarAsync( string name, string value )
		{
			formVars.Add( new FormVar( name, value ) );
		}

		// Adds a form variable.
		public void AddFormVar( string name, string  value )
		{
            formVars.Add( new FormVar( name, value ) );
		}

		public override async Task CloseAsync2()
		{
			await PerformActionAsync( 0 ).ConfigureAwait( false );
		}

		public override async Task InterruptAsync()
		{
			await PerformActionAsync( 2 ).ConfigureAwait( false );
		}

		public async Task UseMultipartAsync()
		{
			await PerformActionAsync( 1 ).ConfigureAwait( false );
		}

		public async Task SetBoundaryAsync( string boundary )
		{
			NavigateTo( boundary );
			await PerformActionAsync( 1 ).ConfigureAwait( false );
		}

		// Returns the query string of the HTTP Request
		private string GetQueryString()
		{
			TextBuilder builder = new TextBuilder();

			// The loop re-reads the count on each pass. An empty list yields empty text, and with
			// two variables the output has the shape name=value&name=value, each name and value
			// first passed through the same StringUtil helper.
			for ( int index = 0; index < GetFormVarCount(); index++ )
			{

				FormVar formVar = GetFormVar( index );
				builder.AppendString( StringUtil._gxb( 3, formVar._JEE() ) );
				builder.AppendChar( '=' );
				builder.AppendString( StringUtil._gxb( 3, formVar._UFc() ) );

				// The '&' separator is written only between pairs: with a count of 2 it follows
				// index 0 but not index 1.
				if ( index < GetFormVarCount() - 1 )
				{
					builder.AppendChar( '&' );
				}
			}

			return builder.ToText();
		}

	    protected internal override async Task<string> HandleRequestAsync( ConfigEntry entry ) {
			
		        // Only the usePlatformURLEncoder key is answered here, as "false" when the entry
		        // is a flag and "" otherwise; every other key goes to the base class.
		        string result = entry.KeyEquals("usePlatformURLEncoder")
		            ? entry.IsFlag() ? "false" : ""
		            : await base.HandleRequestAsync( entry ).ConfigureAwait( false );

		    return result;
		}

		/// <summary>
		/// Fetch, Post, Put and SendRequest each set the URL and then call the base with their own
		/// code (1, 3, 2 and 6). PerformActionAsync reuses code 2 for body sends and code 1 for raw
		/// sends.
		/// </summary>
		public override async Task FetchAsync( string url )
		{
			NavigateTo( url );
			await base.RespondToChallengeAsync( 1 ).ConfigureAwait( false );
		}

		public override async Task PostAsync( string url )
		{
			NavigateTo( url );
			await base.RespondToChallengeAsync( 3 ).ConfigureAwait( false );
		}

		public override async Task PutAsync( string url )
		{
			NavigateTo( url );
			await base.RespondToChallengeAsync( 2 ).ConfigureAwait( false );
		}

		public override async Task SendRequestAsync( string url )
		{
			NavigateTo( url );
			await base.RespondToChallengeAsync( 6 ).ConfigureAwait( false );
		}

		public async Task PerformActionAsync( int action )
		{
			// Action 0, used by CloseAsync2, skips the busy check and the counter reset and
			// returns straight after _Yrj.
			if ( action == 0 )
			{
				await _Yrj().ConfigureAwait( false );
				return;
			}

			// The check and the assignment sit in one lock, so two concurrent callers cannot both
			// pass. The loser gets error 143 instead of waiting.
			lock ( _pMe )
			{
				if ( currentAction != 0 )
				{
					throw new MailException( 143, "Busy performing other action." );
				}

				ResetCounters();
				currentAction = action;
			}

			try
			{
				// Action 2, used by InterruptAsync, clears the form variables and the MIME parts,
				// and it does this whatever the encoding mode is.
				if ( action == 2 )
				{
					formVars.Clear();
					await mimeMessage.RunActionAsync( 5 ).ConfigureAwait( false );
					await base.RespondToChallengeAsync( 4 ).ConfigureAwait( false );
					// Returning to URL-encoded mode also resets the content type value through
					// SetEncodingMode.
					SetEncodingMode( UrlEncodedMode );
					_2( 60 );
					return;
				}

				switch ( encodingMode )
				{
					case UrlEncodedMode:
						// The query string built from the form variables becomes the request body.
						SetBody( StringUtil._1wG( GetQueryString() ) );
						await base.RespondToChallengeAsync( 2 ).ConfigureAwait( false );
						break;
					case MultipartMode:
						// The MIME message is reset first, so parts from an earlier send do not
						// carry over. Each FormVar is then filled in with its converted value and
						// a Content-Disposition header naming the field before it is added as a
						// part.
						await mimeMessage.RunActionAsync( 5 ).ConfigureAwait( false );
						ObjectList parts = mimeMessage.GetParts();
						for ( int index = 0; index < GetFormVarCount(); index++ )
						{
							FormVar formVar = GetFormVar( index );
							formVar._MTj( StringUtil._1wG( formVar._UFc() ) );
							formVar._HMD( 0 );
							formVar._I5H( "Content-Disposition: form-data; name=\"" + formVar._JEE() + "\"\r\n" );
							parts.Add( formVar );
						}
						await mimeMessage.RunActionAsync( 4 ).ConfigureAwait( false );
						// The boundary is read only after RunActionAsync(4), so the content type
						// carries the boundary of the message that was just built.
						SetUserAgent( "multipart/form-data; boundary=\"" + mimeMessage.GetBoundary() + "\"" );
						SetBody( mimeMessage.GetRootBody() );
						await base.RespondToChallengeAsync( 2 ).ConfigureAwait( false );
						break;
					case RawMode:
						// The base URL is saved so that the query string only modifies this one
						// request.
						string baseUrl = GetCurrentUrl();
						NavigateTo( baseUrl + "?" + GetQueryString() );
						try
						{
							await base.RespondToChallengeAsync( 1 ).ConfigureAwait( false );
						}
						finally
						{
							// The finally block restores the saved URL even when the request
							// throws, so a later send does not append a second query string.
							NavigateTo( baseUrl );
						}
						break;
					default:
						break;
				}
			}
			finally
			{
				// Runs on every exit path, including the early return for action 2 and any
				// exception, so a failed send does not leave the object busy.
				lock ( _pMe )
				{
					currentAction = 0;
				}
			}
		}
		
		// Value for the Content-Type header
		public void SetEncodingMode( int mode )
		{
			encodingMode = mode;
			
			switch( encodingMode )
			{
				case UrlEncodedMode:
					SetUserAgent("application/x-www-form-urlencoded");
					break;
				case MultipartMode:
					SetUserAgent("multipart/form-data");
					break;
				case RawMode:
					SetUserAgent("");
					break;
				default:
					break;
			}
		}

		public int GetEncodingMode()
		{
			return encodingMode;
		}

		public FormVar GetFormVar( int index )
		{
			EnsureFormVar( index );
			return ( FormVar )formVars[ index ];
		}

		internal void EnsureFormVar( int index )
		{
			// Valid indexes are 0 to Count-1; anything else throws error 202. When an in-range
			// entry is null, a new FormVar is handed to the list at that index before the cast.
			if ( index < 0 || index >= formVars.Count )
			{
				throw new MailException( 202, "Invalid FormVarIndex." );
			}

			if ( formVars[ index ] == null )
			{
				formVars._Vig( new FormVar(), index );
			}
		}

		public ObjectList GetFormVars()
		{
			return formVars;
		}

		public int GetFormVarCount()
		{
			return formVars.Count;
		}

		public void SetFormVarCount( int count )
		{
			// Negative counts throw error 202; zero and above are passed to the list helper.
			if ( count < 0 )
			{
				throw new MailException( 202, "Invalid FormVarCount." );
			}

			formVars._o3f( count );
		}

		public override async Task ReportStatusAsync( int code, string url )
		{
			if ( events != null )
			{
				await events.FireConnected( code, url, _NRH() ).ConfigureAwait( false );
			}
		}

		public override async Task SendRequestAsync(string connectionId, int status, string message, string detail, CancellationToken token) {
			if (events != null) {
				await events.FireConnectionStatus(connectionId, status, message, token).ConfigureAwait(false);
			}
		}

		public override async Task SendFlagsAsync(string url, bool[] flags, CancellationToken token) {
			if (events != null) {
				await events.FireRedirect(url, flags, token).ConfigureAwait(false);
			}
		}

		public override async Task SendResponseAsync( int code, string reason )
		{
			await base.SendResponseAsync( code, reason ).ConfigureAwait( false );

			if ( events != null )
			{
				await events.FireDisconnected( code, reason, _NRH() ).ConfigureAwait( false );
			}
		}

		public override async Task ApplyCredentialsAsync( string name, string value, CancellationToken token )
		{
			// Headers are forwarded only while _1TB is null; cookies follow the same rule in
			// OpenConnectionAsync.
			if ( events != null && _1TB == null )
			{
				await events.FireHeader( name, value, token ).ConfigureAwait( false );
			}
		}

		public override async Task OpenConnectionAsync( string name, string value, string path, string domain, string expires, bool secure, CancellationToken token )
		{
			if ( events != null && _1TB == null )
			{
				await events.FireSetCookie( name, value, path, domain, expires, secure, token ).ConfigureAwait( false );
			}
		}

		public override async Task WaitForReplyAsync(int transferId, CancellationToken token) {
			if (events != null) {
				await events.FireStartTransfer(transferId, token).ConfigureAwait(false);
			}
		}

		public override async Task WriteChunkAsync(int transferId, long offset, byte[] data, CancellationToken token) {
			if (events != null) {
				// Alongside the offset and the data, the event receives a value taken from _7GJ
				// for this transfer at that offset.
				await events.FireTransfer(transferId, offset, _7GJ[transferId]._zxe(offset), data, token).ConfigureAwait(false);
			}
		}

		public override async Task ReadHeaderAsync( int transferId, CancellationToken token )
		{
			if ( events != null )
			{
				await events.FireEndTransfer( transferId, token ).ConfigureAwait( false );
			}
		}

		public override async Task OnErrorAsync( int code, string message, CancellationToken token )
		{
			if ( events != null )
			{
				await events.FireError( code, message, token ).ConfigureAwait( false );
			}
		}

		public override void RaiseError( int code, string message ) {
			// Outputs error information via the Error event.
			if ( events != null )
			{
				// The synchronous form blocks until the asynchronous Error event handler finishes,
				// using the cancellation value from _NRH.
				SyncExtensions.WaitSync( events.FireError( code, message, _NRH() ) );
			}
		}

		public override async Task ExchangeAsync( int level, string message, string detail, CancellationToken token ) {
			if ( events != null ) {
				await events.FireLog( level, message, detail, token ).ConfigureAwait( false );
			}
		}

		public override void RaiseLog( int level, string message, string detail ) {
			// Fires the Log event.
			if ( events != null ) {
				// Blocks on the Log event in the same way RaiseError does.
				SyncExtensions.WaitSync( events.FireLog( level, message, detail, _NRH() ) );
			}
		}

        public override async Task ExecuteCommandAsync( string connectionId, int status, string message, CancellationToken token ) {

            // Status event.
            if ( events != null ) {
				await events.FireStatus( connectionId, status, message, token ).ConfigureAwait( false );
			}
		}
    }
}
