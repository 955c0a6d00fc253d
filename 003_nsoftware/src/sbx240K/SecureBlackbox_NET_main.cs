/*
 * Registers HTTP and LDAP retriever factories once through a lazily created singleton, holds
 * settings for an external crypto connection, and parses URL query strings into name/value lists.
 * It also joins several concatenated async state documents into one collection document, in JSON
 * or XML, and splits them back. Further routines copy certificates, CRLs and OCSP responses
 * between storage classes and ddH, ddC and dds lists. Instance creates the singleton, and
 * InitClass must then be called for the registrations to happen. LoadAsyncState calls
 * PackAsyncStates first, then picks the state whose request carries the given document ID.
 */
using System;
using System.Collections;
using System.IO;

namespace sbx240K
{
	/// <summary>
	/// Process-wide singleton, held in dff.q by Instance; once its InitClass completes without
	/// throwing, later calls do nothing.
	/// </summary>
	public class NetworkClientsInitializer
	{
		/// <summary>
		/// Set only after Initialize returns without throwing; both checks in InitClass read it, so
		/// once set, later calls turn into no-ops.
		/// </summary>
		private bool FLicensingInitialized;

		/// <summary>
		/// Each registration sits in its own try block, so an exception from one, say the OCSP
		/// factory, still lets the two LDAP registrations run. Nothing is registered when
		/// zi.J().L() returns false, yet InitClass still marks the instance as initialized in that
		/// case.
		/// </summary>
		private void Initialize()
		{
			NetworkClientsInitializer Self = this;
			if (zi.J().L())
			{
				try
				{
					Self.InitializeHTTPCertRetriever();
				}
				catch (Exception _)
				{
				}
				try
				{
					Self.InitializeHTTPCRLRetriever();
				}
				catch (Exception _)
				{
				}
				try
				{
					Self.InitializeHTTPOCSPClient();
				}
				catch (Exception _)
				{
				}
				try
				{
					Self.InitializeLDAPCertRetriever();
				}
				catch (Exception _)
				{
				}
				try
				{
					Self.InitializeLDAPCRLRetriever();
				}
				catch (Exception _)
				{
				}
			}
		}

		public NetworkClientsInitializer()
		{
		}

		/// <summary>
		/// Double-checked: the unlocked test skips the global lock once done, and the second test
		/// under the lock stops two threads that both passed the first from initializing twice. If
		/// Initialize throws, the exception is swallowed, the flag stays false and the next call
		/// tries again.
		/// </summary>
		public void InitClass()
		{
			if ( !this.FLicensingInitialized )
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if ( !this.FLicensingInitialized )
					{
						try
						{
							this.Initialize();
							this.FLicensingInitialized = true;
						}
						catch (Exception _)
						{
						}
					}
				}
				finally
				{
					// Released in finally so the global lock is freed on every path out of the
					// block, including an exception.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		/// <summary>
		/// Lazily creates the shared instance with the same double-checked locking; the object is
		/// registered as a global object right after construction, still under the lock. It does
		/// not call InitClass, so callers do that separately.
		/// </summary>
		public static NetworkClientsInitializer Instance()
		{
			if (dff.q == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (dff.q == null)
					{
						dff.q = new NetworkClientsInitializer();
						SBUtils.__Global.RegisterGlobalObject(dff.q);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return dff.q;
		}

		private void InitializeHTTPCertRetriever() { SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory(); }
		private void InitializeHTTPCRLRetriever() { SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory(); }
		private void InitializeHTTPOCSPClient() { SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory(); }
		private void InitializeLDAPCertRetriever() { SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory(); }
		private void InitializeLDAPCRLRetriever() { SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory(); }
	}

	/// <summary>
	/// Connection settings for an external crypto endpoint. The string-typed Port accessors convert
	/// to and from the int fields through dda helpers, and vS supplies a fresh instance of this
	/// type that YB can copy into, so together they clone one.
	/// </summary>
	[ap("ExternalCrypto", 286, "")]
	public class ExternalCryptoParameters : Qm
	{
        public string FName;
        public string FPassword;
        public int FPort;
        public int SecondaryPort;
        public int Timeout;
        public string TargetAddress;
        public string RSAKeyLengths;
        public bool StrongParamCheck;
        public int JPingFreq;
        public string KMIPDomain;

        public override Qm vS() { return new ExternalCryptoParameters(); }
		public override void YB(Qm _Source)
		{
			// Every setting is copied from the source.
			if (!(_Source is ExternalCryptoParameters)) Qe.Q();
			FName = (_Source as ExternalCryptoParameters).FName;
			FPassword = (_Source as ExternalCryptoParameters).FPassword;
			FPort = (_Source as ExternalCryptoParameters).FPort;
			Timeout = (_Source as ExternalCryptoParameters).Timeout;
			SecondaryPort = (_Source as ExternalCryptoParameters).SecondaryPort;
			TargetAddress = (_Source as ExternalCryptoParameters).TargetAddress;
			RSAKeyLengths = (_Source as ExternalCryptoParameters).RSAKeyLengths;
			StrongParamCheck = (_Source as ExternalCryptoParameters).StrongParamCheck;
			JPingFreq = (_Source as ExternalCryptoParameters).JPingFreq;
			KMIPDomain = (_Source as ExternalCryptoParameters).KMIPDomain;
		}
		
		/// <summary>
		/// Also run by the constructor, so a new instance starts with these values; the 28932 here
		/// must stay equal to the fallback in set_Port.
		/// </summary>
		public  void Clear()
		{
			this.FName = "";
			this.FPassword = "";
			this.FPort = 28932;
			this.SecondaryPort = 32767;
			this.Timeout = 0;
			this.TargetAddress = "";
			this.RSAKeyLengths = "";
			this.StrongParamCheck = false;
			this.JPingFreq = 0;
			this.KMIPDomain = "";
		}
		
		public  string get_Name() { return FName; }
		public  string get_Password() { return FPassword; }
    	public  void set_Name(string __V) {  this.FName = __V;  }
    	public  void set_Password(string __V) {  this.FPassword = __V;  }
		public  string get_Port() { return dda.Ly(FPort); }
    	/// <summary>
    	/// When Qe.W(__V) holds, the port goes back to 28932, the same value Clear sets; otherwise
    	/// the text is converted by dda.LB.
    	/// </summary>
    	public  void set_Port(string __V) { if (Qe.W(__V)) FPort = 28932; else FPort = dda.LB(__V);  }
		public  int get_Timeout() { return Timeout; }
    	public  void set_Timeout(int __V) {  this.Timeout = __V;  }
		public  string get_TargetAddress() { return this.TargetAddress; }
    	public  void set_TargetAddress(string __V) {  this.TargetAddress = __V;  }
		public  string get_RSAKeyLengths() { return this.RSAKeyLengths; }
    	public  void set_RSAKeyLengths(string __V) {  this.RSAKeyLengths = __V;  }
		public  string get_SecondaryPort() { return dda.Lq(SecondaryPort); }
    	/// <summary>
    	/// Unlike set_Port there is no fallback value here: the text always goes through dda.LO.
    	/// </summary>
    	public  void set_SecondaryPort(string __V) {  SecondaryPort = dda.LO(__V);  }
		public  bool get_StrongParamCheck() { return StrongParamCheck; }
    	public  void set_StrongParamCheck(bool __V) {  this.StrongParamCheck = __V;  }
		public  int get_JsonPingFrequency() { return JPingFreq; }
    	public  void set_JsonPingFrequency(int __V) {  this.JPingFreq = __V;  }
		public  string get_KMIPDomain() { return KMIPDomain; }
    	public  void set_KMIPDomain(string __V) {  this.KMIPDomain = __V;  }

        public ExternalCryptoParameters()
		{
			ExternalCryptoParameters Self = this;
			Self.Clear();
		}
		
		public override void vo() { base.vo(); }
		
		/// <summary>
		/// The P-prefixed members only forward to the matching get_ and set_ methods; only
		/// TargetAddress, JsonPingFrequency and KMIPDomain have a P-prefixed setter.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string PName() { ExternalCryptoParameters Self = this;
			return Self.get_Name(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public string PPassword() { ExternalCryptoParameters Self = this;
			return Self.get_Password(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public int PTimeout() { ExternalCryptoParameters Self = this;
			return Self.get_Timeout(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public string PTargetAddress() { ExternalCryptoParameters Self = this;
			return Self.get_TargetAddress(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_PTargetAddress(string __V) { ExternalCryptoParameters Self = this;
			Self.set_TargetAddress(__V); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool PStrongParamCheck() { ExternalCryptoParameters Self = this;
			return Self.get_StrongParamCheck(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public int PJsonPingFrequency() { ExternalCryptoParameters Self = this;
			return Self.get_JsonPingFrequency(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_PJsonPingFrequency(int __V) { ExternalCryptoParameters Self = this;
			Self.set_JsonPingFrequency(__V); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public string PKMIPDomain() { ExternalCryptoParameters Self = this;
			return Self.get_KMIPDomain(); }
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_PKMIPDomain(string __V) { ExternalCryptoParameters Self = this;
			Self.set_KMIPDomain(__V); }
	}

    /// <summary>
    /// Splits a URL into its parts and its query string into parallel name and value lists, where
    /// index i of FParamNames pairs with index i of FParamValues.
    /// </summary>
    public class URLParamsParser : Qf
    {
        protected string FProtocol;
        protected string FUsername;
        protected string FPassword;
        protected string FHost;
        protected int FPort;
        protected string FPath;
        protected string FParameters;
        protected string FAnchor;
        /// <summary>
        /// Kept the same length as FParamValues: Load always adds to both together, and Reset
        /// clears both.
        /// </summary>
        protected SBStringList.TElStringList FParamNames;
        protected SBStringList.TElStringList FParamValues;

        /// <summary>
        /// Called by the constructor and at the start of every Load, so a second Load never keeps
        /// fields or parameters from the first. The lists must exist before this runs, which is why
        /// the constructor creates them first.
        /// </summary>
        protected void Reset()
        {
            FProtocol = "";
            FUsername = "";
            FPassword = "";
            FHost = "";
            FPort = 0;
            FPath = "";
            FParameters = "";
            FAnchor = "";
            FParamNames.Clear();
            FParamValues.Clear();
        }

        public URLParamsParser()
        {
            URLParamsParser Self = this;
            FParamNames = new SBStringList.TElStringList();
            FParamValues = new SBStringList.TElStringList();
            Self.Reset();
        }

        /// <summary>
        /// Each list is handed to Qe.G by reference, and the possibly replaced reference is written
        /// back to the field before base.vo runs.
        /// </summary>
        public override void vo()
        {
            object p;
            p = this.FParamNames;
            Qe.G(ref p);
            this.FParamNames = (SBStringList.TElStringList)p;
            p = this.FParamValues;
            Qe.G(ref p);
            this.FParamValues = (SBStringList.TElStringList)p;
            base.vo();
        }

        /// <summary>
        /// ParseURL fills the fields through ref arguments; the port arrives as a ushort local and
        /// is widened into FPort. The query text then has one leading '?' stripped and is split on
        /// '&amp;'. For "?a=1&amp;b" the names become a and b, and the values 1 and an empty
        /// string.
        /// </summary>
        public void Load(string URLString)
        {
            URLParamsParser Self = this;
            ushort port = 0;
            Self.Reset();
            SBStrUtils.__Global.ParseURL(URLString, true, ref FProtocol, ref FUsername, ref FPassword, ref FHost, ref port, ref FPath, ref FAnchor, ref FParameters);
            FPort = port;
            string Var = FParameters;
            if (SBStrUtils.__Global.StringStartsWith(Var, "?"))
                Var = SBStrUtils.__Global.StringSubstring(Var, 1);

            string[] arrlst = SBStrUtils.__Global.StringSplit(Var, '&', true);
            // A null split result is treated as no parameters.
            int count = arrlst != null ? arrlst.Length : 0;
            for (int i = 0; i < count; i++)
            {
                string n;
                string val;
                // A piece that StringSplitPV cannot split on '=' becomes a name with an empty
                // value, so flags written without '=' are still recorded.
                if (!(SBStrUtils.__Global.StringSplitPV(arrlst[i], out n, out val, '=')))
                {
                    n = arrlst[i];
                    val = "";
                }
                FParamNames.Add(n);
                FParamValues.Add(val);
            }
        }

        /// <summary>
        /// Looks the name up with IndexOf on FParamNames and reads the value at the same index;
        /// when the name is absent, the caller's PrevValue comes back unchanged, so a default can
        /// be passed through. Before any Load the lists are empty and PrevValue is returned.
        /// </summary>
        public string GetURLParam(string ParamName, string PrevValue)
        {
            string Result;
            int Index = FParamNames.IndexOf(ParamName);
            if (Index >= 0)
                Result = FParamValues[Index];
            else
                Result = PrevValue;
            return Result;
        }
    }

    /// <summary>
    /// Converts between a run of concatenated async state documents and a single collection
    /// document. Markers are searched in a lowercased copy, so their case in the input does not
    /// matter, while cutting is done on the original text.
    /// </summary>
    public class AsyncStateUtils
    {
        /// <summary>
        /// Written in lowercase so it can be found in the lowercased copy; its Length also serves
        /// as the width of the wrapper that each JSON state starts with.
        /// </summary>
        private const string JSONStatePrefix = "{\"secureblackboxasyncstate\":";

        /// <summary>
        /// Reverses PackAsyncStates; input without the collection marker is returned as is.
        /// </summary>
        public static string UnpackAsyncStateCollection(string Data, bool JSON)
        {
            string Lower = SBStrUtils.__Global.StringToLower(Data);
            string Result;
            int Index;
            if (JSON)
            {
                if (SBStrUtils.__Global.StringIndexOf(Lower, "\"secureblackboxasyncstatecollection\"") > -1)
                {
                    // Index points at the '{' that opens the States object; removing Index + 1 +
                    // prefix length characters also drops the '[' after the prefix, leaving the
                    // first array element at the front.
                    Index = SBStrUtils.__Global.StringIndexOf(Lower, JSONStatePrefix);
                    Result = SBStrUtils.__Global.StringRemove(Data, 0, Index + 1 + JSONStatePrefix.Length);
                    // The first element is re-wrapped in its own state object; the two
                    // replacements then close each element's wrapper and open the next at every
                    // boundary between elements, whichever case the Type key has.
                    Result = "{\"SecureBlackboxAsyncState\":" + Result;
                    Result = SBStrUtils.__Global.StringReplace(Result, "}},{\"Type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
                    Result = SBStrUtils.__Global.StringReplace(Result, "}},{\"type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
                    // The closing ']' and the three braces of States, the collection object and
                    // the outer object become the single brace that closes the last wrapper,
                    // giving {"SecureBlackboxAsyncState":A}{"SecureBlackboxAsyncState":B}.
                    Result = SBStrUtils.__Global.StringReplace(Result, "]}}}", "}");
                }
                else
                    Result = Data;
            }
            else
            {
                int Start = SBStrUtils.__Global.StringIndexOf(Lower, "<secureblackboxasyncstatecollection>");
                if (Start > -1)
                {
                    Index = SBStrUtils.__Global.StringIndexOf(Lower, "<secureblackboxasyncstate>");
                    // Removes from the collection tag up to the start of the first state tag, so
                    // the first state tag is kept whole.
                    Result = SBStrUtils.__Global.StringRemove(Data, Start, Index - Start);
                    // Lowercased again because the removal shifted every position after Start.
                    Lower = SBStrUtils.__Global.StringToLower(Result);
                    Index = SBStrUtils.__Global.StringIndexOf(Lower, "</states>");
                    // Truncates from the start of "</states>", so nothing of that tag is left
                    // at the end of the result.
                    Result = SBStrUtils.__Global.StringRemove(Result, Index);
                }
                else
                    Result = Data;
            }
            return Result;
        }

        /// <summary>
        /// Wraps two or more concatenated states into one collection; a single state, or data
        /// already holding a collection, is returned unchanged.
        /// </summary>
        public static string PackAsyncStates(string Data, bool JSON)
        {
            string Lower = SBStrUtils.__Global.StringToLower(Data);
            int Index;
            string Result;
            if (JSON)
            {
                // "}{" is where one JSON state ends and the next begins, so the states must follow
                // each other with no whitespace between them.
                Index = SBStrUtils.__Global.StringIndexOf(Data, "}{");
                if (SBStrUtils.__Global.StringIndexOf(Lower, "\"secureblackboxasyncstatecollection\"") == -1 && Index > -1)
                {
                    string Rest = Data;
                    Result = "{\"SecureBlackboxAsyncStateCollection\":{\"Type\":\"StateCollection.Generic\",\"UserData\":\"\",\"States\":{\"SecureBlackboxAsyncState\":[";
                    do
                    {
                        // Each pass takes the text after the wrapper prefix up to, but not
                        // including, the brace at Index that closes that wrapper, and adds a
                        // comma. It then drops everything through that brace, so Rest starts at
                        // the next state. For
                        // {"SecureBlackboxAsyncState":A}{"SecureBlackboxAsyncState":B}, the first
                        // pass appends "A," and Rest becomes the B state.
                        Result = Result + SBStrUtils.__Global.StringSubstring(Rest, JSONStatePrefix.Length, Index + 1 - JSONStatePrefix.Length - 1) + ",";
                        Rest = SBStrUtils.__Global.StringRemove(Rest, 0, Index + 1);
                        Index = SBStrUtils.__Global.StringIndexOf(Rest, "}{");
                    } while (Index != -1);
                    // The last state has no following "}{", so it is taken to the end and its
                    // wrapper's closing brace is cut from the result; "]}}}" then closes the
                    // array, States, the collection object and the outer object.
                    Result = Result + SBStrUtils.__Global.StringSubstring(Rest, JSONStatePrefix.Length);
                    Result = SBStrUtils.__Global.StringRemove(Result, Result.Length - 1);
                    Result += "]}}}";
                }
                else
                    Result = Data;
            }
            else
            {
                Index = SBStrUtils.__Global.StringIndexOf(Lower, "<secureblackboxasyncstate>");
                // Searching again from Index + 1 finds a second state tag only if there are at
                // least two; when no tag exists, Index is -1, the search starts at 0 and also
                // fails.
                if (SBStrUtils.__Global.StringIndexOf(Lower, "<secureblackboxasyncstatecollection>") == -1 && SBStrUtils.__Global.StringIndexOf(Lower, "<secureblackboxasyncstate>", Index + 1) > -1)
                {
                    Result = Data;
                    int DeclStart = SBStrUtils.__Global.StringIndexOf(Result, "<?xml ");
                    Index = SBStrUtils.__Global.StringIndexOf(Result, "?>");
                    // Every XML declaration, from "<?xml " through the first "?>", is removed so
                    // none ends up inside the wrapper element; the loop stops once either marker
                    // is missing.
                    while (DeclStart > -1 && Index > -1)
                    {
                        Result = SBStrUtils.__Global.StringRemove(Result, DeclStart, Index - DeclStart + 2);
                        DeclStart = SBStrUtils.__Global.StringIndexOf(Result, "<?xml ");
                        Index = SBStrUtils.__Global.StringIndexOf(Result, "?>");
                    }
                    Result = "<SecureBlackboxAsyncStateCollection><Type>StateCollection.Generic</Type><UserData></UserData><States>" + Result + "</States></SecureBlackboxAsyncStateCollection>";
                }
                else
                    Result = Data;
            }
            return Result;
        }

        /// <summary>
        /// Packs the input first, so several concatenated states become a collection, while a
        /// single state is loaded directly. For a collection, DocumentID selects the state whose
        /// response message answers a request with that ID.
        /// </summary>
        public static SBDC.TElDCAsyncState LoadAsyncState(string Data, string DocumentID, bool JSON)
        {
            string Packed = PackAsyncStates(Data, JSON);
            bool IsCollection = SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToLower(Packed), "secureblackboxasyncstatecollection") > -1;
            MemoryStream Stream = new MemoryStream();
            SBDC.TElDCAsyncState Result = null;
            object _Base;
            try
            {
                byte[] Bytes = SBStrUtils.__Global.StrToUTF8(Packed);
                Stream.Write(Bytes, 0, Bytes != null ? Bytes.Length : 0);
                // Rewound after writing so that LoadFromStream reads from the first byte.
                Stream.Position = 0;
                if (IsCollection)
                {
                    // A collection cannot be narrowed to one state without an ID, so an empty one
                    // is passed to Qe.y with a message before anything is loaded.
                    if (SBStrUtils.__Global.StringIsEmpty(DocumentID))
                        Qe.y(28311578, "Async document ID is empty");
                    SBDC.TElDCAsyncStateCollection States = new SBDC.TElDCAsyncStateCollection(true);
                    try
                    {
                        if (JSON)
                            States.LoadFromStream(Stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            States.LoadFromStream(Stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                        Result = null;
                        // The first state whose response wraps an operation request with an equal
                        // DocumentID wins; states lacking a response, or whose original message is
                        // not a request, are skipped.
                        for (int i = 0; i < States.Count; i++)
                        {
                            SBDC.TElDCBaseMessage Response = States[i].FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
                            if (Response != null && Response.OriginalMessage is SBDC.TElDCOperationRequestMessage)
                            {
                                SBDC.TElDCOperationRequestMessage Request = Response.OriginalMessage as SBDC.TElDCOperationRequestMessage;
                                if (SBStrUtils.__Global.StringEquals(Request.DocumentID, DocumentID))
                                {
                                    // A Clone is returned rather than the collection's own item,
                                    // since the collection is handed to Qe.G in the finally block
                                    // below.
                                    Result = States[i].Clone();
                                    break;
                                }
                            }
                        }
                        // No match leaves Result null, which goes to Qe.y as an invalid document
                        // ID.
                        if (Result == null)
                            Qe.y(28311579, "Invalid async document ID");
                    }
                    finally
                    {
                        _Base = States;
                        Qe.G(ref _Base);
                        States = (SBDC.TElDCAsyncStateCollection)_Base;
                    }
                }
                else
                {
                    Result = new SBDC.TElDCAsyncState();
                    if (JSON)
                        Result.LoadFromStream(Stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                    else
                        Result.LoadFromStream(Stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                }
            }
            finally
            {
                _Base = Stream;
                Qe.G(ref _Base);
                Stream = (MemoryStream)_Base;
            }
            return Result;
        }

        public AsyncStateUtils()
        {
        }
    }

    /// <summary>
    /// In every routine here, ClearDest empties the destination before the source is checked, so a
    /// source failing zs.dB still leaves an emptied destination.
    /// </summary>
    public class CertificateListUtils
    {
        /// <summary>
        /// An entry already in Dest counts as a duplicate only if the key rule also holds. Example:
        /// Dest holds X without a private key, Cert is X with one, and CopyPrivateKeys and
        /// CheckIfExists are true, so X is added a second time.
        /// </summary>
        public static void AddCertificate(SBX509.TElX509Certificate Cert, ddH Dest, bool ClearDest, bool CopyPrivateKeys, bool CheckIfExists)
        {
            if (ClearDest)
                Dest.Clear();

            if (!zs.dB(Cert) || Cert.CertificateSize == 0)
                return;

            if (CheckIfExists)
            {
                for (int i = 0; i < Dest.get_Count(); i++)
                    if (Cert.SameCertificate(Dest.A(i).fL()) && (!CopyPrivateKeys || !Cert.PrivateKeyExists || Dest.A(i).fL().PrivateKeyExists))
                        return;
            }

            ddf E;
            E = new ddf();
            try
            {
                // If filling the new entry fails, the entry goes to Qe.G and the exception is
                // rethrown, so Dest.df is never reached with a half-filled entry.
                E.W(Cert, CopyPrivateKeys);
            } catch (Exception E_)
            {
                object _Base = E;
                Qe.G(ref _Base);
                E = (ddf)_Base;
                throw;
            }
            Dest.df(E);
        }

		/// <summary>
		/// Defaults to copying private keys and skipping the duplicate check.
		/// </summary>
		public static void CopyCertificates(ddH Source, SBCustomCertStorage.TElCustomCertStorage Dest, bool ClearDest)
		{
			CertificateListUtils.CopyCertificates(Source, Dest, ClearDest, true, false);
		}
		
		public static void CopyCertificates(ddH Source, SBCustomCertStorage.TElCustomCertStorage Dest, bool ClearDest, bool CopyPrivateKeys)
		{
			CertificateListUtils.CopyCertificates(Source, Dest, ClearDest, CopyPrivateKeys, false);
		}

		public static void CopyCertificates(ddH Source, SBCustomCertStorage.TElCustomCertStorage Dest, bool ClearDest, bool CopyPrivateKeys, bool CheckIfExists)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			for (int i = 0; i < Source.get_Count(); i++)
			{
				SBX509Ex.TElX509CertificateEx Cert = Source.A(i).fL();
				// Entries failing zs.dB, or with a size of zero or less, are skipped.
				if (!zs.dB(Cert) || Cert.CertificateSize <= 0)
					continue;

				if (CheckIfExists)
				{
					bool _found = false;
					for (int j = 0; j < Dest.Count; j++)
					{
						SBX509.TElX509Certificate DestCert = Dest[j];
						if (Cert.SameCertificate(DestCert) && (!CopyPrivateKeys || !Cert.PrivateKeyExists || DestCert.PrivateKeyExists))
						{
							_found = true;
							break;
						}
					}
					if (_found) continue;
				}

				Dest.Add(Cert, CopyPrivateKeys);
			}
		}

		/// <summary>
		/// Same defaults as the other short overload: keys copied, no duplicate check.
		/// </summary>
		public static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage Source, ddH Dest, bool ClearDest)
		{
			CertificateListUtils.CopyCertificates(Source, Dest, ClearDest, true, false);
		}

        public static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage Source, ddH Dest, bool ClearDest, bool CopyPrivateKeys, bool CheckIfExists)
        {
            if (ClearDest)
                Dest.Clear();

            if (!zs.dB(Source))
                return;

            for (int i = 0; i < Source.Count; i++)
            {
                SBX509.TElX509Certificate Cert = Source[i];
                // Only a zero CertificateSize is skipped here; unlike the opposite direction, each
                // certificate is not tested with zs.dB.
                if (Cert.CertificateSize == 0)
                    continue;

                if (CheckIfExists)
                {
                    bool _found = false;
                    for (int j = 0; j < Dest.get_Count(); j++)
                    {
                        SBX509.TElX509Certificate DestCert = Dest.A(j).fL();
                        if (Cert.SameCertificate(DestCert) && (!CopyPrivateKeys || !Cert.PrivateKeyExists || DestCert.PrivateKeyExists))
                        {
                            _found = true;
                            break;
                        }
                    }
                    if (_found) continue;
                }

                // Same rule as in AddCertificate: the new entry is passed to Qe.G and the
                // exception rethrown when filling fails.
                ddf E;
                E = new ddf();
                try
                {
                    E.W(Cert, CopyPrivateKeys);
                }
                catch (Exception E_)
                {
                    object _Base = E;
                    Qe.G(ref _Base);
                    E = (ddf)_Base;
                    throw;
                }

                Dest.df(E);
            }
        }

		/// <summary>
		/// Adds the whole chain when Source has one, and Source alone otherwise, through
		/// AddCertificate without private keys or duplicate checks; ClearDest is applied here once,
		/// so each AddCertificate call passes false.
		/// </summary>
		public static void CopyCertificateChain(SBX509.TElX509Certificate Source, ddH Dest, bool ClearDest)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			if (Source.Chain == null)
				AddCertificate(Source, Dest, false, false, false);
			else
			{
				for (int i = 0; i < Source.Chain.Count; i++)
					AddCertificate(Source.Chain[i], Dest, false, false, false);
			}
		}

		/// <summary>
		/// Adds the Y of each source entry, with no duplicate check.
		/// </summary>
		public static void CopyCRLs(ddC Source, SBCRLStorage.TElCustomCRLStorage Dest, bool ClearDest)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			for (int i = 0; i < Source.get_Count(); i++)
				Dest.Add(Source.M(i).Y);
		}

		/// <summary>
		/// When checkifexists is set, duplicates are found with Equals on the CRL objects.
		/// </summary>
		public static void CopyCRLs(SBCRLStorage.TElCustomCRLStorage Source, ddC Dest, bool ClearDest, bool checkifexists = false)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			for (int i = 0; i < Source.Count; i++)
			{
				SBCRL.TElAbstractCRL Cert = Source[i];
				if (checkifexists)
				{
					bool _found = false;
					for (int j = 0; j < Dest.get_Count(); j++)
					{
						if (Cert.Equals(Dest.J(j).Y))
						{
							_found = true;
							break;
						}
					}
					if (_found) continue;
				}

				// A fresh ddm whose Y is cast to TElCertificateRevocationList and filled with
				// Assign; a Y of another type makes the cast throw, and the item then goes to Qe.G
				// before the rethrow.
				ddm Item = new ddm();
				try
				{
					((SBCRL.TElCertificateRevocationList)Item.Y).Assign(Cert);
				}
				catch (Exception E)
				{
					object _Base = Item;
					Qe.G(ref _Base);
					Item = (ddm)_Base;
					throw;
				}

				Dest.df(Item);
			}
		}

		/// <summary>
		/// Adds the C of each source entry, with no duplicate check.
		/// </summary>
		public static void CopyOCSPResponses(dds Source, SBOCSPStorage.TElOCSPResponseStorage Dest, bool ClearDest)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			for (int i = 0; i < Source.get_Count(); i++)
				Dest.Add(Source.b(i).C);
		}

		public static void CopyOCSPResponses(ArrayList Source, dds Dest, bool ClearDest, bool checkifexists = false)
		{
			if (ClearDest)
				Dest.Clear();

			if (!zs.dB(Source))
				return;

			for (int i = 0; i < Source.Count; i++)
			{
				// Each ArrayList element is cast to TElOCSPResponse, so any other element type
				// throws InvalidCastException.
				SBOCSPClient.TElOCSPResponse Resp = (SBOCSPClient.TElOCSPResponse) Source[i];
				if (checkifexists)
				{
					bool _found = false;
					for (int j = 0; j < Dest.get_Count(); j++)
					{
						// Duplicates are detected with EqualsTo against the C of each existing
						// entry.
						if (Resp.EqualsTo(Dest.L(j).C))
						{
							_found = true;
							break;
						}
					}
					if (_found) continue;
				}
				
				dde Item = new dde();
				try
				{
					Item.C.Assign(Resp);
				}
				catch (Exception E)
				{
					object _Base = Item;
					Qe.G(ref _Base);
					Item = (dde)_Base;
					throw;
				}
				Dest.df(Item);
			}
		}

        public CertificateListUtils()
        {
        }
	}

    /// <summary>
    /// Plain holder with four public fields and no logic of its own.
    /// </summary>
    public class EntryInfo
    {
        public string Name;
        public string Value;
        public string Description;
        public byte[] Data;

        public EntryInfo()
        {
        }
    }
}
