/*
 * Holds settings shared by OCSP components: a requestor name, a flag for including certificates, a
 * store of signing certificates and a handler for when a certificate is needed. The requestor name
 * is created in the constructor and freed in Destroy, while the certificate store is only
 * referenced and is cleared there without being freed.
 */
using System;
using SBBaseClasses;
using SBCustomCertStorage;
using SBUtils;
using SBX509Ext;

namespace SBOCSPCommon
{
	public class TElOCSPClass : TSBControlBase
	{
		protected internal bool FIncludeCertificates;
		protected internal TElGeneralName FRequestorName;
		protected internal TElCustomCertStorage FSigningCertStorage;
		protected internal TSBOCSPCertificateNeededEvent FOnCertificateNeeded;
		protected internal void SetSigningCertStorage(TElCustomCertStorage Value)
		{
			FSigningCertStorage = Value;
		}
		public TElOCSPClass(TSBComponentBase AOwner) : base()
		{
			FRequestorName = new TElGeneralName();
		}
		public TElOCSPClass() : this(null)
		{
		}
		public override void Destroy()
		{
			// FreeAndNil takes a ref Object, so the field passes through a local and is then
			// written back as null.
			Object objectRef = FRequestorName;
			SBUtils.__Global.FreeAndNil(ref objectRef);
			FRequestorName = (TElGeneralName)objectRef;
			FSigningCertStorage = null;
			base.Destroy();
		}
		public TElGeneralName RequestorName
		{
			get
			{
				return FRequestorName;
			}
		}
		public bool IncludeCertificates
		{
			get
			{
				return FIncludeCertificates;
			}
			set
			{
				FIncludeCertificates = value;
			}
		}
		public TElCustomCertStorage SigningCertStorage
		{
			get
			{
				return FSigningCertStorage;
			}
			set
			{
				SetSigningCertStorage(value);
			}
		}
		public event TSBOCSPCertificateNeededEvent OnCertificateNeeded
		{
			add
			{
				// Combine builds a new multicast delegate, so several handlers can be attached and
				// called together.
				FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBOCSPCertificateNeededEvent;
			}
			remove
			{
				FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBOCSPCertificateNeededEvent;
			}
		}
	}
}
