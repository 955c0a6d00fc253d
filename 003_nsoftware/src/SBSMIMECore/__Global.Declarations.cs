// Written from its callers (Core/CommonHelpers.cs, which every CamelCase component reaches through Core.ValueUtilities;
// Message.SMimeCAdES.cs): the unit's registration of its part handler, and the merge of a signature's certificates into the
// decoder's storage.
namespace SBSMIMECore
{
	public class __Global
	{
		public static void Initialize()
		{
			SBMIME.__Global.RegisteredMessagePartHandlers.AddHandler(TElMessagePartHandlerSMime.MetaClass.Instance);
		}

		/// <summary>Adds Source's certificates (without private keys) to Dest, made when null; ExcludePresent skips those it holds.</summary>
		public static void MergeCertStorages(ref SBCustomCertStorage.TElCustomCertStorage Dest, SBCustomCertStorage.TElCustomCertStorage Source, bool ExcludePresent)
		{
			if (Dest == null) Dest = new SBCustomCertStorage.TElMemoryCertStorage();
			for (int i = 0; Source != null && i < Source.Count; i++)
				if (!ExcludePresent || !Dest.IsPresent(Source[i])) Dest.Add(Source[i], false);
		}
	}
}
