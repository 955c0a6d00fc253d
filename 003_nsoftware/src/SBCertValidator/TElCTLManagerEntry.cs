/*
 * Finds issuing CA certificates for a given certificate by consulting a certificate trust list
 * fetched over HTTP(S) from a base URL. FindCACertificate takes a write lock, loads the list on
 * first use through DownloadCTL, then matches entries by authority key identifier or by a hash of
 * the issuer name. For each match it fetches the certificate through DownloadCert if it is not
 * already held. The list and the downloaded certificates stay cached on the entry, so later
 * lookups reuse them.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBHTTPSClient;
using SBX509;
using SBCustomCertStorage;

namespace SBCertValidator
{

	// -----------------------------------------------------------------------------
	// TElCTLManagerEntry
	// -----------------------------------------------------------------------------

	public class TElCTLManagerEntry : TSBDisposableBase
	{
		
		
		
		/// <summary>
		/// Base URL that both the list name and the per-certificate file names are appended to, so
		/// it is expected to end with a path separator.
		/// </summary>
		protected internal string FCtlURL;

		protected internal TElCTL FCtl;

		protected internal TElCTLManager FOwner;

		/// <summary>
		/// Pooled lock acquired in the constructor and returned to the pool in Destroy.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FLock;
		
		public string CtlURL
		{
			get
			{
				return FCtlURL;
			}
			
			set
			{
				FCtlURL = value;
			}
		}

		public TElCTLManager Owner
		{
			get
			{
				return FOwner;
			}
			
			set
			{
				FOwner = value;
			}
		}

		/// <summary>
		/// Any previous list is freed and a new empty one is assigned before the request, so FCtl
		/// is alive afterwards even if the download fails. Errors are swallowed, leaving that empty
		/// list, and FindCACertificate will not download it again.
		/// </summary>
		protected internal void DownloadCTL(TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			TElHTTPSClient HTTP;
			int res;
			System.IO.MemoryStream ms;

			if (SBUtils.__Global.IsAlive(FCtl))
			{
				object Tempjump20907 = FCtl;
				SBUtils.__Global.FreeAndNil(ref Tempjump20907);
				FCtl = (TElCTL)Tempjump20907;
			}
			FCtl = new TElCTL();
			try
			{
				HTTP = new TElHTTPSClient();
				ms = new System.IO.MemoryStream();
				try
				{
					HTTP.AutoValidateCertificates = false;
					HTTP.TLSSessionGroup = Validator.TLSSessionGroup;
					HTTP.TLSSessionLifetime = Validator.TLSSessionLifetime;
					HTTP.UseSSLSessionResumption = Validator.UseTLSSessionResumption;
					HTTP.OutputStream = ms;
					HTTP.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.HandleEmptyCertificateValidate);
					res = HTTP.Get(FCtlURL + "authroot.stl");
					// Only a 2xx status is parsed; otherwise the list stays empty.
					if ((res >= 200) && (res < 300))
					{
						// Rewinds the buffered response so loading reads it from the start.
						HTTP.OutputStream.Position = 0;
						FCtl.LoadFromStream(HTTP.OutputStream, Validator, PinnedTrusted);
					}
				}
				finally
				{
					object Tempjump20908 = HTTP;
					SBUtils.__Global.FreeAndNil(ref Tempjump20908);
					HTTP = (TElHTTPSClient)Tempjump20908;
					object Tempjump20909 = ms;
					SBUtils.__Global.FreeAndNil(ref Tempjump20909);
					ms = (System.IO.MemoryStream)Tempjump20909;
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Fetches one listed certificate, named after the item's hash, and stores it in Item.FCert
		/// only if the body is under 8192 bytes and hashes, under the list's hash algorithm, to
		/// Item.Hash. Any failure leaves the item without a certificate.
		/// </summary>
		protected internal void DownloadCert(TElX509CertificateValidator Validator, TElCTLItem Item)
		{
			TElHTTPSClient HTTP;
			int res;
			System.IO.MemoryStream ms;
			TElX509Certificate Cert;

			if (SBUtils.__Global.IsAlive(Item.FCert))
			{
				return;
			}

			string FileName = SBBufferUtils.__Global.BinaryToString(Item.Hash) + ".crt";
			try
			{
				HTTP = new TElHTTPSClient();
				ms = new System.IO.MemoryStream();
				try
				{
					HTTP.AutoValidateCertificates = false;
					HTTP.TLSSessionGroup = Validator.TLSSessionGroup;
					HTTP.TLSSessionLifetime = Validator.TLSSessionLifetime;
					HTTP.UseSSLSessionResumption = Validator.UseTLSSessionResumption;
					HTTP.OutputStream = ms;
					HTTP.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.HandleEmptyCertificateValidate);
					res = HTTP.Get(FCtlURL + FileName);
					if ((res >= 200) && (res < 300))
					{
						HTTP.OutputStream.Position = 0;
						if ((SBStreams.__Global.StreamSize(HTTP.OutputStream) < 8192) && SBBufferUtils.__Global.CompareContent(SBHashFunction.TElHashFunction.Hash(FCtl.FHashAlgorithm, ms.ToArray(), 0, (int)ms.Length), Item.Hash))
						{
							Cert = new TElX509Certificate((TSBComponentBase)null);
							try
							{
								Cert.LoadFromStream(HTTP.OutputStream, 0);
								Cert.Source = 5;
								Item.FCert = Cert;
							}
							catch (System.Exception)
							{
								object Tempjump20910 = Cert;
								SBUtils.__Global.FreeAndNil(ref Tempjump20910);
								Cert = (TElX509Certificate)Tempjump20910;
							}
						}
					}
				}
				finally
				{
					object Tempjump20911 = HTTP;
					SBUtils.__Global.FreeAndNil(ref Tempjump20911);
					HTTP = (TElHTTPSClient)Tempjump20911;
					object Tempjump20912 = ms;
					SBUtils.__Global.FreeAndNil(ref Tempjump20912);
					ms = (System.IO.MemoryStream)Tempjump20912;
				}
			}
			catch (System.Exception)
			{
			}
		}

		protected internal void HandleEmptyCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvOk;
		}

		public TElCTLManagerEntry()
			: base()
		{
			FLock = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FCtl = null;
			FCtlURL = "";
		}

		public override void Destroy()
		{
			object Tempjump20913 = FCtl;
			SBUtils.__Global.FreeAndNil(ref Tempjump20913);
			FCtl = (TElCTL)Tempjump20913;
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FLock);
			base.Destroy();
		}

		public bool FindCACertificate(SBX509.TElX509Certificate Cert, SBLists.ArrayList List, TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			bool Result;
			int i;
			byte[] FMD5;
			byte[] FHashIdx;
			byte[] Issuer;
			TElCTLItem Item;

			Result = false;
			// A write lock rather than a read lock, because the lookup may replace FCtl and assign
			// downloaded certificates to its items.
			FLock.WaitToWrite();
			try
			{
				if (SBUtils.__Global.IsAlive(FCtl) == false)
				{
					this.DownloadCTL(Validator, PinnedTrusted);
				}

				FHashIdx = SBBufferUtils.__Global.CloneArray(Cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
				Issuer = Cert.EncodedIssuer;
				FMD5 = SBHashFunction.TElHashFunction.Hash(28930, Issuer, 0, (Issuer != null ? Issuer.Length : 0));
				for (i = 0; i <= FCtl.Count - 1; i++)
				{
					// Because && binds tighter than ||, an entry matches when a non-empty key
					// identifier equals its KeyID, or when the issuer hash equals its
					// SubjectMD5Hash.
					if (((FHashIdx != null ? FHashIdx.Length : 0) > 0) && SBBufferUtils.__Global.CompareContent(FCtl[i].KeyID, FHashIdx) || SBBufferUtils.__Global.CompareContent(FCtl[i].SubjectMD5Hash, FMD5))
					{
						Item = FCtl[i];
						if (SBUtils.__Global.IsAlive(Item.Cert) == false)
						{
							this.DownloadCert(Validator, Item);
						}

						if (SBUtils.__Global.IsAlive(Item.Cert))
						{
							// Only entries whose certificate actually loaded are added to List.
							List.Add(Item.Cert);
						}

						// Set for every matching entry, even when its certificate could not be
						// fetched, so true does not guarantee List grew.
						Result = true;
					}
				}
			}
			finally
			{
				FLock.Done();
			}
			return Result;
		}
	}
}
