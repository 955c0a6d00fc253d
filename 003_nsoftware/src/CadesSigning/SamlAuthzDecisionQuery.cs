/*
 * Keeps the resource and actions of a SAML AuthzDecisionQuery as text and converts them to and
 * from a native TElSAMLAuthzDecisionQueryElement. AssignNative writes each action as a line
 * "Namespace=<ns>;Value=<value>" ended by CRLF. ExportNative parses such lines back into actions,
 * so text built by AssignNative can be exported unchanged. CopyFrom copies both values from
 * another instance.
 */
using System;

namespace CadesSigning
{
	public  class SamlAuthzDecisionQuery : SettingsItem
	{
			
		protected internal string RawActions;
		
		protected internal string RawResource;
		
		public override CadesSigning.SettingsItem CreateEmpty()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.SamlAuthzDecisionQuery();
			return result;
		}
		
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is CadesSigning.SamlAuthzDecisionQuery))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawActions = ((CadesSigning.SamlAuthzDecisionQuery)(((SettingsItem)(source)))).Actions;
			this.RawResource = ((CadesSigning.SamlAuthzDecisionQuery)(((SettingsItem)(source)))).Resource;
		}
		
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement Source)
		{
			if (!(Source is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawActions = "";
			this.RawResource = Source.Resource;
			int i = 0;
			SBXMLSAMLCore.TElSAMLActionElement action = default(SBXMLSAMLCore.TElSAMLActionElement);
			int last = default(int);
			last = Source.ActionCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;

				do
				{
					action = Source[i];
					// For example, an action with namespace "urn:x" and value "read" adds the line
					// "Namespace=urn:x;Value=read\r\n".
					this.RawActions = (this.RawActions + "Namespace=" + action._Namespace + ";Value=" + action.Value + "\r\n");
					i++;
				}
				while (!(i == last));
			}
		}
		
		public void ExportNative(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement Dest)
		{
			int i = 0;
			int index = 0;
			Dest.Resource = this.RawResource;
			// Actions are appended to any that Dest already holds, and a null result from
			// SplitLines adds none.
			string[] lines = BindingConverter.SplitLines(this.RawActions);
			if ((lines != null))
			{
				for (i = 0; (i < lines.Length); i++)
				{
					// The action is added before its line is parsed, so the catch below can remove
					// it again.
					index = Dest.AddAction();
					try
					{
						// A line must split into exactly two parts on ';', and each part into
						// exactly two pieces on '='; otherwise BlackboxException 1048580 is
						// thrown.
						string[] parts = CadesSigning.ErrorUtils.SplitString(lines[i], ';', true);
						if ((((parts != null ? ((Array)(parts)).Length : 0) != 2)))
						{
							throw new BlackboxException(1048580, "Invalid value");
						}
						string[] pair = CadesSigning.ErrorUtils.SplitString(parts[0], '=', true);
						if ((((pair != null ? ((Array)(pair)).Length : 0) != 2)))
						{
							throw new BlackboxException(1048580, "Invalid value");
						}

						// Keys are matched after lowering their case and may come in either order.
						// If both parts name the same key, the second overwrites the first and the
						// other property is not set here.
						if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
							Dest[index]._Namespace = pair[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							Dest[index].Value = pair[1];
						else
							throw new BlackboxException(1048580, "Invalid value");

						pair = CadesSigning.ErrorUtils.SplitString(parts[1], '=', true);
						if ((((pair != null ? ((Array)(pair)).Length : 0) != 2)))
						{
							throw new BlackboxException(1048580, "Invalid value");
						}

						if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
							Dest[index]._Namespace = pair[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							Dest[index].Value = pair[1];
						else
							throw new BlackboxException(1048580, "Invalid value");

					}
					catch (System.Exception)
					{
						// Only the action for the failing line is removed before rethrowing, so
						// actions added for earlier lines stay in Dest.
						Dest.RemoveAction(index);
						throw;
					}
				}
			}
		}

		public string GetActions()
		{
			string result = default(string);
			result = this.RawActions;
			return result;
		}

		public void SetActions(string value)
		{
			this.RawActions = value;
		}

		public string GetResource()
		{
			string result = default(string);
			result = this.RawResource;
			return result;
		}

		public void SetResource(string value)
		{
			this.RawResource = value;
		}

		public SamlAuthzDecisionQuery() : base()
		{
			this.RawActions = "";
			this.RawResource = "";
		}

		/// <summary>
		/// Clears an object's data and releases all resources allocated by it.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		public string Actions
		{
			get
			{
				return this.GetActions();
			}

			set
			{
				this.SetActions(value);
			}
		}

		public string Resource
		{
			get
			{
				return this.GetResource();
			}

			set
			{
				this.SetResource(value);
			}
		}
	}
}
