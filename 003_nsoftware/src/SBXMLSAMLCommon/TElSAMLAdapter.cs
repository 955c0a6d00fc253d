/*
 * Adds SAML web single sign-on to an HTTPS client by watching each download and, where needed,
 * rewriting the next request into a form POST. HandleReadyData collects the response body in
 * FSAMLBuf, and HandleDocumentEnd inspects that buffer to choose the next step by the current
 * state. The state moves through the numbers 1 to 7: HandleRedirection and HandleDocumentEnd set
 * up a POST and move the state forward, and HandlePerformExchange advances it once more after that
 * POST is sent. Each rewritten request follows the same pattern: it sets the reconnect and
 * relocation fields on the client params, clears the old streams, and queues a new body stream.
 */
using System.IO;
using SBHTTPSCommon;
using SBStreams;
using SBStringList;
using SBXMLSAMLBind;

namespace SBXMLSAMLCommon
{
	//
	// This class implements the functionality of TElCustomSAMLAdapter to extend the
	// HTTPS client with the SAML web SSO functions.
	//
	public class TElSAMLAdapter : TElCustomSAMLAdapter
	{
		/// <summary>
		/// Owned by the adapter and freed in Destroy. SAMLSettings hands out this same instance,
		/// and its State field holds the current step of the state machine.
		/// </summary>
		protected internal TElSAMLClientSettings FSAMLSettings;
		/// <summary>
		/// Holds the body bytes received so far. HandleReadyData appends to it, HandleDocumentEnd
		/// reads it, and Reset empties it.
		/// </summary>
		protected internal byte[] FSAMLBuf;
		/// <summary>
		/// Set only when a response has been turned into a POST. HandlePerformExchange reads it
		/// once and clears it, so each POST advances the state a single time.
		/// </summary>
		protected internal bool FInSAMLPost;
		protected internal TSBHTTPSAMLStateChanged FOnSAMLStateChanged;
		protected internal TSBSAMLPOSTBindingParseForm FOnSAMLParseForm;
		protected internal TSBHTTPSAMLCredentialsChallenge FOnSAMLCredentialsChallenge;

		/// <summary>
		/// Groups the adapter and the current client params, so the static helpers PostResponse and
		/// SplitParameter can reach the adapter's fields and rewrite the request.
		/// </summary>
		internal struct AdapterContext
		{
			public TElSAMLAdapter Owner;
			public TElHTTPSClientParams Param;
		}

		public TElSAMLAdapter()
		{
			FSAMLSettings = new TElSAMLClientSettings();
			FSAMLBuf = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			object settings = FSAMLSettings;
			// FreeAndNil clears only the local copy passed by ref, so the field must be set to
			// null on the next line.
			SBUtils.__Global.FreeAndNil(ref settings);
			FSAMLSettings = null;
			SBUtils.__Global.ReleaseArray(ref FSAMLBuf);
			base.Destroy();
		}

		protected internal void DoSAMLChangeState(short State)
		{
			// The state is stored before the handler runs, so a handler that reads
			// SAMLSettings.State already sees the new value.
			FSAMLSettings.State = State;
			if (FOnSAMLStateChanged != null)
			{
				FOnSAMLStateChanged(this, State);
			}
		}

		public override void HandleDocumentEnd(TElHTTPSClientParams Param)
		{
			AdapterContext context = new AdapterContext();
			context.Owner = this;
			context.Param = Param;
			string paramName = null;
			string paramValue = null;
			string targetURL = null;
			bool valueExists = false;
			byte[] postData = null;
			string proto;

			// When SSO is off, the client params are left unchanged and the document is handled as
			// ordinary content.
			if (!FSAMLSettings.WebSSOEnabled)
			{
				return;
			}

			if (FSAMLSettings.State == 1)
			{
				// In state 1, only a body that Detect recognises as a POST-binding request is
				// acted on. Detect also reports the protocol name that is saved next.
				if (TElSAMLPOSTBinding.Detect(FSAMLBuf, out proto) != TSBSAMLDataType.sdtRequest)
				{
					return;
				}
				FSAMLSettings.Proto = proto;
				TElSAMLPOSTBinding binding = new TElSAMLPOSTBinding();
				try
				{
					binding.Mode = TSBSAMLPOSTBindingMode.spmClient;
					binding.OnParseForm += FOnSAMLParseForm;
					string request = SBUtils.__Global.StringOfBytes(FSAMLBuf);
					// If loading or saving the request throws, the finally block still frees the
					// binding, and neither the state nor Param has changed yet.
					binding.LoadRequest(request);
					SBUtils.__Global.ReleaseString(ref request);
					request = binding.SaveRequest((SBXMLCore.TElXMLDOMDocument)null);
					postData = SBUtils.__Global.BytesOfString(request);
					SBUtils.__Global.ReleaseString(ref request);
					// Moves to state 2 before the POST is queued. HandlePerformExchange then moves
					// it to 3 once the POST has been sent.
					DoSAMLChangeState(2);
					context.Param.DoReconnect = true;
					context.Param.IntoDataRedirection = true;
					context.Param.RelocationURL = binding.URL;
					context.Param.RequestMethod = 2;
					context.Param.ContentLength = -1L;
					context.Param.ContentType = "application/x-www-form-urlencoded";
					MemoryStream stream = new MemoryStream();
					stream.Write(postData, 0, postData != null ? postData.Length : 0);
					SBUtils.__Global.ReleaseArray(ref postData);
					stream.Position = 0L;
					context.Param.DataStreams.Clear();
					context.Param.SentStreams.Clear();
					// An empty stream is queued first and the encoded form second.
					context.Param.DataStreams.Add(new TElDataStream(new MemoryStream(), true));
					context.Param.DataStreams.Add(new TElDataStream(stream, true));
					FInSAMLPost = true;
				}
				finally
				{
					object bindingObj = binding;
					SBUtils.__Global.FreeAndNil(ref bindingObj);
				}
			}
			else if (context.Param.ServerStatusCode == 200 && (FSAMLSettings.State == 2 || FSAMLSettings.State == 3))
			{
				// For a logout exchange, a 200 reply ends the flow and returns the state to 1
				// without posting anything.
				if (SBStrUtils.__Global.StringEquals(FSAMLSettings.Proto, "LogoutRequest"))
				{
					DoSAMLChangeState(1);
					return;
				}
				// A SAML response in the body is forwarded through PostResponse, which moves the
				// state from 5 to 6.
				if (TElSAMLPOSTBinding.Detect(FSAMLBuf, out proto) == TSBSAMLDataType.sdtResponse)
				{
					DoSAMLChangeState(5);
					PostResponse(ref context);
					return;
				}
				// Anything else is treated as a login page. The state is already 4 when the
				// handler check below throws.
				DoSAMLChangeState(4);
				if (FOnSAMLCredentialsChallenge == null)
				{
					throw new SBXMLSAMLCore.EElSAMLError("OnSAMLCredentialsChallenge event handler is required");
				}
				TElStringList fields = new TElStringList();
				try
				{
					// The handler gets the current URL and the raw page bytes. It must set
					// targetURL and fill fields with entries, each of which SplitParameter turns
					// into a name and an optional value.
					FOnSAMLCredentialsChallenge(this, context.Param.URL, FSAMLBuf, ref targetURL, fields);
					if (SBStrUtils.__Global.SBLength(targetURL) == 0)
					{
						throw new SBXMLSAMLCore.EElSAMLError("TargetURL parameter of OnSAMLCredentialsChallenge event handler should be set to IDP URL that accepts login credentials");
					}
					// The body starts empty, so a handler that adds no fields produces an empty
					// POST to targetURL.
					SBUtils.__Global.SetLength(ref postData, 0);
					for (int index = 0; index < fields.Count; index++)
					{
						// Worked example: if the first field splits into "user" and "bob" and the
						// second has no value and reads "remember", the body becomes
						// "user=bob&remember", with each name and value URL-encoded.
						SplitParameter(ref context, fields[index], ref paramName, ref paramValue, ref valueExists);
						string pair;
						if (valueExists)
						{
							pair = SBEncoding.__Global.URLEncode(paramName) + "=" + SBEncoding.__Global.URLEncode(paramValue);
						}
						else
						{
							pair = SBEncoding.__Global.URLEncode(paramName);
						}
						byte[] oldData = postData;
						byte[] pairData;
						if (index == 0)
						{
							pairData = SBUtils.__Global.BytesOfString(pair);
						}
						else
						{
							pairData = SBUtils.__Global.BytesOfString("&" + pair);
						}
						// Each pass builds a new array from the old body plus the new pair, then
						// frees both inputs.
						postData = SBBufferUtils.__Global.SBConcatArrays(oldData, pairData);
						SBUtils.__Global.ReleaseArray(ref oldData);
						SBUtils.__Global.ReleaseArray(ref pairData);
					}
					MemoryStream stream = new MemoryStream();
					stream.Write(postData, 0, postData != null ? postData.Length : 0);
					SBUtils.__Global.ReleaseArray(ref postData);
					context.Param.DoReconnect = true;
					context.Param.IntoDataRedirection = true;
					context.Param.RelocationURL = targetURL;
					context.Param.RequestMethod = 2;
					context.Param.ContentLength = -1L;
					context.Param.ContentType = "application/x-www-form-urlencoded";
					stream.Position = 0L;
					context.Param.SentStreams.Clear();
					context.Param.DataStreams.Clear();
					context.Param.DataStreams.Add(new TElDataStream(new MemoryStream(), true));
					context.Param.DataStreams.Add(new TElDataStream(stream, true));
					FInSAMLPost = true;
				}
				finally
				{
					object fieldsObj = fields;
					SBUtils.__Global.FreeAndNil(ref fieldsObj);
				}
			}
			else if (FSAMLSettings.State == 5)
			{
				if (TElSAMLPOSTBinding.Detect(FSAMLBuf, out proto) != TSBSAMLDataType.sdtResponse)
				{
					return;
				}
				PostResponse(ref context);
			}
			else if (FSAMLSettings.State == 7)
			{
				// This sets the field directly rather than calling DoSAMLChangeState, so
				// OnSAMLStateChanged is not raised for this return to state 1.
				FSAMLSettings.State = 1;
			}
		}

		public override void Reset()
		{
			SBUtils.__Global.ReleaseArray(ref FSAMLBuf);
			FSAMLBuf = SBUtils.__Global.EmptyArray();
		}

		public override void HandlePerformExchange(TElHTTPSClientParams Param)
		{
			if (FInSAMLPost)
			{
				FInSAMLPost = false;
				// The state moves forward only after a POST has been queued: 2 becomes 3, 4
				// becomes 5 and 6 becomes 7. Any other state is left as it is.
				if (FSAMLSettings.State == 2)
				{
					DoSAMLChangeState(3);
				}
				else if (FSAMLSettings.State == 4)
				{
					DoSAMLChangeState(5);
				}
				else if (FSAMLSettings.State == 6)
				{
					DoSAMLChangeState(7);
				}
			}
		}

		public override void HandleRedirection(TElHTTPSClientParams Param)
		{
			if (FSAMLSettings.WebSSOEnabled)
			{
				// With SSO on, every redirect is allowed. In state 1, a redirect whose new URL
				// Detect recognises as a request moves the state to 2.
				Param.AllowRedirection = true;
				if (FSAMLSettings.State == 1)
				{
					string proto;
					TSBSAMLDataType dataType = TElSAMLRedirectBinding.Detect(Param.NewURL, out proto);
					if (dataType == TSBSAMLDataType.sdtRequest)
					{
						DoSAMLChangeState(2);
					}
					// Proto is overwritten from Detect even when the URL was not recognised as a
					// request.
					FSAMLSettings.Proto = proto;
				}
			}
		}

		public override void HandleReadyData(byte[] Buf)
		{
			if (FSAMLSettings.WebSSOEnabled)
			{
				// A null buffer or chunk counts as length 0. For example, with 10 bytes buffered
				// and a 4-byte chunk, the buffer grows to 14 and the chunk is copied to positions
				// 10 to 13.
				int oldLength = FSAMLBuf != null ? FSAMLBuf.Length : 0;
				int addLength = Buf != null ? Buf.Length : 0;
				SBUtils.__Global.SetLength(ref FSAMLBuf, oldLength + addLength);
				SBBufferUtils.__Global.SBMove(Buf, 0, FSAMLBuf, oldLength, addLength);
			}
		}

		public TElSAMLClientSettings SAMLSettings
		{
			get
			{
				return FSAMLSettings;
			}
		}

		public event TSBHTTPSAMLStateChanged OnSAMLStateChanged
		{
			add
			{
				FOnSAMLStateChanged += value;
			}
			remove
			{
				FOnSAMLStateChanged -= value;
			}
		}

		public event TSBSAMLPOSTBindingParseForm OnSAMLParseForm
		{
			add
			{
				FOnSAMLParseForm += value;
			}
			remove
			{
				FOnSAMLParseForm -= value;
			}
		}

		public event TSBHTTPSAMLCredentialsChallenge OnSAMLCredentialsChallenge
		{
			add
			{
				FOnSAMLCredentialsChallenge += value;
			}
			remove
			{
				FOnSAMLCredentialsChallenge -= value;
			}
		}

		/// <summary>
		/// Works like the state-1 request branch but for a response: it re-encodes the buffered
		/// response through the POST binding, sets the state to 6, and queues a POST to the
		/// binding's URL.
		/// </summary>
		internal static void PostResponse(ref AdapterContext context)
		{
			TElSAMLPOSTBinding binding = new TElSAMLPOSTBinding();
			try
			{
				binding.Mode = TSBSAMLPOSTBindingMode.spmClient;
				binding.OnParseForm += context.Owner.FOnSAMLParseForm;
				string response = SBUtils.__Global.StringOfBytes(context.Owner.FSAMLBuf);
				binding.LoadResponse(response);
				SBUtils.__Global.ReleaseString(ref response);
				response = binding.SaveResponse((SBXMLCore.TElXMLDOMDocument)null);
				byte[] postData = SBUtils.__Global.BytesOfString(response);
				SBUtils.__Global.ReleaseString(ref response);
				context.Owner.DoSAMLChangeState(6);
				context.Param.DoReconnect = true;
				context.Param.IntoDataRedirection = true;
				context.Param.RelocationURL = binding.URL;
				context.Param.RequestMethod = 2;
				context.Param.ContentLength = -1L;
				context.Param.ContentType = "application/x-www-form-urlencoded";
				MemoryStream stream = new MemoryStream();
				stream.Write(postData, 0, postData != null ? postData.Length : 0);
				SBUtils.__Global.ReleaseArray(ref postData);
				stream.Position = 0L;
				context.Param.SentStreams.Clear();
				context.Param.DataStreams.Clear();
				context.Param.DataStreams.Add(new TElDataStream(new MemoryStream(), true));
				context.Param.DataStreams.Add(new TElDataStream(stream, true));
				context.Owner.FInSAMLPost = true;
			}
			finally
			{
				object bindingObj = binding;
				SBUtils.__Global.FreeAndNil(ref bindingObj);
			}
		}

		internal static void SplitParameter(ref AdapterContext context, string Param, ref string ParamName, ref string ParamValue, ref bool ValueExists)
		{
			// When StringSplitPV finds no value, the whole entry is used as the name and only the
			// encoded name is posted.
			ValueExists = SBStrUtils.__Global.StringSplitPV(Param, out ParamName, out ParamValue);
			if (!ValueExists)
			{
				ParamName = Param;
			}
		}
	}
}
