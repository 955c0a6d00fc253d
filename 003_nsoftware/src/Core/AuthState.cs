/*
 * Tracks an authentication session: user id, time, method strings and an ordered log of
 * AuthLogRecord entries that it owns. AddRecord appends an entry stamped with the current UTC
 * start time, and SetLastResult completes the newest one, so the two are called in that order for
 * each attempt. ToXml and LoadFromXml round-trip the whole state through a temporary XML document,
 * while StateXml serializes only the log. ClearState and DisposeManaged both dispose every record
 * before emptying the list.
 */
using System;
using System.Runtime.CompilerServices;

using System.Collections;


namespace Core
{
	public class AuthState : DisposableBase
	{
		protected internal string UserIdValue;  // authenticated user id
		protected internal string AuthTimeValue;
		protected internal string AuthMethodsValue;
		protected internal string AuthMethodDataValue;
		protected internal SBLists.ArrayList FAuthLog; // Contains the ordered list of authentication records

		/// <summary>
		/// The string is taken from the AuthLog element before the finally block disposes the
		/// temporary document.
		/// </summary>
		protected internal string BuildAuthLogXml()
		{
			SBXMLCore.TElXMLDOMDocument d = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				return AuthLogXML(d).OuterXML;
			}
			finally
			{
				object tempRefParam = d;
				ValueUtilities.DisposeAndNull(ref tempRefParam);
				d = (SBXMLCore.TElXMLDOMDocument)tempRefParam;
			}
		}

		/// <summary>
		/// Each entry becomes one LogRecord child, in list order; an empty log yields an empty
		/// AuthLog element, which the caller must append itself.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMElement AuthLogXML(SBXMLCore.TElXMLDOMDocument Doc)
		{
			int i;
			SBXMLCore.TElXMLDOMElement x;

			SBXMLCore.TElXMLDOMElement result = Doc.CreateElement("AuthLog");
			int tempLoopVar_i = FAuthLog.Count - 1;
			i = 0;
			// The do-while visits i from 0 to Count-1: the bound is raised by one and the loop
			// stops when i reaches it. With Count 3 the bound goes from 2 to 3 and i takes 0, 1,
			// 2; with Count 0 the bound is -1, the check fails and nothing runs.
			if (i <= tempLoopVar_i)
			{
				tempLoopVar_i++;
				do
				{
					x = (FAuthLog[i] as AuthLogRecord).SaveToXML(Doc);
					result.AppendChild(x);
					i++;
				} while (i != tempLoopVar_i);
			}
			return result;
		}

		public AuthState() : base()
		{
			FAuthLog = new SBLists.ArrayList();
			// The list must exist before ClearState, which walks it; ClearState then sets the four
			// strings to empty.
			ClearState();
		}

		public AuthState(string uid, DateTime authTimeUtc) : base()
		{
			FAuthLog = new SBLists.ArrayList();
			ClearState();
			UserIdValue = uid;
			AuthTimeValue = ValueUtilities.FormatDateTime(authTimeUtc);
		}

		/// <summary>
		/// Every record is disposed before the list itself, because the list holds the only
		/// references this class keeps to them.
		/// </summary>
		public override void DisposeManaged()
		{
			int i;
			AuthLogRecord authMethodState;
			int tempLoopVar_i = FAuthLog.Count - 1;
			i = 0;
			if (i <= tempLoopVar_i)
			{
				tempLoopVar_i++;
				do
				{
					authMethodState = FAuthLog[i] as AuthLogRecord;
					object tempRefParam = authMethodState;
					// The object-typed temporary is needed because a ref argument must match the
					// parameter type exactly; writing the value back only updates the local, not
					// the list slot, so the list is cleared afterwards.
					ValueUtilities.DisposeAndNull(ref tempRefParam);
					authMethodState = (AuthLogRecord)tempRefParam;
					i++;
				} while (i != tempLoopVar_i);
			}
			FAuthLog.Clear();
			object tempRefParam2 = FAuthLog;
			ValueUtilities.DisposeAndNull(ref tempRefParam2);
			FAuthLog = (SBLists.ArrayList)tempRefParam2;
			base.DisposeManaged();
		}

		/// <summary>
		/// Called by both constructors and by LoadFromXml, so a load always discards and disposes
		/// the earlier log.
		/// </summary>
		public void ClearState()
		{
			UserIdValue = "";
			AuthTimeValue = "";
			AuthMethodsValue = "";
			AuthMethodDataValue = "";
			int i;
			AuthLogRecord authMethodState;
			int tempLoopVar_i = FAuthLog.Count - 1;
			i = 0;
			if (i <= tempLoopVar_i)
			{
				tempLoopVar_i++;
				do
				{
					authMethodState = FAuthLog[i] as AuthLogRecord;
					object tempRefParam = authMethodState;
					ValueUtilities.DisposeAndNull(ref tempRefParam);
					authMethodState = (AuthLogRecord)tempRefParam;
					i++;
				} while (i != tempLoopVar_i);
			}
			FAuthLog.Clear();
		}

		// Returns the serialized version of the object.
		public string ToXml()
		{
			// Each field becomes its own top-level element in the document, followed by the
			// AuthLog element, and InnerXML returns them in this order; LoadFromXml reads back the
			// same names.
			SBXMLCore.TElXMLDOMDocument d = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				SBXMLCore.TElXMLDOMElement x = d.CreateElement("UserID");
				x.TextContent = UserIdValue;
				d.AppendChild(x);

				x = d.CreateElement("AuthTime");
				x.TextContent = AuthTimeValue;
				d.AppendChild(x);

				x = d.CreateElement("AuthMethods");
				x.TextContent = AuthMethodsValue;
				d.AppendChild(x);

				x = d.CreateElement("AuthMethodData");
				x.TextContent = AuthMethodDataValue;
				d.AppendChild(x);

				x = AuthLogXML(d);
				d.AppendChild(x);

				return d.InnerXML;
			}
			finally
			{
				object tempRefParam = d;
				ValueUtilities.DisposeAndNull(ref tempRefParam);
				d = (SBXMLCore.TElXMLDOMDocument)tempRefParam;
			}
		}

		// Deserializes the instance from string.
		public void LoadFromXml(string SBXMLData)
		{
			int i;

			// Clearing happens before parsing, so the previous log is disposed even when the input
			// later proves invalid.
			ClearState();
			SBXMLCore.TElXMLDOMDocument d = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				try
				{
					d.InnerXML = SBXMLData;
					// UserID and AuthTime are required and raise the coded error when missing;
					// AuthMethods, AuthMethodData and AuthLog are optional and otherwise keep the
					// cleared empty values.
					SBXMLCore.TElXMLDOMElement el = d.FindNode("UserID") as SBXMLCore.TElXMLDOMElement;
					if (el != null)
					{
						UserIdValue = el.TextContent;
					}
					else
					{
						ValueUtilities.ThrowWithCode(1048580, "Invalid authentication state value");
					}
					el = d.FindNode("AuthTime") as SBXMLCore.TElXMLDOMElement;
					if (el != null)
					{
						AuthTimeValue = el.TextContent;
					}
					else
					{
						ValueUtilities.ThrowWithCode(1048580, "Invalid authentication state value");
					}
					el = d.FindNode("AuthMethods") as SBXMLCore.TElXMLDOMElement;
					if (el != null)
					{
						AuthMethodsValue = el.TextContent;
					}
					el = d.FindNode("AuthMethodData") as SBXMLCore.TElXMLDOMElement;
					if (el != null)
					{
						AuthMethodDataValue = el.TextContent;
					}
					el = d.FindNode("AuthLog") as SBXMLCore.TElXMLDOMElement;
					if (el != null)
					{
						AuthLogRecord auth;
						int tempLoopVar_i = el.ChildNodes.Length - 1;
						i = 0;
						if (i <= tempLoopVar_i)
						{
							tempLoopVar_i++;
							do
							{
								// Only children named LogRecord become records; any other child is
								// skipped.
								if (el.ChildNodes[i].NodeName == "LogRecord")
								{
									auth = new AuthLogRecord();
									auth.LoadFromXML(el.ChildNodes[i]);
									FAuthLog.Add(auth);
								}
								i++;
							} while (i != tempLoopVar_i);
						}
					}
				}
				catch (System.Exception)
				{
					// Any exception from the inner block, whether a text parse failure or the
					// coded errors above, is rethrown as this single coded error.
					ValueUtilities.ThrowWithCode(1048580, "Invalid authentication state value");
				}
			}
			finally
			{
				object tempRefParam = d;
				ValueUtilities.DisposeAndNull(ref tempRefParam);
				d = (SBXMLCore.TElXMLDOMDocument)tempRefParam;
			}
		}

		/// <summary>
		/// EndTime and AuthToken stay empty and the result stays -1 until SetLastResult completes
		/// this entry.
		/// </summary>
		public void AddRecord(string method, string pars, string data)
		{
			AuthLogRecord record = new AuthLogRecord();
			record.StartTime = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeUtcNow());
			record.AuthMethod = method;
			record.AuthMethodPars = pars;
			record.AuthMethodData = data;
			FAuthLog.Add(record);
		}

		public void SetLastResult(string token, int result)
		{
			// With an empty log the call does nothing, so it only ever affects the newest record.
			if (FAuthLog.Count > 0)
			{
				AuthLogRecord record = FAuthLog[FAuthLog.Count - 1] as AuthLogRecord;
				record.EndTime = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeUtcNow());
				// For the password method the token is passed through TElUniversalUser's Password
				// property and whatever its getter returns is stored; every other method stores
				// the token Base64-encoded.
				if (record.AuthMethod == AuthMethodNames.PasswordMethod)
				{
					SBUsers.TElUniversalUser u = new SBUsers.TElUniversalUser();
					try
					{
						u.Password = token;
						record.AuthToken = u.Password;
					}
					finally
					{
						object tempRefParam = u;
						ValueUtilities.DisposeAndNull(ref tempRefParam);
						u = (SBUsers.TElUniversalUser)tempRefParam;
					}
				}
				else
				{
					record.AuthToken = SBEncoding.__Global.Base64EncodeString(token, true);
				}
				record.AuthResult = result;
			}
		}

		// Contains the authenticated user ID.
		public string UserId
		{
			get
			{
				return UserIdValue;
			}
		}

		public string AuthTime
		{
			get
			{
				return AuthTimeValue;
			}
		}

		public string AuthMethods
		{
			get
			{
				return AuthMethodsValue;
			}
			set
			{
				AuthMethodsValue = value;
			}
		}

		public string AuthMethodData
		{
			get
			{
				return AuthMethodDataValue;
			}
			set
			{
				AuthMethodDataValue = value;
			}
		}

		/// <summary>
		/// Only the log is serialized here; the user id, time and method fields appear only in
		/// ToXml.
		/// </summary>
		public string StateXml
		{
			get
			{
				return BuildAuthLogXml();
			}
		}

	}

}
