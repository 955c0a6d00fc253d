using System;




using SBBaseClasses;

using SBConstants;

using SBDumper;


using SBLists;


using SBStrUtils;

using SBUtils;


using SBKMIPUtils;

namespace SBKMIPUtils
{
	/// <summary>
	/// Shared KMIP constants. Each region lists the values of one kind, and the values must stay
	/// distinct within their region.
	/// </summary>
	public class __Global
	{
		#region Nested type: TElKMIPImportExportObjectType
		
		/// <summary>
		/// Import/Export object type.
		/// </summary>
		public const short sotUnknown = 0; // Unknown.
		
		/// <summary>
		/// Certificates.
		/// </summary>
		public const short sotCertificates = 1;
		
		/// <summary>
		/// Symmetric Keys
		/// </summary>
		public const short sotSymKeys = 2;
		
		/// <summary>
		/// Public Keys
		/// </summary>
		public const short sotPublicKeys = 3;
		
		/// <summary>
		/// Private Keys
		/// </summary>
		public const short sotPrivateKeys = 4;
		
		/// <summary>
		/// Secret data
		/// </summary>
		public const short sotSecretData = 5;
		#endregion
		
		#region Nested type: TElKMIPObjectsKind
		
		/// <summary>
		/// Objects kinds for KMIP server control messages.
		/// </summary>
		public const short sokCertificate = 0;
		
		/// <summary>
		/// Keys (symmetric and private/public keys).
		/// </summary>
		public const short sokKey = 1;
		
		/// <summary>
		/// Something else, e.g. non-certificate objects.
		/// </summary>
		public const short sokOther = 2;
		#endregion
		
		#region Nested type: TElKMIPObjectsState
		
		/// <summary>
		/// Objects states for KMIP server control messages.
		/// </summary>
		public const short sosAll = 0;
		
		/// <summary>
		/// Objects that are online, meaning not archived.
		/// </summary>
		public const short sosOnline = 1;
		
		/// <summary>
		/// Archived objects.
		/// </summary>
		public const short sosArhived = 2;
		#endregion
		
		#region Nested type: TElKMIPAttributeDataType
		
		/// <summary>
		/// Data type of the specific KMIP attribute.
		/// </summary>
		public const short sdtString = 0;
		
		/// <summary>
		/// Integer.
		/// </summary>
		public const short sdtInteger = 1;
		
		/// <summary>
		/// DateTime
		/// </summary>
		public const short sdtDateTime = 2;
		
		/// <summary>
		/// Bool.
		/// </summary>
		public const short sdtBool = 3;
		
		/// <summary>
		/// Byte Array.
		/// </summary>
		public const short sdtByteArray = 4;
		#endregion
	}
	
	
	public class Unit : __Global
	{
	}
}
