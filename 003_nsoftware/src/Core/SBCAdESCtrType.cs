namespace Core
{
#region CAdESSignatureType

	[ClassName("CAdESSignatureType")]
	public class CadesSignatureType
	{
		public const int csstUnknown = 0;      // Unknown signature type
		public const int csstMain = 1;         // Main signature
		public const int csstCountersignature = 2;        // Countersignature
		public const int csstTimestamp = 3;    // TSP timestamp
	}

	#endregion

	#region CAdESCompatibilityErrors

	[ClassName("CAdESCompatibilityErrors")]
	public class CadesCompatibilityErrors
	{
		//Definitions regarding incompatibility with original CAdES standard
		public const int CompatibilityErrorBit0 = 1;  //Error inside Unsigned Attributes
		public const int CompatibilityErrorBit1 = 2; //Invalid ESSCertificate Usage
		public const int CompatibilityErrorBit2 = 4; //Rereferencing previously referenced certificates

		//Definitions regarding incompatibility with original XAdES standard
		public const int CompatibilityErrorBit3 = 8;   //Missing Reference element in SignedInfo
		public const int CompatibilityErrorBit4 = 16;  //Missing CanonicalizationAlgorithm element in SignedInfo
		public const int CompatibilityErrorBit5 = 32;  //Wrong CanonicalizationAlgorithm element in SignedInfo
		public const int CompatibilityErrorBit6 = 64;  //Wrong ReferencedData element in SignedProperties
		public const int CompatibilityErrorBit7 = 128; //Missing ReferencedData element in SignedProperties
		public const int CompatibilityErrorBit8 = 256; //Wrong SignedSignatureProperties element in SignedProperties
		public const int CompatibilityErrorBit9 = 512; //Well formed HTTP URIs in ReferencedData element in SignedProps
		public const int CompatibilityErrorBit10 = 1024; //Wrong presence of Id attribute in KeyInfo element
		public const int CompatibilityErrorBit11 = 2048; //Circular inclusion of validation data
		public const int CompatibilityErrorBit12 = 4096; //XEnc is not supported
		public const int CompatibilityErrorBit13 = 8192;// Certificate Compromised
		public const int CompatibilityErrorBit14 = 16384;// Onsite SigningTime
		public const int CompatibilityErrorBit15 = 32768;// Onsite Certificate Reference
		public const int CompatibilityErrorBit16 = 65536;// Error during validation
	}

	#endregion

	#region CAdESUpgradeKinds

	[ClassName("CAdESUpgradeKinds")]
	public class CadesUpgradeKinds
	{
		public const int UpgradeBit8 = 0x00000100;
		public const int UpgradeBit9 = 0x00000200;
		public const int UpgradeMask = 0x000000FF;
		public const int UpgradeBits8And9 = 0x00000300;
	}
	#endregion
}
