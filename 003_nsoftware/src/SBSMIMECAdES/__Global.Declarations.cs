// Written from its callers (Core/CommonHelpers.cs, which every CamelCase component reaches through Core.ValueUtilities;
// Message.SMimeCAdES.cs): the unit's registration (the handler class's constructor puts it in place of the plain S/MIME one),
// and the copy of the decryption certificate into the decoder's storage.
namespace SBSMIMECAdES
{
	public class __Global
	{
		public static void Initialize()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElMessagePartHandlerSMimeCAdES).TypeHandle);
		}

		/// <summary>Adds Source's certificate at Index (without its private key) to Dest, made when null.</summary>
		public static void AddCertificate(ref SBCustomCertStorage.TElCustomCertStorage Dest, SBCustomCertStorage.TElCustomCertStorage Source, int Index)
		{
			if (Dest == null) Dest = new SBCustomCertStorage.TElMemoryCertStorage();
			if (Source != null && Index >= 0 && Index < Source.Count) Dest.Add(Source[Index], false);
		}
	}
}
