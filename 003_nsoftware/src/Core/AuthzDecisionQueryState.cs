/*
 * Keeps the resource and action list of a SAML authorization decision query as two strings and
 * converts them to and from a native TElSAMLAuthzDecisionQueryElement. AssignNative turns each
 * native action into a line of the form Namespace=...;Value=... and joins the lines with CRLF.
 * ExportNative splits those lines and parses each back into an action, rejecting any line that
 * does not have that two-part shape. The constructor calls ResetFields, which empties both
 * strings.
 */
using System;
using Core;
namespace Core
{
	public class AuthzDecisionQueryState : CloneableItem 
	{ 
		/// <summary>
		/// One action per CRLF-separated line, for example Namespace=urn:x;Value=Read.
		/// </summary>
		protected internal string RawActions;
		protected internal string RawResource;
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new AuthzDecisionQueryState();
            return result;
      	}

        public void ResetFields()
		{
			RawActions = "";
            RawResource = "";
        }
		
        public override void CopyFrom(CloneableItem source)
		{
			if(!(source is AuthzDecisionQueryState)) 
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
            RawActions = ((AuthzDecisionQueryState)source).Actions;
            RawResource = ((AuthzDecisionQueryState)source).Resource;
        }
        /// <summary>
        /// Rebuilds both fields from Source. A null Source fails the type test, since the parameter
        /// already has the tested type.
        /// </summary>
        public void AssignNative(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement Source)
        {
            if(!(Source is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            RawActions = "";
            RawResource = Source.Resource;
			int i, ubound;
            SBXMLSAMLCore.TElSAMLActionElement cur;
			ubound = Source.ActionCount - 1;
			for(i = 0; i <= ubound; i++) 
			{
				cur = Source[i];
                // Keys are written with this capitalisation, but ExportNative compares them
                // without regard to case, so lines written here parse back.
                RawActions += "Namespace=" + cur._Namespace + ";Value=" + cur.Value;
                if (i < Source.ActionCount - 1)
                {
                    RawActions += "\r\n";
                }
            }
        }
        
        /// <summary>
        /// Replaces Dest's resource and actions with those parsed from the fields. Each line must
        /// split at ';' into exactly two parts, and each part must split at '=' into a key and a
        /// value. Keys must be namespace or value, in any case and either order; anything else
        /// raises error 1048580. If both parts use the same key, the second assignment wins and the
        /// other property is left unset.
        /// </summary>
        public void ExportNative(SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement Dest)
        {
        	Dest.Resource = RawResource;
            int i, newIndex;
            string[] saValues = SamlBindingConverters.SplitLines(RawActions);
            // Existing actions are cleared before parsing, so a failure partway through leaves
            // Dest with only the actions from the lines before the bad one.
            Dest.ClearActions();
            if(saValues != null)
            {
                for(i = 0; i < saValues.Length; i++)
                {
                    // The action is added before parsing so that its fields can be set by index.
                    newIndex = Dest.AddAction();
                    try
                    {
                        string[] pairs =  ValueUtilities.SplitByChar(saValues[i],';',true);
                        if((pairs != null? pairs.Length : 0) != 2) 
						{
                            throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                        }
                        string[] singlePair =  ValueUtilities.SplitByChar(pairs[0],'=',true);
                        if((singlePair != null? singlePair.Length : 0) != 2) 
						{
                            throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                        }
						else if(SBStrUtils.__Global.StringEquals("namespace",SBStrUtils.__Global.StringToLower(singlePair[0]))) 
						{
							Dest[newIndex]._Namespace = singlePair[1];
						}
						else if(SBStrUtils.__Global.StringEquals("value",SBStrUtils.__Global.StringToLower(singlePair[0]))) 
						{
							Dest[newIndex].Value = singlePair[1];
						}
						else 
						{
							throw new SecureBlackboxErrorBase(1048580, "Invalid value");
						}
						singlePair = ValueUtilities.SplitByChar(pairs[1],'=',true);
						if((singlePair != null? singlePair.Length : 0) != 2) 
						{
							throw new SecureBlackboxErrorBase(1048580, "Invalid value");
						}
						else if(SBStrUtils.__Global.StringEquals("namespace",SBStrUtils.__Global.StringToLower(singlePair[0]))) 
						{
							Dest[newIndex]._Namespace = singlePair[1];
						}
						else if(SBStrUtils.__Global.StringEquals("value",SBStrUtils.__Global.StringToLower(singlePair[0]))) 
						{
							Dest[newIndex].Value = singlePair[1];
						}
						else 
						{
							throw new SecureBlackboxErrorBase(1048580, "Invalid value");
						}
                    }
                    catch (Exception)
                    {
                        // The half-built action is removed before the error is passed on, so Dest
                        // keeps no partly filled action from the failing line.
                        Dest.RemoveAction(newIndex);
                        throw;
                    }
                }
            }
        }
		
		public string GetActions()
		{
			string result = RawActions;
            return result;
      	}

		public void SetActions(string value)
		{
			RawActions = value;
      	}

		public string GetResource()
		{
			string result = RawResource;
            return result;
      	}

		public void SetResource(string value)
		{
			RawResource = value;
      	}
    	
        /// <summary>
        /// Starts with an empty resource and no actions.
        /// </summary>
        public AuthzDecisionQueryState()
		{
			ResetFields();
      	}
      	
		public override void DisposeManaged()
		{
			base.DisposeManaged();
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
