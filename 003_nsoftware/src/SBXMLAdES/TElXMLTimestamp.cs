/*
 * Models XAdES time-stamp elements. Each one holds a time-stamp token and a description of the
 * data it covers, and loads and saves them as XML. It can also ask a TSP client for a token and
 * check a parsed token against that covered data. TElXMLTimestamp describes covered data as a list
 * of hash data infos, each yielding its bytes through GetHashData. TElXMLTimestamp_v1_2_2
 * describes it as Include entries that feed a hash through a canonicalization method. In both
 * classes, Timestamp hashes the covered data with the client's algorithm and, on status 0, stores
 * the returned token in the EncapsulatedTimeStamp child, which GetTimestampInfo later parses.
 * CheckTimestamp rehashes the same data in the same order with the token's algorithm and compares
 * digests, so covered data must not change between the two calls. A MetaClass singleton per class
 * builds instances by version and name.
 */
using System;
using SBXMLAdES;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSec;
using SBX509;
using SBHashFunction;
using SBTSPClient;
using SBCryptoProv;
using SBCustomCertStorage;
using SBBufferUtils;
using SBUtils;
using SBStrUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBBufferUtils.__Global;
using static SBXMLDefs.__Global;
using static SBXMLUtils.__Global;
using static SBXMLSec.__Global;
using static SBXMLAdES.__Global;

namespace SBXMLAdES
{
    public class TElXMLTimestamp : TElXMLCustomTimestamp
    {
        /// <summary>
        /// Entries whose bytes, concatenated in list order, form the input to the time-stamp
        /// digest. The list is created in the constructor and kept until Destroy.
        /// </summary>
        protected internal TElXMLHashDataInfoList FHashDataInfos;
        /// <summary>
        /// Created lazily by the EncapsulatedTimestamp getter or by Timestamp. Null means no token
        /// element has been touched, and IsEmpty, SaveToXML and GetTimestampInfo test the field
        /// directly so they do not create it.
        /// </summary>
        protected internal TElXMLEncapsulatedPKIData FEncapsulatedTimestamp;
        protected internal TElXMLAnyType FXMLTimestamp;

        /// <summary>
        /// Boxes the typed field into an object so the library FreeAndNil, which takes a ref
        /// object, can be called, then writes the result back with a cast.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object o = Obj;
            SBUtils.__Global.FreeAndNil(ref o);
            Obj = (T)o;
        }

        /// <summary>
        /// Overrides the base factory hook to return a new, empty instance of this exact class for
        /// the given version.
        /// </summary>
        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement result;
            result = new TElXMLTimestamp(AVersion);
            return result;
        } /* CreateInstance */

        /// <summary>
        /// Lazily creates the child on first read, so the EncapsulatedTimestamp property never
        /// returns null even though the field may be.
        /// </summary>
        protected internal TElXMLEncapsulatedPKIData GetEncapsulatedTimestamp()
        {
            TElXMLEncapsulatedPKIData result;
            if (FEncapsulatedTimestamp == null)
                FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
            result = FEncapsulatedTimestamp;
            return result;
        } /* GetEncapsulatedTimestamp */

        protected internal TElXMLAnyType GetXMLTimestamp()
        {
            TElXMLAnyType result;
            if (FXMLTimestamp == null)
                FXMLTimestamp = new TElXMLAnyType(FVersion, "XMLTimeStamp");
            result = FXMLTimestamp;
            return result;
        } /* GetXMLTimestamp */

        /// <summary>
        /// Uses the default element name "TimeStamp".
        /// </summary>
        public TElXMLTimestamp(short AVersion) : this(AVersion, "TimeStamp", false)
        {
        } /* Create */

        public TElXMLTimestamp(short AVersion, string AName)
            : this(AVersion, AName, false)
        {
        } /* Create */

        /// <summary>
        /// Only the hash data list is allocated here; both child elements stay null until read
        /// through their properties, loaded, or (for the token) created by Timestamp.
        /// </summary>
        public TElXMLTimestamp(short AVersion, string AName, bool SupportedV141)
            : base(AVersion, AName, SupportedV141)
        {
            FHashDataInfos = new TElXMLHashDataInfoList();
            FEncapsulatedTimestamp = null;
            FXMLTimestamp = null;
        } /* Create */

        /// <summary>
        /// Child objects are freed before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            FreeAndNil(ref FEncapsulatedTimestamp);
            FreeAndNil(ref FXMLTimestamp);
            FreeAndNil(ref FHashDataInfos);
            base.Destroy();
        } /* Destroy */

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        } /* Assign */

        /// <summary>
        /// The hash data list is emptied but kept alive for reuse, while both child elements are
        /// freed back to null and are recreated lazily when next read.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if (IsAlive(FHashDataInfos))
                FHashDataInfos.Clear();
            FreeAndNil(ref FEncapsulatedTimestamp);
            FreeAndNil(ref FXMLTimestamp);
        } /* Clear */

        /// <summary>
        /// True only when the list has no entries and each child is either absent or empty. For
        /// example, an element with no entries and an EncapsulatedTimeStamp whose data was emptied
        /// by a failed Timestamp call still counts as empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result;
            result = (FHashDataInfos.Count == 0) && ((FXMLTimestamp != null) ? FXMLTimestamp.IsEmpty() : true) && ((FEncapsulatedTimestamp != null) ? FEncapsulatedTimestamp.IsEmpty() : true);
            return result;
        } /* IsEmpty */

        /// <summary>
        /// Base loading runs first. The two child elements are then located by name in this
        /// element's XAdES namespace, and the properties are used so they are created on demand.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
            TElXMLDOMElement el;
            TElXMLDOMNode curr;
            TElXMLHashDataInfo hdi;
            base.LoadFromXML(Element);

            el = FindChildElementXAdES(Element, "EncapsulatedTimeStamp", FNamespaceURI);
            if (el != null)
                EncapsulatedTimestamp.LoadFromXML(el);

            el = FindChildElementXAdES(Element, "XMLTimeStamp", FNamespaceURI);
            if (el != null)
                XMLTimestamp.LoadFromXML(el);

            // Walks every direct child and matches local names case-insensitively by lowercasing.
            // Parsed entries are appended to the list as it stands.
            for (curr = Element.FirstChild; curr != null; curr = curr.NextSibling)
            {
                // A HashDataInfo child is fully parsed. If parsing throws, the half-built entry is
                // freed and the exception is rethrown, leaving entries added earlier in the list.
                if ((curr.NodeType == SBXMLCore.__ElXMLNodeType.xntElement) && (((el = curr as TElXMLDOMElement) != null) && (StringToLowerInvariant(el.LocalName) == "hashdatainfo")))
                {
                    /* HashDataInfo element */
                    hdi = new TElXMLHashDataInfo(FVersion);
                    try
                    {
                        hdi.LoadFromXML(el);
                        FHashDataInfos.Add(hdi);
                    }
                    catch (Exception E)
                    {
                        FreeAndNil(ref hdi);
                        throw;
                    }
                }
                else
                if ((curr.NodeType == __ElXMLNodeType.xntElement) && ((el = curr as TElXMLDOMElement) != null) && (StringToLowerInvariant(el.LocalName) == "include"))
                {
                    hdi = new TElXMLHashDataInfo(FVersion);
                    hdi.URI = el["URI"];
                    FHashDataInfos.Add(hdi);
                }
            }
        } /* LoadFromXML */

        /// <summary>
        /// Children are written in a fixed order: all hash data infos, then EncapsulatedTimeStamp,
        /// then XMLTimeStamp. Absent or empty children are left out, so saving never creates them.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement result;
            int I;

            result = base.SaveToXML(Document, Formatter);
            for (I = 0; I <= FHashDataInfos.Count - 1; I++)
                TElXMLCustomFormatter.AppendElement(Formatter, result, FHashDataInfos[I], Document);
            if (((FEncapsulatedTimestamp != null) && !FEncapsulatedTimestamp.IsEmpty()))
                TElXMLCustomFormatter.AppendElement(Formatter, result, FEncapsulatedTimestamp, Document);
            if (((FXMLTimestamp != null) && !FXMLTimestamp.IsEmpty()))
                TElXMLCustomFormatter.AppendElement(Formatter, result, FXMLTimestamp, Document);

            return result;
        } /* SaveToXML */

        /// <summary>
        /// Returns null only when no token element exists. Otherwise the stored token bytes are
        /// parsed, which also happens when they are empty.
        /// </summary>
        public override TElClientTSPInfo GetTimestampInfo()
        {
            TElClientTSPInfo result;
            result = null;
            if (FEncapsulatedTimestamp == null)
                return result;

            result = ParseTimestampInfo(FEncapsulatedTimestamp.Data);

            return result;
        } /* GetTimestampInfo */

        /// <summary>
        /// Returns false without hashing when Info is null, when its algorithm field is 32767, or
        /// when it carries no hashed data.
        /// </summary>
        public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
        {
            TElHashFunction hf;
            byte[] hashed_data;
            byte[] data = null;
            byte[] hash = null;
            int hash_algo;
            int i;
            bool result;

            result = false;

            if (Info == null)
                return result;

            hash_algo = Info.HashAlgorithm;
            hashed_data = Info.HashedData;

            if ((hash_algo == 32767) || ((hashed_data == null) || (((System.Array)hashed_data).Length == 0)))
                return result;

            // One hash object accumulates every entry, so the digest covers the concatenation of
            // all entries in list order. For example, entries of 3, 0 and 5 bytes feed 8 bytes,
            // and the empty one contributes nothing.
            hf = new TElHashFunction(hash_algo, null, Manager, Prov);
            try
            {
                for (i = 0; i <= FHashDataInfos.Count - 1; i++)
                {
                    data = FHashDataInfos[i].GetHashData();
                    if (((data != null) ? ((System.Array)data).Length : 0) > 0)
                        hf.Update(data, 0, (data != null) ? ((System.Array)data).Length : 0);
                }

                hash = hf.Finish();
                // Lengths are compared first so that digests of different sizes are rejected
                // before the content comparison.
                result = ((hashed_data != null) ? ((System.Array)hashed_data).Length : 0) == ((hash != null) ? ((System.Array)hash).Length : 0) && CompareContent(hashed_data, hash);
            }
            finally
            {
                FreeAndNil(ref hf);
                ReleaseArray(ref data);
                ReleaseArray(ref hashed_data);
                ReleaseArray(ref hash);
            }

            return result;
        } /* CheckTimestamp */

        /// <summary>
        /// Returns the TSP client's status, where 0 means a token was obtained and stored.
        /// </summary>
        public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
        {
            TElHashFunction hf;
            byte[] hash = null;
            byte[] token = null;
            int status;
            int hash_algo, time = 0, acc = 0;
            int i;

            // The token element is ensured and its data cleared before anything else, so a failed
            // or refused request leaves no earlier token behind.
            if (FEncapsulatedTimestamp == null)
                FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");

            SetLength(ref FEncapsulatedTimestamp.FData, 0);
            SetLength(ref hash, 0);

            status = 0;

            if (TSPClient == null)
                return status;

            // The digest algorithm comes from the client, so CheckTimestamp must later use the
            // algorithm recorded in the token to recompute the same value.
            hash_algo = TSPClient.HashAlgorithm;

            try
            {
                hf = new TElHashFunction(hash_algo, null, Manager, Prov);
                try
                {
                    // Same concatenation rule as CheckTimestamp: empty entries are skipped and
                    // order follows the list.
                    for (i = 0; i <= FHashDataInfos.Count - 1; i++)
                    {
                        hash = FHashDataInfos[i].GetHashData();
                        if (((hash != null) ? ((System.Array)hash).Length : 0) > 0)
                            hf.Update(hash, 0, (hash != null) ? ((System.Array)hash).Length : 0);
                    }

                    hash = hf.Finish();
                }
                finally
                {
                    FreeAndNil(ref hf);
                }
                // Only the digest is sent. The returned time and accuracy values are not kept, and
                // the token is stored only on status 0.
                status = TSPClient.Timestamp(hash, ref time, ref acc, ref token);
                if (status == 0)

                    FEncapsulatedTimestamp.FData = token;
            }
            finally
            {
                ReleaseArray(ref hash);
            }
            return status;
        } /* Timestamp */

        // Properties implementation
        public TElXMLHashDataInfoList HashDataInfos { get { return FHashDataInfos; } }
        /// <summary>
        /// Reading creates the child if missing. Writing replaces the field directly.
        /// </summary>
        public TElXMLEncapsulatedPKIData EncapsulatedTimestamp { get { return GetEncapsulatedTimestamp(); } set { FEncapsulatedTimestamp = value; } }
        public TElXMLAnyType XMLTimestamp { get { return GetXMLTimestamp(); } set { FXMLTimestamp = value; } }
        /// <summary>
        /// Class-level factory with a single shared Instance built in the static constructor. Its
        /// Create overloads mirror the three constructors, and only the three-argument one
        /// overrides the base.
        /// </summary>
        public new class MetaClass : TElXMLCustomTimestamp.MetaClass
        {
            public static readonly MetaClass Instance;

            static MetaClass()
            {
                Instance = new MetaClass();
            }
            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElXMLTimestamp);
            }

            public object Create(short AVersion)
            {
                return new TElXMLTimestamp(AVersion);
            }

            public object Create(short AVersion, string AName)
            {
                return new TElXMLTimestamp(AVersion, AName);
            }

            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLTimestamp(AVersion, AName, SupportedV141);
            }
        }

        /// <summary>
        /// Lets base-class code reach this class's factory through an instance.
        /// </summary>
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

    }

	/// <summary>
	/// Time stamp element that records its covered data as Include references plus a
	/// canonicalization method, and carries an optional Id attribute.
	/// </summary>
	public class TElXMLTimestamp_v1_2_2 : TElXMLCustomTimestamp
	{
        protected internal string FID;
        /// <summary>
        /// Defaults to 1. A value of 0 suppresses the CanonicalizationMethod element on save, while
        /// a missing element on load reads back as 1.
        /// </summary>
        protected internal short FCanonicalizationMethod;
        protected internal TElXMLEncapsulatedPKIData FEncapsulatedTimestamp;
        protected internal TElXMLAnyType FXMLTimestamp;
        /// <summary>
        /// Include entries processed in list order into the time-stamp digest. The list is created
        /// in the constructor.
        /// </summary>
        protected internal TElXMLIncludeList FIncludes;

        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object o = Obj;
            SBUtils.__Global.FreeAndNil(ref o);
            Obj = (T)o;
        }

        protected internal override TElXMLAdESElement CreateInstance(short AVersion)
        {
            TElXMLAdESElement result;
            result = new TElXMLTimestamp_v1_2_2(AVersion);
            return result;
        } /* CreateInstance */

        protected internal TElXMLEncapsulatedPKIData GetEncapsulatedTimestamp()
        {
            TElXMLEncapsulatedPKIData result;
            if (FEncapsulatedTimestamp == null)
                FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
            result = FEncapsulatedTimestamp;
            return result;
        } /* GetEncapsulatedTimestamp */

        protected internal TElXMLAnyType GetXMLTimestamp()
        {
            TElXMLAnyType result;
            if (FXMLTimestamp == null)
                FXMLTimestamp = new TElXMLAnyType(FVersion, "XMLTimeStamp");
            result = FXMLTimestamp;
            return result;
        } /* GetXMLTimestamp */

		/// <summary>
		/// Uses the default element name "GenericTimeStamp".
		/// </summary>
		public TElXMLTimestamp_v1_2_2(short AVersion) : this (AVersion, "GenericTimeStamp", false)
		{
		} /* Create */

		public TElXMLTimestamp_v1_2_2(short AVersion, string AName) : this (AVersion, AName, false)
		{
		} /* Create */

		public TElXMLTimestamp_v1_2_2(short AVersion, string AName, bool SupportedV141) : base (AVersion, AName, SupportedV141)
		{
			FID = EmptyXMLString;
			FCanonicalizationMethod = 1;
			FIncludes = new TElXMLIncludeList();
			FEncapsulatedTimestamp = null;
			FXMLTimestamp = null;
		} /* Create */

		/// <summary>
		/// The Id string is released along with the child objects before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FEncapsulatedTimestamp);
			FreeAndNil(ref FXMLTimestamp);
			FreeAndNil(ref FIncludes);
			ReleaseString(ref FID);
			base.Destroy();
		} /* Destroy */

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		} /* Assign */

		/// <summary>
		/// Restores the constructor defaults: empty Id, canonicalization 1, no includes, and no
		/// child elements.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FID = EmptyXMLString;
			FCanonicalizationMethod = 1;
			if (IsAlive(FIncludes))
				FIncludes.Clear();
			FreeAndNil(ref FEncapsulatedTimestamp);
			FreeAndNil(ref FXMLTimestamp);
		} /* Clear */

		/// <summary>
		/// The canonicalization method is ignored here, so an element differing from defaults only
		/// in that value still counts as empty.
		/// </summary>
		public override bool IsEmpty()
		{
			bool result;
			result = (((FID != null) ? FID.Length : 0) == 0) && ((FEncapsulatedTimestamp != null) ? FEncapsulatedTimestamp.IsEmpty() : true) && ((FXMLTimestamp != null) ? FXMLTimestamp.IsEmpty() : true) && (FIncludes.Count == 0);
			return result;
		} /* IsEmpty */

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
        {
        	TElXMLDOMElement el;
			TElXMLDOMNode curr;
			TElXMLInclude incl;

        	base.LoadFromXML(Element);
			// The Id attribute is read unconditionally, replacing any Id set earlier.
			FID = Element["Id"];
			// The CanonicalizationMethod child is looked up with the signature helper rather than
			// in the XAdES namespace, matching the XML Signature namespace SaveToXML writes it in.
			// Without it the method falls back to 1.
			el = FindChildElementSig(Element, "CanonicalizationMethod");
			if (el != null)
				FCanonicalizationMethod = URIToCanonicalizationMethod(el["Algorithm"]);
			else
				FCanonicalizationMethod = 1;

			el = FindChildElementXAdES(Element, "EncapsulatedTimeStamp", FNamespaceURI);

			if (el != null)
				EncapsulatedTimestamp.LoadFromXML(el);

			el = FindChildElementXAdES(Element, "XMLTimeStamp", FNamespaceURI);
			if (el != null)
				XMLTimestamp.LoadFromXML(el);

			for (curr = Element.FirstChild; curr != null; curr = curr.NextSibling)
			{
				// Only Include children are collected here; HashDataInfo children are not
				// recognised by this class. A parse failure frees the partial entry and rethrows.
				if ((curr.NodeType == SBXMLCore.__ElXMLNodeType.xntElement) && ((el = curr as TElXMLDOMElement) != null) && (StringToLowerInvariant(el.LocalName) == "include"))
				{
					incl = new TElXMLInclude(FVersion);
					try
					{
						incl.LoadFromXML(el);
						FIncludes.Add(incl);
					}
					catch (Exception E)
					{
						FreeAndNil(ref incl);
						throw;
					}
				}
			}
		} /* LoadFromXML */

		/// <summary>
		/// Write order is the Id attribute when non-empty, then Includes, then
		/// CanonicalizationMethod in the XML Signature namespace, then the two timestamp children
		/// when present and non-empty. Loading finds children by name, so it does not depend on
		/// this order.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement result;
			TElXMLDOMElement cm;
			int i;
			result = base.SaveToXML(Document, Formatter);

			if (((FID != null) ? FID.Length : 0) > 0)
				result["Id"] = FID;

			for (i = 0; i <= FIncludes.Count - 1; i++)
				TElXMLCustomFormatter.AppendElement(Formatter, result, FIncludes[i], Document);

			if (FCanonicalizationMethod != 0)
            {
				// The Algorithm attribute carries the URI mapped from the numeric method, the
				// inverse of the mapping used while loading.
				cm = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "CanonicalizationMethod");
				cm["Algorithm"] = CanonicalizationMethodToURI(FCanonicalizationMethod);
				TElXMLCustomFormatter.AppendElement(Formatter, result, cm);
			}

			if (((FEncapsulatedTimestamp != null) && !FEncapsulatedTimestamp.IsEmpty()))
				TElXMLCustomFormatter.AppendElement(Formatter, result, FEncapsulatedTimestamp, Document);
			if (((FXMLTimestamp != null) && !FXMLTimestamp.IsEmpty()))
				TElXMLCustomFormatter.AppendElement(Formatter, result, FXMLTimestamp, Document);

			return result;
		} /* SaveToXML */

		public override TElClientTSPInfo GetTimestampInfo()
		{
			TElClientTSPInfo result;
			result = null;
			if (FEncapsulatedTimestamp == null)
				return result;

			result = ParseTimestampInfo(FEncapsulatedTimestamp.Data);

			return result;
		} /* GetTimestampInfo */

		/// <summary>
		/// Early exits match the other class: null Info, algorithm value 32767, or missing hashed
		/// data all yield false.
		/// </summary>
		public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			TElHashFunction hf;
			byte[] hashed_data;
			byte[] hash = null;
			int hash_algo;
			int i;
			bool result;

			result = false;

			if (Info == null)
				return result;

			hash_algo = Info.HashAlgorithm;
			hashed_data = Info.HashedData;

			if ((hash_algo == 32767) || ((hashed_data == null) || (((System.Array) hashed_data).Length == 0)))
				return result;

			hf = new TElHashFunction(hash_algo, null, Manager, Prov);
			try
			{
				// Each include feeds its own data, canonicalized by the element's method, straight
				// into the shared hash object. Changing the method after timestamping therefore
				// changes the recomputed digest.
				for (i = 0; i <= FIncludes.Count - 1; i++)
					FIncludes[i].ProcessIncludeData(FCanonicalizationMethod, hf);

				hash = hf.Finish();
				// Digests must match both in length and in content.
				result = ((hashed_data != null) ? ((System.Array) hashed_data).Length : 0) == ((hash != null) ? ((System.Array) hash).Length : 0) && CompareContent(hashed_data, hash);
			}
			finally
			{
				FreeAndNil(ref hf);
				ReleaseArray(ref hashed_data);
				ReleaseArray(ref hash);
			}

			return result;
		} /* CheckTimestamp */

		/// <summary>
		/// Follows the same flow as the other class's Timestamp, but the digest input is built by
		/// the includes rather than from raw entry bytes.
		/// </summary>
		public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
        {
        	TElHashFunction hf;
        	byte[] hash = null;
			byte[] token = null;
        	int status;
        	int time = 0, acc = 0;
        	int i;

        	if (FEncapsulatedTimestamp == null)
        		FEncapsulatedTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");

            // Clearing happens before the null-client check, so any earlier token is already gone
            // even when no request is made.
            SetLength(ref FEncapsulatedTimestamp.FData, 0);
            SetLength(ref hash, 0);

            status = 0;
            if (TSPClient == null)
                return status;

            try
            {
                hf = new TElHashFunction(TSPClient.HashAlgorithm, null, Manager, Prov);
                try
                {
                	for (i = 0; i <= FIncludes.Count - 1; i++)
                    {
                         // Each include uses the element's canonicalization method, which must not
                         // change before CheckTimestamp.
                         FIncludes[i].ProcessIncludeData(FCanonicalizationMethod, hf);
                    }
                    hash = hf.Finish();
                }
                finally
                {
                    FreeAndNil(ref hf);
                }
              	// The token is kept only on status 0. The returned time and accuracy are
              	// discarded.
              	status = TSPClient.Timestamp(hash, ref time, ref acc, ref token);
                if (status == 0)
                    FEncapsulatedTimestamp.FData = token;
            }
            finally
            {
                ReleaseArray(ref hash);
                ReleaseArray(ref token);
            }
            return status;
        } /* Timestamp */

        // Properties implementation
        public string ID { get { return FID; } set { FID = value; } }
        /// <summary>
        /// Stored as given without validation. Its only effects are on how includes are processed
        /// while hashing and on what SaveToXML writes.
        /// </summary>
        public short CanonicalizationMethod { get { return FCanonicalizationMethod; } set { FCanonicalizationMethod = value; } }
        public TElXMLEncapsulatedPKIData EncapsulatedTimestamp { get { return GetEncapsulatedTimestamp(); } set { FEncapsulatedTimestamp = value; } }
        public TElXMLAnyType XMLTimestamp { get { return GetXMLTimestamp(); } set { FXMLTimestamp = value; } }
        public TElXMLIncludeList Includes { get { return FIncludes; } }
        /// <summary>
        /// Shared factory instance for this class, built once in the static constructor, with
        /// Create overloads mirroring the constructors.
        /// </summary>
        public new class MetaClass : TElXMLCustomTimestamp.MetaClass
        {
            public static readonly MetaClass Instance;

            static MetaClass()
            {
                Instance = new MetaClass();
            }
            protected internal MetaClass()
            {
            }

           	public override Type ActualType()
            {
                return typeof(TElXMLTimestamp_v1_2_2);
            }

       		public object Create(short AVersion)
			{
                return new TElXMLTimestamp_v1_2_2(AVersion);
            }

            public object Create(short AVersion, string AName)
            {
                return new TElXMLTimestamp_v1_2_2(AVersion, AName);
            }

            public override object Create(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLTimestamp_v1_2_2(AVersion, AName, SupportedV141);
            }
        }

        /// <summary>
        /// Gives base-class code access to this class's factory singleton.
        /// </summary>
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    }
 }
