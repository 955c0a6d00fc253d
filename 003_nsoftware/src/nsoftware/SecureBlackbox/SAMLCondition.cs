/*
 * Models a SAML condition as a kind code plus one text value and converts it to and from the
 * SBXMLSAMLCore condition elements. SAMLCondition is the public wrapper: its properties forward to
 * the Core.NativeCondition it holds and rethrow library errors as SecureBlackboxException. As set
 * by AssignNative, NativeCondition uses kind 0 for an audience restriction, 1 for one-time use and
 * 2 for a proxy restriction. Its value packs the element's audiences, and for a proxy restriction
 * the count, into lines joined with CRLF. AssignNative fills the fields from an element, and
 * ExportNative builds a new element from them.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

/*
 * SAML condition.
 */
public class SAMLCondition : ICloneable, IDisposable, Core.IDesignerProperties  {
	/// <summary>
	/// Set by the constructors and set to null by Dispose; Unwrap returns this same object.
	/// </summary>
	private Core.NativeCondition obj;

	public SAMLCondition()  {
		this.obj = new Core.NativeCondition();
	}

	internal SAMLCondition(Core.NativeCondition obj)  {
		this.obj = obj;
	}

	internal Core.NativeCondition Unwrap()  {
		return this.obj;
	}
/*
Contents of this condition.
*/
[DefaultValue("")]
public string Condition {
  get {
  	try {
    		return obj.GetValue();
  	}
  	catch(Core.SecureBlackboxErrorBase _e) {
  			// Library errors are rethrown as the public exception type, and other exceptions pass
  			// through unchanged.
  			throw new SecureBlackboxException(_e);
  	}
  }

  set {
    try {
    		obj.SetValue(value);
  	}
  	catch(Core.SecureBlackboxErrorBase _e) {
  			throw new SecureBlackboxException(_e);
  	}
  }
}

/*
Type of condition.
*/
[DefaultValue(SAMLConditionTypes.csctAudienceRestriction)]
public SAMLConditionTypes ConditionType {
  get {
  	try {
    		// The stored int is cast to the enum without a range check, so any code set through
    		// SetKind is returned as it is.
    		return (SAMLConditionTypes) obj.GetKind();
  	}
  	catch(Core.SecureBlackboxErrorBase _e) {
  			throw new SecureBlackboxException(_e);
  	}
  }

  set {
    try {
    		obj.SetKind((int) value);
  	}
  	catch(Core.SecureBlackboxErrorBase _e) {
  			throw new SecureBlackboxException(_e);
  	}
  }
}

public void Dispose() {
	// Disposes the native object once; a second call finds obj null and only sets it to null
	// again.
	if (this.obj != null)
		if (this.obj is Core.CloneableItem)
			((Core.CloneableItem)this.obj).Dispose();
	this.obj = null;
}

public object Clone() {
	// Wraps whatever the native object's CloneObject returns, cast to NativeCondition.
	return new SAMLCondition((Core.NativeCondition)this.obj.CloneObject());
}
	[EditorBrowsable(EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() {
		if (this.obj is Core.IDesignerProperties)
			return ((Core.IDesignerProperties)(this.obj)).GetDescriptiveProps();
		// Falls back to an empty array when the native object does not implement the designer
		// interface.
		return new string[0];
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool GetShouldSerialize() {
		// Returns false when the native object does not implement the designer interface.
		return this.obj is Core.IDesignerProperties && ((Core.IDesignerProperties)(this.obj)).GetShouldSerialize();
	}
}
}

namespace Core {
    using System;

    /// <summary>
    /// Holds a condition as a kind code and a text value; the text layout depends on the kind, as
    /// written by AssignNative and read by ExportNative.
    /// </summary>
    public class NativeCondition : CloneableItem {
        protected internal int ConditionKind;
        protected internal string ConditionValue;
        public override CloneableItem NewInstance() {
            CloneableItem obj = new NativeCondition();
            return obj;
        }
        public override void CopyFrom(CloneableItem source) {
            if (!((object) source is NativeCondition))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            // Copies through the Kind and Value properties, which return the source's fields
            // unchanged.
            ConditionKind = ((object) source as NativeCondition).Kind;
            ConditionValue = ((object) source as NativeCondition).Value;
        }

        public void AssignNative(SBXMLSAMLCore.TElSAMLConditionAbstractType Source) {
        	NativeCondition me = this;
            if (!((object) Source is SBXMLSAMLCore.TElSAMLConditionAbstractType))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }
            // Clears the old kind and value, so the appending below starts from an empty string
            // and an unrecognized element type leaves kind 0 with an empty value.
            me.Reset();
            int i;
            SBXMLSAMLCore.TElSAMLAudienceElement Aud;
            int last;
            if ((object)Source is SBXMLSAMLCore.TElSAMLAudienceRestrictionElement) 
            {
                ConditionKind = 0;
                // The do-while visits indexes 0 to AudienceCount-1 only when there is at least one
                // audience; last is raised by one to act as the stop value.
                last = ((object) Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1;
                i = 0;
                if (i <= last) {
                    last++;
                    do {
                        Aud = ((object) Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[i];
                        // Audiences are joined by CRLF with nothing after the last one, so
                        // audiences a and b give "a\r\nb".
                        ConditionValue += Aud.Value;
                        if (i < ((object) Source as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AudienceCount - 1)
                            ConditionValue += "\r\n";
                        i++;
                    } while (!(i == last));
                }
            }
            else  if ((object)Source is SBXMLSAMLCore.TElSAMLOneTimeUseElement)
                ConditionKind = 1;
            else  if ((object)Source is SBXMLSAMLCore.TElSAMLProxyRestrictionElement)
            {
                ConditionKind = 2;
                // The proxy count goes on the first line and each audience follows on its own
                // line, so count 2 with audience a gives "2\r\na"; with no audiences the value is
                // just the count.
                ConditionValue = ValueUtilities.IntToString(((object) Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count);
                last = ((object) Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AudienceCount - 1;
                i = 0;
                if (i <= last) {
                    last++;
                    do {
                        Aud = ((object) Source as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[i];
                        ConditionValue += "\r\n" + Aud.Value;
                        i++;
                    } while (!(i == last));
                }
            }
        }

        /// <summary>
        /// Builds a new element from the kind and value, reversing the layout AssignNative writes;
        /// a kind other than 0, 1 or 2 returns null.
        /// </summary>
        public SBXMLSAMLCore.TElSAMLConditionAbstractType ExportNative() {
            string[] strs;
            int i, n;
            SBXMLSAMLCore.TElSAMLConditionAbstractType Res = null;
            if (ConditionKind == 0) 
            {
                Res = new SBXMLSAMLCore.TElSAMLAudienceRestrictionElement();
                // Each line returned by SplitLines becomes one audience, added in order.
                strs = SamlBindingConverters.SplitLines(ConditionValue);
                if (strs != null) {
                    for(n=0; n<strs.Length; n++) {
                        i = ((object) Res as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement).AddAudience();
                        ((object) Res as SBXMLSAMLCore.TElSAMLAudienceRestrictionElement)[i].Value = strs[n];
                    }
                }
            }
            else  if (ConditionKind == 1)
                Res = new SBXMLSAMLCore.TElSAMLOneTimeUseElement();
            else  if (ConditionKind == 2) 
            {
                Res = new SBXMLSAMLCore.TElSAMLProxyRestrictionElement();
                strs = SamlBindingConverters.SplitLines(ConditionValue);
                // The first line is parsed as the count, with 0 when it does not parse, and each
                // later line becomes an audience; when there are no lines, neither the count nor
                // any audience is set.
                if ( (strs!=null ? strs.Length : 0) > 0) {
                    ((object) Res as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).Count = (int)ValueUtilities.ParseLongOrDefault(strs[0],0);
                    for(n=1; n<(strs != null ? strs.Length : 0); n++) {
                        i = ((object) Res as SBXMLSAMLCore.TElSAMLProxyRestrictionElement).AddAudience();
                        ((object) Res as SBXMLSAMLCore.TElSAMLProxyRestrictionElement)[i].Value = strs[n];
                    }
                }
            }
            return Res;
        }

        /// <summary>
        /// Kind 0 and an empty value; the constructor calls this, so a new condition starts in this
        /// state.
        /// </summary>
        public void Reset() {
            ConditionKind = 0;
            ConditionValue = "";
        }

        public int GetKind() {
            int result = ConditionKind;
            return result;
        }
        public void SetKind(int value) {
            ConditionKind = value;
        }
        public string GetValue() {
            string result = ConditionValue;
            return result;
        }
        public void SetValue(string value) {
            ConditionValue = value;
        }

        public NativeCondition() : base()  {
            NativeCondition me = this;
            me.Reset();
        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        /// <summary>
        /// Property forms of GetKind/SetKind and GetValue/SetValue, with no checks.
        /// </summary>
        public int Kind
        {
            get
            {
                NativeCondition me = this;
            	return me.GetKind();
            }
            set
            {
                NativeCondition me = this;
            	me.SetKind(value);
            }

        }

        public string Value
        {
            get
            {
                NativeCondition me = this;
            	return me.GetValue();
            }
            set
            {
                NativeCondition me = this;
            	me.SetValue(value);
            }

        }

    }

}
