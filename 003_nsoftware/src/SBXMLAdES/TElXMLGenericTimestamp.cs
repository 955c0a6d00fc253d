/*
 * Holds a generic timestamp element: Include references to the covered data, a canonicalization
 * method, and tokens stored as encapsulated data or as XML. A token is created in one of two ways.
 * With clients in TSPClients, data goes through AddTimestampData or, failing that, the Includes,
 * then Timestamp() finishes one hash per distinct algorithm and asks each client for a token. With
 * one client passed to the three-argument Timestamp, only the Includes are hashed. Checking either
 * rehashes the Includes or uses StartTimestampCheck, AddTimestampData and FinishTimestampCheck,
 * which share FHashFuncs with creation.
 */
using System;
using System.Security;
using SBUtils;
using SBStrUtils;
using SBHashFunction;
using SBXMLUtils;
using SBCryptoProv;
using SBTSPClient;
using SBConstants;
using SBASN1;
using SBBufferUtils;
using SBLists;
using SBX509;
using SBASN1Tree;
using SBEncoding;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;

namespace SBXMLAdES
{
	public class TElXMLGenericTimestamp : TElXMLCustomTimestamp
	{
		/// <summary>
		/// Value of the Id attribute; when empty, SaveToXML writes no attribute.
		/// </summary>
		protected internal string FID;
		
		/// <summary>
		/// Numeric canonicalization code converted to and from its URI; 0 suppresses the
		/// CanonicalizationMethod child on save, and the constructor and Clear reset it to 1.
		/// </summary>
		protected internal short FCanonicalizationMethod;
		
		/// <summary>
		/// Token bytes returned by TSP clients or loaded from EncapsulatedTimeStamp children;
		/// GetTimestampInfo() reads only the first entry.
		/// </summary>
		protected internal TElXMLEncapsulatedPKIDataList FEncapsulatedTimestamps;
		
		protected internal TElXMLAnyTypeList FXMLTimestamps;
		
		protected internal TElXMLIncludeList FIncludes;
		
		/// <summary>
		/// Clients used by the parameterless Timestamp; their HashAlgorithm values decide which
		/// hash functions CreateHashFuncs builds.
		/// </summary>
		protected internal TElCustomTSPClientList FTSPClients;
		
		/// <summary>
		/// Running hash state shared by AddTimestampData, Timestamp and the check sequence; null
		/// means nothing is being hashed, and after StartTimestampCheck it holds exactly one
		/// function.
		/// </summary>
		protected internal ArrayList FHashFuncs;
		
		/// <summary>
		/// Digest taken from the token by StartTimestampCheck and compared in FinishTimestampCheck.
		/// </summary>
		protected internal byte[] FSrcDigestData;
		
		/// <summary>
		/// Manager given to hash functions this class creates itself; the overloads taking a
		/// Manager argument use that argument instead.
		/// </summary>
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		
		public class MetaClass : TElXMLCustomTimestamp.MetaClass
		{
			public static readonly MetaClass Instance;

			protected internal MetaClass()
			{}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLGenericTimestamp);
			}

			public object Create(short AVersion)
			{
				return new TElXMLGenericTimestamp(AVersion);
			}

			public object Create(short AVersion, string AName)
			{
				return new TElXMLGenericTimestamp(AVersion, AName);
			}

			public override object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLGenericTimestamp(AVersion, AName, SupportedV141);
			}
		}
		
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = null;
			result = new TElXMLGenericTimestamp(AVersion);
			return result;
		}
		
		/// <summary>
		/// Builds one hash function per distinct client algorithm, in order of first appearance.
		/// For example, clients with algorithms A, B, A give two functions, A then B. Clients added
		/// after this runs get no function, and Timestamp() later throws for them.
		/// </summary>
		protected internal void CreateHashFuncs()
		{
			int i;
			int j;
			bool found;
			TElHashFunction hashFunc;
			
			if (FHashFuncs != null)
				FreeHashFuncs();
			
			FHashFuncs = new ArrayList();
            for (i = 0; i <= FTSPClients.Count - 1; i++)
            {
                found = false;
                for (j = 0; j <= FHashFuncs.Count - 1; j++)
                {
                    if ((FHashFuncs[j] as TElHashFunction).Algorithm == FTSPClients[i].HashAlgorithm)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    hashFunc = new TElHashFunction(FTSPClients[i].HashAlgorithm, null, FCryptoProviderManager, null);
                    FHashFuncs.Add(hashFunc);
                }
            }
		}
		
		/// <summary>
		/// Frees each function and leaves FHashFuncs null, so the next AddTimestampData or
		/// Timestamp call starts a new hashing pass.
		/// </summary>
		protected internal void FreeHashFuncs()
		{
            int i;
            if (FHashFuncs == null)
                return;
            for (i = 0; i <= FHashFuncs.Count - 1; i++)
            {
                (FHashFuncs[i] as TElHashFunction).Free();
                FHashFuncs[i] = null;
            }
            FHashFuncs.Clear();
            object __temp0 = FHashFuncs;
            SBUtils.__Global.FreeAndNil(ref __temp0);
            FHashFuncs = (ArrayList)__temp0;
		}
		
		/// <summary>
		/// Counts only encapsulated tokens; XML timestamps are not included.
		/// </summary>
		protected internal int GetTimestampInfoCount()
		{
			int result = 0;
			result = FEncapsulatedTimestamps.Count;
			return result;
		}
		
		public TElXMLGenericTimestamp(short AVersion) : this(AVersion, "GenericTimeStamp", false)
		{
		}
		
		public TElXMLGenericTimestamp(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// The shorter constructors delegate here, with "GenericTimeStamp" as the default element
		/// name.
		/// </summary>
		public TElXMLGenericTimestamp(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCanonicalizationMethod = 1;
			FEncapsulatedTimestamps = new TElXMLEncapsulatedPKIDataList();
			FXMLTimestamps = new TElXMLAnyTypeList();
			FIncludes = new TElXMLIncludeList();
			FTSPClients = new TElCustomTSPClientList(false);
			FHashFuncs = null;
			SBUtils.__Global.SetLength(ref FSrcDigestData, 0);
			FCryptoProviderManager = null;
		}
		
		/// <summary>
		/// Releases the hash state and owned lists before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			FreeHashFuncs();
			object __temp0 = FTSPClients;
			SBUtils.__Global.FreeAndNil(ref __temp0);
			FTSPClients = (TElCustomTSPClientList)__temp0;
			object __temp1 = FEncapsulatedTimestamps;
			SBUtils.__Global.FreeAndNil(ref __temp1);
			FEncapsulatedTimestamps = (TElXMLEncapsulatedPKIDataList)__temp1;
			object __temp2 = FXMLTimestamps;
			SBUtils.__Global.FreeAndNil(ref __temp2);
			FXMLTimestamps = (TElXMLAnyTypeList)__temp2;
			object __temp3 = FIncludes;
			SBUtils.__Global.FreeAndNil(ref __temp3);
			FIncludes = (TElXMLIncludeList)__temp3;
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}
		
		/// <summary>
		/// Besides the content lists, this drops the TSP clients and any hashing in progress, so a
		/// later timestamp must start from new clients and data.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCanonicalizationMethod = 1;
			if (SBUtils.__Global.IsAlive(FEncapsulatedTimestamps))
				FEncapsulatedTimestamps.Clear();
			if (SBUtils.__Global.IsAlive(FXMLTimestamps))
				FXMLTimestamps.Clear();
			if (SBUtils.__Global.IsAlive(FIncludes))
				FIncludes.Clear();
			FTSPClients.Clear();
			FreeHashFuncs();
			SBUtils.__Global.SetLength(ref FSrcDigestData, 0);
		}

		/// <summary>
		/// Ignores the canonicalization method and TSP clients; only the Id and the three content
		/// lists count.
		/// </summary>
		public override bool IsEmpty()
		{
			bool result = false;
			result = (FID == null ? 0 : FID.Length) == 0 && FEncapsulatedTimestamps.Count == 0 && FXMLTimestamps.Count == 0 && FIncludes.Count == 0;
			return result;
		}

		/// <summary>
		/// Reads the Id, then the CanonicalizationMethod child. When that child is absent, the
		/// method falls back to 1.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMNode p;
			TElXMLInclude a;
			TElXMLEncapsulatedPKIData b;
			TElXMLAnyType c;
			object rtemp;
			
			base.LoadFromXML(Element);
			FID = Element["Id"];
			TElXMLDOMElement canonMethod = SBXMLSec.__Global.FindChildElementSig(Element, "CanonicalizationMethod");
			if (canonMethod != null)
				FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(canonMethod["Algorithm"]);
			else
				FCanonicalizationMethod = 1;
			// Walks element children (DOM node type 1), matching local names case-insensitively
			// and without a namespace check; other children are ignored. If a child fails to load,
			// its half-built object is freed and the exception propagates, but entries added
			// before it stay in the lists.
			for (p = Element.FirstChild; p != null; p = p.NextSibling)
				if (p.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(p.LocalName) == "include")
				{
					a = new TElXMLInclude(FVersion);
					try
					{
						a.LoadFromXML(p as TElXMLDOMElement);
						FIncludes.Add(a);
					}
					catch (Exception)
					{
						rtemp = a;
						SBUtils.__Global.FreeAndNil(ref rtemp);
						a = (TElXMLInclude)rtemp;
						throw;
					}
				}
				else if (p.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(p.LocalName) == "encapsulatedtimestamp")
				{
					b = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
					try
					{
						b.LoadFromXML(p as TElXMLDOMElement);
						FEncapsulatedTimestamps.Add(b);
					}
					catch (Exception)
					{
						rtemp = b;
						SBUtils.__Global.FreeAndNil(ref rtemp);
						b = (TElXMLEncapsulatedPKIData)rtemp;
						throw;
					}
				}
				else if (p.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(p.LocalName) == "xmltimestamp")
				{
					c = new TElXMLAnyType(FVersion, "XMLTimeStamp");
					try
					{
						c.LoadFromXML(p as TElXMLDOMElement);
						FXMLTimestamps.Add(c);
					}
					catch (Exception)
					{
						rtemp = c;
						SBUtils.__Global.FreeAndNil(ref rtemp);
						c = (TElXMLAnyType)rtemp;
						throw;
					}
				}
		}
		
		/// <summary>
		/// Writes children in a fixed order: Includes, the xmldsig CanonicalizationMethod,
		/// encapsulated tokens, then XML tokens.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result = null;
			result = base.SaveToXML(Document, Formatter);
			if ((FID == null ? 0 : FID.Length) > 0)
				result["Id"] = FID;
			int i;
			for (i = 0; i <= FIncludes.Count - 1; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, result, FIncludes[i], Document);
			if (FCanonicalizationMethod != 0)
			{
				TElXMLDOMElement item_CanonicalizationMethod = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "CanonicalizationMethod");
				item_CanonicalizationMethod["Algorithm"] = SBXMLUtils.__Global.CanonicalizationMethodToURI(FCanonicalizationMethod);
				TElXMLCustomFormatter.AppendElement(Formatter, result, item_CanonicalizationMethod);
			}

			// Empty tokens are skipped, and each stored token's element name is forced to the
			// expected one before it is appended.
			for (i = 0; i <= FEncapsulatedTimestamps.Count - 1; i++)
				if (!FEncapsulatedTimestamps[i].IsEmpty())
				{
					FEncapsulatedTimestamps[i].FName = "EncapsulatedTimeStamp";
					TElXMLCustomFormatter.AppendElement(Formatter, result, FEncapsulatedTimestamps[i], Document);
				}

			for (i = 0; i <= FXMLTimestamps.Count - 1; i++)
				if (!FXMLTimestamps[i].IsEmpty())
				{
					FXMLTimestamps[i].FName = "XMLTimeStamp";
					TElXMLCustomFormatter.AppendElement(Formatter, result, FXMLTimestamps[i], Document);
				}

			return result;
		}

		/// <summary>
		/// Returns null when no encapsulated token exists; only the first token is parsed.
		/// </summary>
		public override TElClientTSPInfo GetTimestampInfo()
		{
			TElClientTSPInfo result = null;
			if (FEncapsulatedTimestamps.Count == 0)
				return result;
			result = __Global.ParseTimestampInfo(FEncapsulatedTimestamps[0].Data);
			return result;
		}
		
		/// <summary>
		/// Valid indexes run from 0 to TimestampInfoCount - 1; any other value throws.
		/// </summary>
		public TElClientTSPInfo GetTimestampInfo(int Index)
		{
			if (Index < 0 || Index >= FEncapsulatedTimestamps.Count)
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			TElClientTSPInfo result = null;
			result = __Global.ParseTimestampInfo(FEncapsulatedTimestamps[Index].Data);
			return result;
		}
		
		/// <summary>
		/// Creates the hash functions on first use from the current TSPClients, so clients must be
		/// added before the first call. If StartTimestampCheck ran first, the data feeds its single
		/// check function instead. Empty input is ignored after the functions exist.
		/// </summary>
		public void AddTimestampData(byte[] Data)
		{
			int i;
			if (FHashFuncs == null)
				CreateHashFuncs();
			if ((Data != null ? Data.Length : 0) > 0)
                for (i = 0; i <= FHashFuncs.Count - 1; i++)
                    (FHashFuncs[i] as TElHashFunction).Update(Data, 0, Data != null ? Data.Length : 0);
		}
		
		/// <summary>
		/// Hashes the node's outer XML after canonicalizing it with the current method and encoding
		/// it as UTF-8. Changing CanonicalizationMethod between calls changes the bytes that get
		/// hashed.
		/// </summary>
		public void AddTimestampData(TElXMLDOMNode Node)
		{
			string strData = default(string);
			byte[] data = default(byte[]);
			int i;
			

			if (Node == null)
				throw new EElXMLAdESError(725004, "No XML node available.");
			if (FHashFuncs == null)
				CreateHashFuncs();
			
			try
			{
				strData = Node.GetOuterXMLCanonical(FCanonicalizationMethod);
				data = SBStrUtils.__Global.StrToUTF8(strData);
				if ((data != null ? data.Length : 0) > 0)
                    for (i = 0; i <= FHashFuncs.Count - 1; i++)
                        (FHashFuncs[i] as TElHashFunction).Update(data, 0, data != null ? data.Length : 0);
			}

			finally
            {
                SBUtils.__Global.ReleaseArray(ref data);
                SBUtils.__Global.ReleaseString(ref strData);
            }
		}

		/// <summary>
		/// Hash functions are created even when Ref is null; the reference then processes its own
		/// data into each function using the current canonicalization method.
		/// </summary>
		public void AddTimestampData(TElXMLReference Ref)
		{
			if (FHashFuncs == null)
				CreateHashFuncs();

			if (Ref == null)
				return;
			for (int i = 0; i <= FHashFuncs.Count - 1; i++)
			    Ref.ProcessData(FHashFuncs[i] as TElHashFunction, CanonicalizationMethod);
		}
		
		/// <summary>
		/// Discards any pending hashing first. If Info is null, its algorithm is 32767, or it has
		/// no hashed data, FHashFuncs stays null and FinishTimestampCheck returns false.
		/// </summary>
		public void StartTimestampCheck(TElClientTSPInfo Info)
		{
			FreeHashFuncs();
			if (Info == null)
				return;
			int oid = Info.HashAlgorithm;
			FSrcDigestData = Info.HashedData;
			if (oid == 32767 || (FSrcDigestData != null ? FSrcDigestData.Length : 0) == 0)
				return;
			FHashFuncs = new ArrayList();
			FHashFuncs.Add(new TElHashFunction(oid, null, FCryptoProviderManager, null));
		}

		/// <summary>
		/// Returns false unless StartTimestampCheck set up a function. The digest must match in
		/// both length and content. The state is freed afterwards, so a second call returns false.
		/// </summary>
		public bool FinishTimestampCheck()
		{
			byte[] data;
			bool result = false;
			if (FHashFuncs == null || FHashFuncs.Count <= 0)
				return result;
			data = (FHashFuncs[0] as TElHashFunction).Finish();
			result = (FSrcDigestData != null ? FSrcDigestData.Length : 0) == (data != null ? data.Length : 0) && SBBufferUtils.__Global.CompareContent(FSrcDigestData, data);
			SBUtils.__Global.ReleaseArray(ref data);
			FreeHashFuncs();
			return result;
		}
		
		/// <summary>
		/// Checks only the Include data, not bytes passed to AddTimestampData, using a temporary
		/// hash built from the given Manager and Prov. It returns false for a null Info, algorithm
		/// 32767 or an empty stored digest.
		/// </summary>
		public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			TElHashFunction hash;
			byte[] data, calcdata = default(byte[]);
			int hashAlgorithm, i;
			bool result = false;
			if (Info == null)
				return result;
			hashAlgorithm = Info.HashAlgorithm;
			data = Info.HashedData;
			if (hashAlgorithm == 32767 || (data != null ? data.Length : 0) == 0)
				return result;
			hash = new TElHashFunction(hashAlgorithm, null, Manager, Prov);
			try
			{
				for (i = 0; i <= FIncludes.Count - 1; i++)
					FIncludes[i].ProcessIncludeData(FCanonicalizationMethod, hash);
				calcdata = hash.Finish();
				result = (data != null ? data.Length : 0) == (calcdata != null ? calcdata.Length : 0) && SBBufferUtils.__Global.CompareContent(data, calcdata);
			}
			finally
            {
                object __tempf = hash;
                SBUtils.__Global.FreeAndNil(ref __tempf);
                hash = (TElHashFunction)__tempf;
                SBUtils.__Global.ReleaseArray(ref data);
                SBUtils.__Global.ReleaseArray(ref calcdata);
            }
			return result;
		}
		
		/// <summary>
		/// Requires at least one TSP client and either pending AddTimestampData input or some
		/// Includes. If FHashFuncs already exists, the Includes are not hashed at all.
		/// </summary>
		public int Timestamp()
		{
			TElXMLEncapsulatedPKIData ts;
			byte[] hash = null;
			byte[][] hashes = null;
			byte[] esBuffer = null;
			int esLen = 0;
			int esLength = 0;
			int i, j;
			int result = 0;
			if (FTSPClients.Count == 0)
				throw new EElXMLAdESError(726283, "No TSP Client available.");
			if (FHashFuncs == null && FIncludes.Count == 0)
				throw new EElXMLAdESError(724993, "Internal error: No data to hash specified.");
			try
			{
				if (FHashFuncs == null)
				{
					CreateHashFuncs();
					for (i = 0; i <= FIncludes.Count - 1; i++)
						for (j = 0; j <= FHashFuncs.Count - 1; j++)
							FIncludes[i].ProcessIncludeData(FCanonicalizationMethod, FHashFuncs[j] as TElHashFunction);
				}
				// Digests are indexed by client. Clients sharing an algorithm share one digest:
				// with clients A, B, A, entries 0 and 2 both get the digest from function A.
				SBUtils.__Global.SetLength(ref hashes, FTSPClients.Count);
				for (j = 0; j <= FHashFuncs.Count - 1; j++)
				{
					hash = (FHashFuncs[j] as TElHashFunction).Finish();
					for (i = 0; i <= FTSPClients.Count - 1; i++)
						if ((FHashFuncs[j] as TElHashFunction).Algorithm == FTSPClients[i].HashAlgorithm)
							hashes[i] = hash;
				}
				// Rejects any client left without a digest, such as one added after the hash
				// functions were created.
				for (i = 0; i <= FTSPClients.Count - 1; i++)
					if ((hashes[i] != null ? hashes[i].Length : 0) == 0)
						throw new EElXMLAdESError(724993, "Internal error: There is no HashFunction corresponds to a TSPClient.");
				// Stops at the first non-zero client result and returns it; tokens already
				// obtained from earlier clients stay in EncapsulatedTimestamps.
				for (i = 0; i <= FTSPClients.Count - 1; i++)
				{
					result = this.TSPClients[i].Timestamp(hashes[i], ref esLen, ref esLength, ref esBuffer);
					if (result != 0)
						break;
					ts = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
					ts.FData = esBuffer;
					ts.FEncoding = 1;
					FEncapsulatedTimestamps.Add(ts);
				}
			}

			finally
            {
                // The hash state is always freed, so the next timestamp must supply its data
                // again.
                FreeHashFuncs();
                SBUtils.__Global.ReleaseArray(ref hashes);
                SBUtils.__Global.ReleaseArray(ref hash);
            }
			return result;
		}

		/// <summary>
		/// Meant for one caller-supplied client: it throws when TSPClients is not empty or when
		/// there are no Includes. A null client returns 0 and adds no token.
		/// </summary>
		public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			TElHashFunction hashFunc;
			TElXMLEncapsulatedPKIData ts;
			byte[] hash = null;
			byte[] esBuffer = null;
			int esLen = 0;
			int esLength = 0;
			int i;
			int result = 0;
			if (FTSPClients.Count > 0)
				throw new EElXMLAdESError(724993, "Internal error: Cann't use this method when TSPClients specified.");
			if (FIncludes.Count == 0)
				throw new EElXMLAdESError(724993, "Internal error: Implicit mechanism should be used.");
			SBUtils.__Global.SetLength(ref hash, 0);
			if (TSPClient == null)
				return result;
			try
			{
				// The temporary hash function is freed even if processing an Include fails.
				hashFunc = new TElHashFunction(TSPClient.HashAlgorithm, null, Manager, Prov);
				try
				{
					for (i = 0; i <= FIncludes.Count - 1; i++)
						FIncludes[i].ProcessIncludeData(FCanonicalizationMethod, hashFunc);
					hash = hashFunc.Finish();
				}

				finally
                {
                    object __tempf = hashFunc;
                    SBUtils.__Global.FreeAndNil(ref __tempf);
                    hashFunc = (TElHashFunction)__tempf;
                }

				// A token is stored only when the client returns 0; any other code is passed back
				// unchanged.
				result = TSPClient.Timestamp(hash, ref esLen, ref esLength, ref esBuffer);
				if (result == 0)
				{
					ts = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
					ts.FData = esBuffer;
					ts.FEncoding = 1;
					FEncapsulatedTimestamps.Add(ts);
				}
			}

			finally
            {
                SBUtils.__Global.ReleaseArray(ref hash);
                SBUtils.__Global.ReleaseArray(ref esBuffer);
            }
			return result;
		}
		
		/// <summary>
		/// Counts encapsulated tokens only, through GetTimestampInfoCount.
		/// </summary>
		public int TimestampInfoCount
		{
			get
			{
				return GetTimestampInfoCount();
			}
		}

		/// <summary>
		/// Add clients here before the first AddTimestampData call, because hash functions are
		/// fixed when that call creates them.
		/// </summary>
		public TElCustomTSPClientList TSPClients
		{
			get
			{
				return FTSPClients;
			}
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}

		/// <summary>
		/// Affects hashing by AddTimestampData(Node), the Include processing and the
		/// CanonicalizationMethod element written on save.
		/// </summary>
		public short CanonicalizationMethod
		{
			get
			{
				return FCanonicalizationMethod;
			}
			set
			{
				FCanonicalizationMethod = value;
			}
		}

		public TElXMLEncapsulatedPKIDataList EncapsulatedTimestamps
		{
			get
			{
				return FEncapsulatedTimestamps;
			}
		}

		public TElXMLAnyTypeList XMLTimestamps
		{
			get
			{
				return FXMLTimestamps;
			}
		}

		public TElXMLIncludeList Includes
		{
			get
			{
				return FIncludes;
			}
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLGenericTimestamp.MetaClass.Instance;
		} 
	}
}
