/*
 * Typed KeyListBase list of CertificateRequest items. CreateList and CreateItem return fresh
 * instances of this list and of CertificateRequest, and CopyFrom passes any source that is not a
 * CertificateRequestList to ErrorUtils.RaiseInvalidTypeError before running the base copy.
 */
namespace CadesSigning
{
	[AttributeNames("CertificateRequestList", "CertificateRequest")]
	public class CertificateRequestList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateList()
		{
			KeyListBase list = new CertificateRequestList();


			return list;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem item = new CertificateRequest();


			return item;
		}

		public CertificateRequestList()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override void CopyFrom(KeyListBase source)
		{
			if (!(source is CertificateRequestList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			base.CopyFrom(source);
		}
	}
}
