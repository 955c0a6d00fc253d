/*
 * Defines the base for SAML protocol bindings. It converts between binding URIs and numeric codes,
 * offers two hook points that let handlers inspect or rewrite message XML, and declares virtual
 * save and load operations that the base itself does not carry out. DoXMLPrepared and
 * DoXMLReceived first write the XML to the debug dumper when one is active. They then pass it by
 * reference to any attached handler, so a handler can replace the text the caller goes on to use.
 * The event accessors fill the two delegate fields those methods read.
 */
using System;

namespace SBXMLSAMLBind
{
	
	/// <summary>
	/// XML of the binding message prepared (request/response)
	/// </summary>
	public delegate void TSBSAMLBindingXMLPreparedEvent(object Sender, bool Request, string OperationType, ref String XML);
	
	/// <summary>
	/// XML of the binding message received (request/response)
	/// </summary>
	public delegate void TSBSAMLBindingXMLReceivedEvent(object Sender, bool Request, ref String XML);
	
	public class TElSAMLBinding : SBBaseClasses.TSBDisposableBase
	{
		protected internal TSBSAMLBindingXMLPreparedEvent FOnXMLPrepared;

		protected internal void DoXMLPrepared(bool Request, string OperationType, ref String XML)
		{
			// Logging happens before the handler runs, so the dump shows the XML as it was before
			// any handler changed it.
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLBinding", "DoXMLPrepared",  "XML: " + XML);

			// A null field means no handler is attached; Delegate.Remove of the last handler
			// returns null, which this check also covers.
			if (FOnXMLPrepared != null)
				FOnXMLPrepared(this, Request, OperationType, ref XML);
		}
		protected internal TSBSAMLBindingXMLReceivedEvent FOnXMLReceived;

		protected internal void DoXMLReceived(bool Request, ref String XML)
		{
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLBinding", "DoXMLReceived",  "XML: " + XML);

			if (FOnXMLReceived != null)
				FOnXMLReceived(this, Request, ref XML);
		}

		public TElSAMLBinding() : base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Each virtual operation in this class throws EElSAMLError in the base, so a binding type
		/// has to override it before it can be used.
		/// </summary>
		public virtual String GetName()
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public static short StrToBinding(String S)
		{
			short result;
			// Both the 2.0 and 1.1 URIs are accepted for SOAP, PAOS, HTTP-Redirect and HTTP-POST,
			// but only the 2.0 URI for HTTP-Artifact. Any string that matches none of these maps
			// to 1.
			if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:SOAP") || SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:SOAP"))
				result = 2;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:PAOS") || SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:PAOS"))
				result = 4;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect") || SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-Redirect"))
				result = 8;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST") || SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-POST"))
				result = 16;
			else if (SBStrUtils.__Global.StringEquals(S, "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact"))
				result = 32;
			else
				result = 1;
			
			return result;
		}

		public static String BindingToStr(short V)
		{
			// This always produces the 2.0 URI, so a 1.1 URI read through StrToBinding comes back
			// in its 2.0 form. Code 1 maps to an empty string, and any code not listed leaves the
			// result null.
			String result = null;
			if (V == 2)
				result = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
			else if (V == 4)
				result = "urn:oasis:names:tc:SAML:2.0:bindings:PAOS";
			else if (V == 8)
				result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
			else if (V == 16)
				result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
			else if (V == 32)
				result = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";
			else if (V == 1)
				result = SBStrUtils.__Global.EmptyString;
			
			return result;
		}

		public virtual String SaveRequest(SBXMLCore.TElXMLDOMDocument Doc)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual String SaveResponse(SBXMLCore.TElXMLDOMDocument Doc)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual String SaveArtifact(Byte[] Artifact)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual String LoadRequest(String Request)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual String LoadResponse(String Response)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public virtual Byte[] LoadArtifact(String Artifact)
		{
			throw new SBXMLSAMLCore.EElSAMLError("Not implemented");
		}

		public event TSBSAMLBindingXMLPreparedEvent OnXMLPrepared {
			add {
				FOnXMLPrepared = System.Delegate.Combine(FOnXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
			remove {
				FOnXMLPrepared = System.Delegate.Remove(FOnXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
		}
		
		public event TSBSAMLBindingXMLReceivedEvent OnXMLReceived {
			add {
				FOnXMLReceived = System.Delegate.Combine(FOnXMLReceived, value) as TSBSAMLBindingXMLReceivedEvent;
			}
			remove {
				FOnXMLReceived = System.Delegate.Remove(FOnXMLReceived, value) as TSBSAMLBindingXMLReceivedEvent;
			}
		}
	}}
