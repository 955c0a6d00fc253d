/*
 * Defines the abstract base for XML AdES timestamp elements. Subclasses supply three operations:
 * reading the token's info, checking a token against recomputed data, and requesting a new token
 * from a TSP client. The base adds overloads that pass null for the crypto provider manager and
 * provider. Its metaclass reports the type, but every Create method throws because the class
 * cannot be built directly.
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
	public abstract class TElXMLCustomTimestamp : TElXMLAdESElement
	{
		/// <summary>
		/// Singleton type descriptor; all three Create overloads throw, so factories must use a
		/// concrete subclass's metaclass instead.
		/// </summary>
		public class MetaClass : TElXMLAdESElement.MetaClass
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
				return typeof(TElXMLCustomTimestamp);
			}

			public override object Create(short AVersion)
			{
				throw new Exception("abstract method");
			}

			public override object Create(short AVersion, string AName)
			{
				throw new Exception("abstract method");
			}

			public override object Create(short AVersion, string AName, bool SupportedV141)
			{
				throw new Exception("abstract method");
			}
		}
		
		public abstract TElClientTSPInfo GetTimestampInfo();
		
		public abstract bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov);
		
		public abstract int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov);
		
		/// <summary>
		/// Throws; concrete subclasses override this to return a fresh element of their own type.
		/// </summary>
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			throw new EElXMLAdESError("Not implemented");
		}
		
		/// <summary>
		/// Forwards with a null manager and provider, leaving the choice of hash backend to the
		/// subclass override.
		/// </summary>
		public bool CheckTimestamp(TElClientTSPInfo Info)
		{
			bool result = CheckTimestamp(Info, null, null);
			return result;
		}
		
		/// <summary>
		/// Forwards with a null manager and provider; the return value is the subclass's TSP result
		/// code.
		/// </summary>
		public int Timestamp(TElCustomTSPClient TSPClient)
		{
			int result = Timestamp(TSPClient, null, null);
			return result;
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLCustomTimestamp.MetaClass.Instance;
		} 
		
		protected internal TElXMLCustomTimestamp(short AVersion) : base(AVersion)
		{
		}
		
		protected internal TElXMLCustomTimestamp(short AVersion, string AName) : base(AVersion, AName)
		{
		}
		
		protected internal TElXMLCustomTimestamp(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
		}
	}
}
