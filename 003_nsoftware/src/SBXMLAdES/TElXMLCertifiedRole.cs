// Written from the callers: the certified role elements and the timestamp list base the first-commit
// SBXMLAdES files name but no file holds.
using System;
using System.Collections;
using SBUtils;
using SBBaseClasses;
using SBXMLCore;

namespace SBXMLAdES
{
	/// <summary>
	/// XAdES 1.x CertifiedRole: an encapsulated attribute certificate (TElXMLCertifiedRolesList's item).
	/// </summary>
	public class TElXMLCertifiedRole : TElXMLEncapsulatedPKIData
	{
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLCertifiedRole(AVersion);
		}

		public TElXMLCertifiedRole(short AVersion) : base(AVersion, "CertifiedRole")
		{
		}
	}

	/// <summary>
	/// XAdES 1.4.1 CertifiedRole (CertifiedRoleV2): an X509AttributeCertificate child.
	/// </summary>
	public class TElXMLCertifiedRoleV2 : TElXMLAdESElement
	{
		protected internal TElXMLEncapsulatedPKIData FX509AttributeCertificate;

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			return new TElXMLCertifiedRoleV2(AVersion);
		}

		public TElXMLCertifiedRoleV2(short AVersion) : base(AVersion, "CertifiedRole", true)
		{
			FX509AttributeCertificate = new TElXMLEncapsulatedPKIData(AVersion, "X509AttributeCertificate", true);
		}

		public override void Destroy()
		{
			object Obj = FX509AttributeCertificate;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FX509AttributeCertificate = null;
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			if (!(Source is TElXMLCertifiedRoleV2))
				throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			base.Assign(Source);
			FX509AttributeCertificate.Assign(((TElXMLCertifiedRoleV2)Source).FX509AttributeCertificate);
		}

		public override void Clear()
		{
			base.Clear();
			if (FX509AttributeCertificate != null)
				FX509AttributeCertificate.Clear();
		}

		public override bool IsEmpty()
		{
			return FX509AttributeCertificate.IsEmpty();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			TElXMLDOMElement elem = SBXMLSec.__Global.FindChildElementXAdES(Element, "X509AttributeCertificate", FNamespaceURI);
			if (elem != null)
				FX509AttributeCertificate.LoadFromXML(elem);
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if (!FX509AttributeCertificate.IsEmpty())
				TElXMLCustomFormatter.AppendElement(Formatter, Result, FX509AttributeCertificate, Document);
			return Result;
		}

		public TElXMLEncapsulatedPKIData X509AttributeCertificate
		{
			get { return FX509AttributeCertificate; }
		}
	}

	/// <summary>
	/// Storage and release of the timestamps the typed lists (TElXMLTimestampList, TElXMLGenericTimestampList) hold.
	/// </summary>
	public class TElXMLCustomTimestampList : TSBDisposableBase
	{
		protected internal ArrayList FTimestamps;

		public TElXMLCustomTimestampList()
		{
			FTimestamps = new ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			for (int i = 0; i < FTimestamps.Count; i++)
				if (FTimestamps[i] is TElXMLCustomTimestamp)
					((TElXMLCustomTimestamp)FTimestamps[i]).Free();
			FTimestamps.Clear();
		}

		public void Delete(int Index)
		{
			if (FTimestamps[Index] is TElXMLCustomTimestamp)
				((TElXMLCustomTimestamp)FTimestamps[Index]).Free();
			FTimestamps.RemoveAt(Index);
		}

		public int Count
		{
			get { return FTimestamps.Count; }
		}

		public TElXMLCustomTimestamp this[int Index]
		{
			get { return (TElXMLCustomTimestamp)FTimestamps[Index]; }
		}
	}
}
