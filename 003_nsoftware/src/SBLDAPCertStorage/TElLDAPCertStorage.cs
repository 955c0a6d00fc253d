/*
 * Keeps a certificate store in a single LDAP directory entry, reached through an assigned LDAPS
 * client. The first count, index, validate, add or remove call loads the certificates from a
 * search into FCertificateList, and later calls reuse that cache. Add and Remove write the whole
 * certificate attribute back to the entry at the client's BaseDN, built by ToAttribute from the
 * cache. Every cache access is wrapped in FSharedResource, with read locks for lookups and write
 * locks for loading and changes. Each server exchange binds first and unbinds in a finally block.
 */
using System;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBLists;
using SBProviderInterface;
using SBASN1Tree;
using SBSimpleCore;
using SBX509;
using SBPKCS7;
using SBHTTPSClient;
using SBCertificateValidation;
using SBHTTP;
using SBMIME;
using SBHTTPCommon;
using SBConverter;
using SBHTTPServer;
using SBMessages;
using SBDASClient;
using SBCertificateRevocation;
using SBCustomCertStorage;
using SBStringList;
using SBHTTPConnectionServer;
using SBDASCore;
using SBDumpUtils;
using SBAttributeRecord;
using SBDASStructs;
using SBDumper;
using SBLDAPSClient;
using SBTransmission;
using SBLDAPSCore;
using SBLDAPResolver;
using SBFileStorage;
using SBLDAPDefinitions;
using SBADERoutines;
using SBBlobCert;
using SBStrUtils;
using SBSimpleBlackbox;
using SBLDAPCertStorage;
using SBCRLStorage;
using SBLDAPCRL;
using SBLDIF;

namespace SBLDAPCertStorage
{
	/// <summary>
	/// The storage never creates its own client, so LDAPSClient must be assigned before the first
	/// load, or LoadFromLDAP throws.
	/// </summary>
	[PopulateAsyncMethodsAttribute(true)]
	public class TElLDAPCertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		internal SBLDAPSClient.TElLDAPSClient FLDAPSClient;
		
		internal bool FLoaded;
		
		/// <summary>
		/// Names the attribute only for writes through ToAttribute; loading looks for
		/// "userCertificate;binary" and then "userCertificate", whatever this holds.
		/// </summary>
		internal string FCertAttributeName;
		
		/// <summary>
		/// Builds one attribute carrying every cached certificate followed by NewCert, if given,
		/// for the given modify operation. Remove passes null, so only the remaining certificates
		/// are sent.
		/// </summary>
		internal SBLDAPSCore.TElLDAPPartialAttribute ToAttribute(SBX509.TElX509Certificate NewCert, SBLDAPSCore.TSBLDAPModifyOperation ModifyOperation)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP", "SBLDAPCertStorage", "TElLDAPCertStorage", "ToAttribute", "ModifyOperation: " + SBStrUtils.__Global.IntToStr((Int32)(ModifyOperation)));
			}
			
			byte[] Bts = null;
			
			SBX509.TElX509Certificate Cert = null;
			
			int BufferSize = 0;
			
			
			int I = 0;
			SBLDAPSCore.TElLDAPPartialAttribute Result = new SBLDAPSCore.TElLDAPPartialAttribute(FCertAttributeName, ModifyOperation);
			Bts = SBUtils.__Global.EmptyArray();
			for (I = 0; I <= (int)(FCertificateList.Count - 1); I++)
			{
				Cert = FCertificateList[I] as SBX509.TElX509Certificate;
				// Each certificate is saved twice: the first call, with a size of 0, reports the
				// needed size, SetLength allocates that many bytes, and the second call fills
				// them.
				BufferSize = 0;
				Cert.SaveToBuffer(ref Bts, ref BufferSize);
				SBUtils.__Global.SetLength(ref Bts, BufferSize);
				Cert.SaveToBuffer(ref Bts, ref BufferSize);
				SBUtils.__Global.SetLength(ref Bts, BufferSize);
				Result.Add(Bts);
			}
			if (NewCert != null)
			{
				BufferSize = 0;
				NewCert.SaveToBuffer(ref Bts, ref BufferSize);
				SBUtils.__Global.SetLength(ref Bts, BufferSize);
				NewCert.SaveToBuffer(ref Bts, ref BufferSize);
				SBUtils.__Global.SetLength(ref Bts, BufferSize);
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					// Dumps the new certificate's bytes at trace level only.
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCertStorage", "TElLDAPCertStorage", "ToAttribute", "NewCert Value:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCertStorage", "TElLDAPCertStorage", "ToAttribute", Bts, 0, (Bts != null) ? (((Array)Bts).Length - 0) : 0);
				}
				
				Result.Add(Bts);
			}
			
			
			return Result;
		}
		
		/// <summary>
		/// Loads at most once per instance. FLoaded is set only after a successful load, so a
		/// failed bind or search is retried on the next call.
		/// </summary>
		protected internal void LoadFromLDAP()
		{
			if (this.FLDAPSClient == null)
			{
				throw new EElLDAPCertStorageError("You must set LDAPSClient property first");
			}
			
			
			if (FLoaded)
			{
				return;
			}
			
			
			SBLDAPSClient.TElLDAPResponse Response = null;
			
			SBLDAPSCore.TElLDAPPartialAttribute Attribute = null;
			
			SBX509.TElX509Certificate Cert = null;
			
			byte[] Bts = null;
			
			object temp = null;
			
			int I = 0;
			int J = 0;
			// The cache is emptied, freeing each certificate, before the bind. If bind or search
			// then fails, readers see no certificates until a later load succeeds.
			FSharedResource.WaitToWrite();
			try
			{
				while (FCertificateList.Count > 0)
				{
					temp = FCertificateList.Extract(FCertificateList[0]);
					SBUtils.__Global.FreeAndNil(ref temp);
				}
				FLDAPSClient.Bind();
				// Search takes no arguments, so the base DN, filter and scope come from the
				// client's own settings.
				Response = FLDAPSClient.Search();
				if ((Response != null) && (Response.Count > 0))
				{
					for (I = 0; I <= (int)(Response.Count - 1); I++)
					{
						// Only messages with code 100 are read, and those are the ones cast to
						// TElLDAPSearchEntryMessage; other messages in the response are skipped.
						if (Response[I].Code == 100)
						{
							Attribute = (Response[I] as SBLDAPSCore.TElLDAPSearchEntryMessage).get_ByType("userCertificate;binary");
							if (Attribute == null)
							{
								Attribute = (Response[I] as SBLDAPSCore.TElLDAPSearchEntryMessage).get_ByType("userCertificate");
							}
							
							if (Attribute != null)
							{
								for (J = 0; J <= (int)(Attribute.Count - 1); J++)
								{
									Bts = Attribute[J].Value;
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCertStorage", "TElLDAPCertStorage", "LoadFromLDAP", "Cert Value:");
										SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "LDAP", "SBLDAPCertStorage", "TElLDAPCertStorage", "LoadFromLDAP", Bts, 0, (Bts != null) ? (((Array)Bts).Length - 0) : 0);
									}
									
									Cert = new SBX509.TElX509Certificate();
									// A value that does not parse as a certificate is freed and
									// skipped, unless DefaultExceptionHandler asks for the
									// exception to be rethrown.
									try
									{
										Cert.LoadFromBuffer(Bts, 0, (Bts != null) ? (((Array)Bts).Length - 0) : 0);
										FCertificateList.Add(Cert);
									}
									catch (System.Exception E)
									{
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
											throw;
										temp = Cert;
										SBUtils.__Global.FreeAndNil(ref temp);
										Cert = (SBX509.TElX509Certificate)temp;
									}
								}
							}
						}
					}
				}
				FLoaded = true;
			}
			finally
			{
				// The response is freed, the client unbound and the lock released even when
				// loading fails partway.
				temp = Response;
				SBUtils.__Global.FreeAndNil(ref temp);
				Response = (SBLDAPSClient.TElLDAPResponse)temp;
				FLDAPSClient.Unbind();
				FSharedResource.Done();
			}
		}
		
		protected internal override int GetCount()
		{
			// Load failures are swallowed here unless the handler rethrows, so a failed load
			// yields the current count, which can be 0.
			try
			{
				LoadFromLDAP();
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			
			
			FSharedResource.WaitToRead();
			try
			{
				return FCertificateList.Count;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		protected internal void SetLDAPSClient(SBLDAPSClient.TElLDAPSClient Value)
		{
			FLDAPSClient = Value;
		}
		
		public override SBX509.TElX509Certificate GetCertificates(int Index)
		{
			// Unlike GetCount, a load failure propagates to the caller here.
			LoadFromLDAP();
			FSharedResource.WaitToRead();
			try
			{
				// An out-of-range index returns null rather than throwing.
				if ((Index < 0) || (Index >= (int)FCertificateList.Count))
				{
					return null;
				}
				else
				{
					return FCertificateList[Index] as SBX509.TElX509Certificate;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// AOwner is not used; both constructors set the default attribute name and create the
		/// empty cache.
		/// </summary>
		public TElLDAPCertStorage(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			FLoaded  = false;
			FCertAttributeName = "userCertificate;binary";
			FCertificateList = new SBLists.TSBDisposableObjectList();
		}
		
		public TElLDAPCertStorage() : base()
		{
			FLoaded  = false;
			FCertAttributeName = "userCertificate;binary";
			FCertificateList = new SBLists.TSBDisposableObjectList();
		}
		
		/// <summary>
		/// Under the write lock, each certificate is extracted and freed before the list itself is
		/// freed.
		/// </summary>
		public override void Destroy()
		{
			
			FSharedResource.WaitToWrite();
			try
			{
				SBX509.TElX509Certificate FCertificateList__item = null;
				
				object temp = null;
				while (FCertificateList.Count > 0)
				{
					FCertificateList__item = FCertificateList.Extract(FCertificateList[0]) as SBX509.TElX509Certificate;
					temp = FCertificateList__item;
					SBUtils.__Global.FreeAndNil(ref temp);
					FCertificateList__item = (SBX509.TElX509Certificate)temp;
				}
				temp = FCertificateList;
				SBUtils.__Global.FreeAndNil(ref temp);
				FCertificateList = (SBLists.TSBDisposableObjectList)temp;
			}
			finally
			{
				FSharedResource.Done();
			}
			SBUtils.__Global.ReleaseString(ref FCertAttributeName);
			base.Destroy();
		}
		
		public override SBX509.TSBCertificateValidity Validate(SBX509.TElX509Certificate Certificate, ref int Reason, bool CheckCACertDates, DateTime ValidityMoment)
		{
			// Reason is set to 1 before loading; base.Validate receives it by reference and may
			// change it.
			Reason = 1;
			LoadFromLDAP();
			SBX509.TSBCertificateValidity Result = base.Validate(Certificate, ref Reason, CheckCACertDates, ValidityMoment);
			return Result;
		}
		
		public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
			SBLDAPSCore.TElLDAPPartialAttribute[] Attrs = null;
			LoadFromLDAP();
			bool ExceptionThrown = false;
			
			int I = 0;
			
			object temp = Attrs;
			SBUtils.__Global.SetLength(ref temp, 1);
			Attrs = (SBLDAPSCore.TElLDAPPartialAttribute[])temp;
			FSharedResource.WaitToWrite();
			try
			{
				// If an equal certificate is already cached, the method returns without contacting
				// the server. The finally block still runs on that path.
				for (I = 0; I <= (int)(FCertificateList.Count - 1); I++)
				{
					if (X509Certificate.Equals(FCertificateList[I] as SBX509.TElX509Certificate))
					{
						return;
					}
				}
				ExceptionThrown = false;
				// The first attempt replaces the entry's attribute with all cached certificates
				// plus the new one.
				Attrs[0] = ToAttribute(X509Certificate, SBLDAPSCore.TSBLDAPModifyOperation.moReplace);
				FLDAPSClient.Bind();
				try
				{
					FLDAPSClient.Modify(FLDAPSClient.BaseDN, Attrs);
				}
				catch (SBLDAPSCore.EElLDAPSClientError E)
				{
					// LDAP result code 32 is noSuchObject, meaning the entry at BaseDN does not
					// exist. Any other client error propagates.
					if (E.ErrorCode == 32)
					{
						ExceptionThrown = true;
					}
					else
					{
						throw;
					}
				}
				
				if (ExceptionThrown)
				{
					temp = Attrs[0];
					SBUtils.__Global.FreeAndNil(ref temp);
					Attrs[0] = (SBLDAPSCore.TElLDAPPartialAttribute)temp;
					// The replace attribute is freed and rebuilt with the add operation, so that
					// the entry is created at BaseDN holding all the certificates.
					Attrs[0] = ToAttribute(X509Certificate, SBLDAPSCore.TSBLDAPModifyOperation.moAdd);
					FLDAPSClient.Add(FLDAPSClient.BaseDN, Attrs);
				}
				// The certificate joins the cache only after the server write succeeds, and chains
				// are marked for rebuilding.
				FCertificateList.Add(X509Certificate);
				FRebuildChains = true;
			}
			finally
			{
				// Attrs[0] is freed whether or not a write happened; on the early duplicate return
				// it is still null.
				temp = Attrs[0];
				SBUtils.__Global.FreeAndNil(ref temp);
				Attrs[0] = (SBLDAPSCore.TElLDAPPartialAttribute)temp;
				SBLDAPCertStorage.__Global.ReleaseArributes(ref Attrs);
				FLDAPSClient.Unbind();
				FSharedResource.Done();
			}
		}
		
		public override void Remove(int Index)
		{
			SBLDAPSCore.TElLDAPPartialAttribute[] Attrs = null;
			LoadFromLDAP();
			
			SBX509.TElX509Certificate Cert = null;
			
			
			object temp = Attrs;
			SBUtils.__Global.SetLength(ref temp, 1);
			Attrs = (SBLDAPSCore.TElLDAPPartialAttribute[])temp;
			FSharedResource.WaitToWrite();
			try
			{
				// An out-of-range index is ignored silently.
				if ((Index < 0) || (Index >= (int)FCertificateList.Count))
				{
					return;
				}
				
				Cert = FCertificateList[Index] as SBX509.TElX509Certificate;
				// The certificate leaves the cache before the server write, and the replace then
				// sends only the ones that remain. When none remain, the replace carries no
				// values, which LDAP treats as deleting the attribute.
				FCertificateList.Remove(Cert);
				Attrs[0] = ToAttribute(null, SBLDAPSCore.TSBLDAPModifyOperation.moReplace);
				FLDAPSClient.Bind();
				FLDAPSClient.Modify(FLDAPSClient.BaseDN, Attrs);
				FRebuildChains = true;
			}
			finally
			{
				temp = Attrs[0];
				SBUtils.__Global.FreeAndNil(ref temp);
				Attrs[0] = (SBLDAPSCore.TElLDAPPartialAttribute)temp;
				SBLDAPCertStorage.__Global.ReleaseArributes(ref Attrs);
				FLDAPSClient.Unbind();
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// Setting a new client does not reset FLoaded, so a cache already loaded from the old
		/// client is kept.
		/// </summary>
		public SBLDAPSClient.TElLDAPSClient LDAPSClient
		{
			get { return FLDAPSClient; }
			set
			{
				SetLDAPSClient(value);
			}
		}
		
		/// <summary>
		/// Changing this affects only what Add and Remove write; it does not change what is loaded.
		/// </summary>
		public string CertAttributeName
		{
			get { return FCertAttributeName; }
			set
			{
				FCertAttributeName = value;
			}
		}
		
		/// <summary>
		/// Type descriptor that creates storages by class. Instance is its single shared object,
		/// and both Create overloads match the public constructors.
		/// </summary>
		public new class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
		{
			public static readonly SBLDAPCertStorage.TElLDAPCertStorage.MetaClass Instance = new SBLDAPCertStorage.TElLDAPCertStorage.MetaClass();
			
			protected internal MetaClass() : base()
			{
			}
			
			
			public override Type ActualType() {return typeof(SBLDAPCertStorage.TElLDAPCertStorage);}
			public object Create(SBBaseClasses.TSBComponentBase AOwner) { return new SBLDAPCertStorage.TElLDAPCertStorage(AOwner);}
			public object Create() { return new SBLDAPCertStorage.TElLDAPCertStorage();}
		}
		
		public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass() {return TElLDAPCertStorage.MetaClass.Instance;}
	}
}
