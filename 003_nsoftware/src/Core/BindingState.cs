/*
 * Stores the settings and results of a SAML binding: relay state, URL, message body, encoding,
 * POST mode and form template, signature options, and the signature validation result. The class
 * is a field holder with Get/Set pairs and matching properties, and it is copied through
 * NewInstance and CopyFrom. Nothing here encodes, signs or checks signatures; the fields only
 * carry values between callers.
 */
using System.Text;
using Core;
namespace Core
{
	public class BindingState : CloneableItem 
	{
		protected internal string RawRelayState;
		protected internal string RawFormTemplate;
		/// <summary>
		/// Numeric code that SAMLBinding exposes as SAMLPOSTBindingModes; the constructor leaves it
		/// at the int default 0.
		/// </summary>
		protected internal int RawPostMode;
		protected internal string RawBody;
		protected internal string RawUrl;
		protected internal string RawEncoding;
		protected internal string RawSignatureAlgorithm;
		protected internal bool RawSigned;
		protected internal bool RawVerifySignatures;
		protected internal bool RawForceSign;
		/// <summary>
		/// Numeric code that SAMLBinding exposes as SAMLBindingTypes; 0 after construction or
		/// ResetFields.
		/// </summary>
		protected internal int RawBindingType;
		/// <summary>
		/// 1 after construction or reset. It has no public property in this class, only
		/// Get/SetValidationResult.
		/// </summary>
		protected internal int RawValidationResult;
		public override CloneableItem NewInstance()
		{
			CloneableItem result = new BindingState();
            return result;
      	}
		
		/// <summary>
		/// Copies all twelve fields. ValidationResult is read with GetValidationResult because this
		/// class declares no property for it.
		/// </summary>
		public override void CopyFrom(CloneableItem source)
		{
			if(!(source is BindingState)) 
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
            RawRelayState = ((BindingState)source).RelayState;
            RawFormTemplate = ((BindingState)source).FormTemplate;
            RawPostMode = ((BindingState)source).PostMode;
            RawBody = ((BindingState)source).Body;
            RawUrl = ((BindingState)source).Url;
            RawEncoding = ((BindingState)source).Encoding;
        	RawSignatureAlgorithm = ((BindingState)source).SignatureAlgorithm;
            RawSigned = ((BindingState)source).Signed;
          	RawVerifySignatures = ((BindingState)source).VerifySignatures;
            RawForceSign = ((BindingState)source).ForceSign;
          	RawBindingType = ((BindingState)source).BindingType;
          	RawValidationResult = ((BindingState)source).GetValidationResult();
        }
        
        /// <summary>
        /// Resets eight fields. FormTemplate, PostMode, VerifySignatures and ForceSign keep their
        /// current values, and the constructor does not call this method.
        /// </summary>
        public void ResetFields()
		{
			RawRelayState = "";
            RawUrl = "";
            RawBody = "";
            RawEncoding = "";
            RawSignatureAlgorithm = "";
            RawSigned = false;
            RawBindingType = 0;
            RawValidationResult = 1;
        }

		public string GetRelayState()
		{
			string result = RawRelayState;
			return result;
      	}
      
		public void SetRelayState(string value)
		{
			RawRelayState = value;
      	}
      
		public string GetFormTemplate()
		{
			string result = RawFormTemplate;
			return result;
      	}
      
		public void SetFormTemplate(string value)
		{
			RawFormTemplate = value;
      	}
      
		public int GetPostMode()
		{
			int result = RawPostMode;
			return result;
      	}
      
		public void SetPostMode(int value)
		{
			RawPostMode = value;
      	}
      
		public string GetBody()
		{
			string result = RawBody;
			return result;
      	}
      
		public void SetBody(string value)
		{
			RawBody = value;
      	}
      
		public string GetUrl()
		{
			string result = RawUrl;
			return result;
      	}
      
		public void SetUrl(string value)
		{
			RawUrl = value;
      	}
      
		public string GetEncoding()
		{
			string result = RawEncoding;
			return result;
      	}
      
		public void SetEncoding(string value)
		{
			RawEncoding = value;
      	}
      
		public string GetSignatureAlgorithm()
		{
			string result = RawSignatureAlgorithm;
			return result;
      	}
      
		public void SetSignatureAlgorithm(string value)
		{
			RawSignatureAlgorithm = value;
      	}
      
		public bool GetSigned()
		{
			bool result = RawSigned;
			return result;
      	}
      
		public void SetSigned(bool value)
		{
			RawSigned = value;
      	}
      
		public bool GetForceSign()
		{
			bool result = RawForceSign;
			return result;
      	}
      
		public void SetForceSign(bool value)
		{
			RawForceSign = value;
      	}
      
		public bool GetVerifySignatures()
		{
			bool result = RawVerifySignatures;
			return result;
      	}
      
		public void SetVerifySignatures(bool value)
		{
			RawVerifySignatures = value;
      	}
      
		public int GetValidationResult()
		{
			int result = RawValidationResult;
			return result;
      	}
      
		public void SetValidationResult(int value)
		{
			RawValidationResult = value;
      	}
      
		public int GetBindingType()
		{
			int result = RawBindingType;
			return result;
      	}
      
		public void SetBindingType(int value)
		{
			RawBindingType = value;
      	}
      
      	/// <summary>
      	/// Sets the defaults directly rather than through ResetFields, and so also clears
      	/// FormTemplate, VerifySignatures and ForceSign.
      	/// </summary>
      	public BindingState()
	  	{
	  		RawRelayState = "";
            RawFormTemplate = "";
            RawBody = "";
            RawUrl = "";
            RawEncoding = "";
            RawSignatureAlgorithm = "";
            RawSigned = false;
            RawVerifySignatures = false;
            RawForceSign = false;
            RawBindingType = 0;
            RawValidationResult = 1;
      	}
      	
		/// <summary>
		/// The fields are strings, ints and bools only, so only the base cleanup runs.
		/// </summary>
		public override void DisposeManaged()
		{
			base.DisposeManaged();
	    }
	    
	    /// <summary>
	    /// The properties forward to the Get/Set pairs; CopyFrom reads a source object through
	    /// them.
	    /// </summary>
	    public string RelayState 
	    { 
			get
			{
				return this.GetRelayState(); 
			}
			set
			{
				this.SetRelayState(value); 
			}
    	}
	    public string FormTemplate 
	    { 
			get
			{
				return this.GetFormTemplate(); 
			}
			set
			{
				this.SetFormTemplate(value); 
			}
    	}
	    public int PostMode 
	    { 
			get
			{
				return this.GetPostMode(); 
			}
			set
			{
				this.SetPostMode(value); 
			}
    	}
	    public string Body 
	    { 
			get
			{
				return this.GetBody(); 
			}
			set
			{
				this.SetBody(value); 
			}
    	}
	    public string Url 
	    { 
			get
			{
				return this.GetUrl(); 
			}
			set
			{
				this.SetUrl(value); 
			}
    	}
	    public string Encoding 
	    { 
			get
			{
				return this.GetEncoding(); 
			}
			set
			{
				this.SetEncoding(value); 
			}
    	}
	    public string SignatureAlgorithm 
	    { 
			get
			{
				return this.GetSignatureAlgorithm(); 
			}
			set
			{
				this.SetSignatureAlgorithm(value); 
			}
    	}
	    public bool Signed 
	    { 
			get
			{
				return this.GetSigned(); 
			}
			set
			{
				this.SetSigned(value); 
			}
    	}
	    public bool ForceSign 
	    { 
			get
			{
				return this.GetForceSign(); 
			}
			set
			{
				this.SetForceSign(value); 
			}
    	}
	    public bool VerifySignatures 
	    { 
			get
			{
				return this.GetVerifySignatures(); 
			}
			set
			{
				this.SetVerifySignatures(value); 
			}
    	}
	    public int BindingType 
	    { 
			get
			{
				return this.GetBindingType(); 
			}
			set
			{
				this.SetBindingType(value); 
			}
    	}
    }
}
