/*
 * Holds one authentication attempt as six text fields plus an integer result, and converts it to
 * and from an XML element. SaveToXML writes a LogRecord element with seven children in a fixed
 * order, turning the result into decimal text. LoadFromXML reads the same child names back and
 * leaves any field whose element is absent unchanged. AuthState creates these records, fills them
 * through the properties and disposes them.
 */
namespace Core
{
	public class AuthLogRecord : DisposableBase
	{
		protected internal string StartTimeText;
		protected internal string EndTimeText;
		protected internal string AuthMethodText;
		protected internal string AuthMethodParsText;
		protected internal string AuthMethodDataText;
		protected internal string AuthTokenText;
		protected internal int AuthResultCodeValue;
		public AuthLogRecord()
		{
			StartTimeText = "";
			EndTimeText = "";
			AuthMethodText = "";
			AuthMethodParsText = "";
			AuthMethodDataText = "";
			AuthTokenText = "";
			// -1 is the result held until one is recorded; AuthState.SetLastResult overwrites it
			// when the attempt completes.
			AuthResultCodeValue = -1;
		}
		
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		
		/// <summary>
		/// The returned element is created in Doc but not attached to it, so the caller must append
		/// it, as AuthState.AuthLogXML does.
		/// </summary>
		public SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Doc)
		{
			SBXMLCore.TElXMLDOMElement x;
			SBXMLCore.TElXMLDOMElement result = Doc.CreateElement("LogRecord");
			
			x = Doc.CreateElement("StartTime");
			x.TextContent = StartTimeText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("EndTime");
			x.TextContent = EndTimeText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("AuthMethod");
			x.TextContent = AuthMethodText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("AuthMethodPars");
			x.TextContent = AuthMethodParsText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("AuthMethodData");
			x.TextContent = AuthMethodDataText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("AuthToken");
			x.TextContent = AuthTokenText;
			result.AppendChild(x);
			
			x = Doc.CreateElement("AuthResult");
			// The result is the only non-text field, so it is written as a decimal string, for
			// example -1 becomes "-1".
			x.TextContent = ValueUtilities.IntToString(AuthResultCodeValue);
			result.AppendChild(x);
			
			return result;
		}
		
		/// <summary>
		/// Node is expected to be a LogRecord element; each child is looked up by name, and a
		/// missing child keeps the current value, which is the constructor default for a fresh
		/// record.
		/// </summary>
		public void LoadFromXML(SBXMLCore.TElXMLDOMNode Node)
		{
			SBXMLCore.TElXMLDOMElement x = Node.FindNode("StartTime") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				StartTimeText = x.TextContent;
			}
			
			x = Node.FindNode("EndTime") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				EndTimeText = x.TextContent;
			}
			
			x = Node.FindNode("AuthMethod") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				AuthMethodText = x.TextContent;
			}
			
			x = Node.FindNode("AuthMethodPars") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				AuthMethodParsText = x.TextContent;
			}
			
			x = Node.FindNode("AuthMethodData") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				AuthMethodDataText = x.TextContent;
			}
			
			x = Node.FindNode("AuthToken") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				AuthTokenText = x.TextContent;
			}
			
			x = Node.FindNode("AuthResult") as SBXMLCore.TElXMLDOMElement;
			if (x != null)
			{
				// Text that does not parse as an integer falls back to -1, so a corrupt AuthResult
				// reads the same as no result.
				AuthResultCodeValue = SBStrUtils.__Global.StrToIntDef(x.TextContent, -1);
			}
		}
		
		public string StartTime
		{
			get
			{
				return StartTimeText;
			}
			set
			{
				StartTimeText = value;
			}
		}
		public string EndTime
		{
			get
			{
				return EndTimeText;
			}
			set
			{
				EndTimeText = value;
			}
		}
		public string AuthMethod
		{
			get
			{
				return AuthMethodText;
			}
			set
			{
				AuthMethodText = value;
			}
		}
		public string AuthMethodPars
		{
			get
			{
				return AuthMethodParsText;
			}
			set
			{
				AuthMethodParsText = value;
			}
		}
		public string AuthMethodData
		{
			get
			{
				return AuthMethodDataText;
			}
			set
			{
				AuthMethodDataText = value;
			}
		}
		public string AuthToken
		{
			get
			{
				return AuthTokenText;
			}
			set
			{
				AuthTokenText = value;
			}
		}
		public int AuthResult
		{
			get
			{
				return AuthResultCodeValue;
			}
			set
			{
				AuthResultCodeValue = value;
			}
		}
	}
}
