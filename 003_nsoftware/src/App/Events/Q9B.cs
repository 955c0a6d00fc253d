/*
 * Holds integer constants for ASiC containers (error codes, ids for signing objects, levels,
 * signature types and extraction modes) and a list of container nodes that accepts only
 * ContainerItem entries. The list narrows the base type check when items are checked and casts on
 * read, so both sides of the list deal in ContainerItem.
 */
namespace App.Events
{
public class AsicErrors
{
	/// <summary>
	/// The error codes run consecutively from 16777217 to 16777224, one per failure case.
	/// </summary>
	public const int SB_ERROR_ASIC_UNSUPPORTED_LEVEL = 16777217;
	public const int SB_ERROR_ASIC_UNSUPPORTED_SIGNATURE_FORM = 16777218;
	public const int SB_ERROR_ASIC_UNSUPPORTED_SIGNATURE_TYPE = 16777219;
	public const int SB_ERROR_ASIC_UNSUPPORTED_EXTRACTION_MODE = 16777220;
	public const int SB_ERROR_ASIC_INPUTFILE_NOT_EXISTS = 16777221;
	public const int SB_ERROR_ASIC_OUTPUTFILE_ALREADY_EXISTS = 16777222;
	public const int SB_ERROR_ASIC_CONTAINER_SIGNED = 16777223;
	public const int SB_ERROR_ASIC_CONTAINER_NOT_SIGNED = 16777224;
}
public class AsicSaIds
{
	/// <summary>
	/// Signer, verifier and signature ids are the base value plus 1, 2 and 3.
	/// </summary>
	public const int SB_SA_ID_ASIC_BASE = 8192;
	public const int SB_SA_ID_ASIC_SIGNER = 8193;
	public const int SB_SA_ID_ASIC_VERIFIER = 8194;
	public const int SB_SA_ID_ASIC_SIGNATURE = 8195;
}
}
namespace App.Events
{

[SchemaName("ASiCLevel")]
public class AsicLevel
{
	public const int Level0 = 0;
	public const int Level1 = 1;
	public const int Level2 = 2;
	public const int Level3 = 3;
	public const int Level4 = 4;
	public const int Level5 = 5;
	public const int Level6 = 6;
	public const int Level7 = 7;
	public const int Level8 = 8;
	public const int Level9 = 9;
	public const int Level10 = 10;
	public const int Level11 = 11;
	public const int Level12 = 12;
	public const int Level13 = 13;
	public const int Level14 = 14;
	public const int Level15 = 15;
	public const int Level16 = 16;
	public const int Level17 = 17;
	public const int Level18 = 18;
	public const int Level19 = 19;
	public const int Level20 = 20;
	public const int Level21 = 21;
	public const int Level22 = 22;
	/// <summary>
	/// Shares the value 22 with Level22, so mapping a value back to a name finds two names.
	/// </summary>
	public const int Level22Alias = 22;
}

[SchemaName("ASiCSignatureType")]
public class AsicSignatureType
{
	public const int SignatureType0 = 0;
	public const int SignatureType1 = 1;
	public const int SignatureType2 = 2;
	public const int SignatureType3 = 3;
}

[SchemaName("ASiCExtractionMode")]
public class AsicExtractionMode
{
	public const int ExtractionMode0 = 0;
	public const int ExtractionMode1 = 1;
	public const int ExtractionMode2 = 2;
	public const int ExtractionMode3 = 3;
}
}
namespace App.Events
{

public class ContainerList : ContainerBase, System.Collections.IList
{
	/// <summary>
	/// Casts the base lookup's result: a stored object that is not a ContainerItem throws
	/// InvalidCastException, while a null entry comes back as null.
	/// </summary>
	public ContainerItem GetItem(int a) { return (ContainerItem)_yPB(a); }

	public override void CheckItemType(ContainerNode a)
	{
		// Only ContainerItem instances pass this check; any other ContainerNode, including null,
		// goes to KmipErrors._fKc before the base check runs.
		if (a as ContainerItem == null) {
			KmipErrors._fKc();
		}
		base.CheckItemType(a);
	}
}
}
