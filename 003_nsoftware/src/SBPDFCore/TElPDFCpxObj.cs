/*
 * Keeps the whitespace written before an object as an index into the owning file's table of
 * whitespace byte sequences. The index starts at the one for the file's newline bytes.
 */
namespace SBPDFCore
{
public class TElPDFCpxObj	: TElPDFObject
{

	public TElPDFCpxObj(TElPDFFile Owner) : base(Owner)
	{
		FSpBeforeIndex = Owner.GetWhitespaceBytesIndex(Owner.NewLineBytes);
	}

	public override void Destroy()
	{
		FSpBeforeIndex = -1;
		base.Destroy();
	}

	protected internal int FSpBeforeIndex;

	protected internal byte[] GetBefore()
	{
		byte[] result;
		result = FFile.GetWhitespaceBytes(FSpBeforeIndex);
		return result;
	}

	protected internal void SetBefore(byte[] Value)
	{
		// Only the index is kept. Before reads the bytes back from the file each time.
		FSpBeforeIndex = FFile.GetWhitespaceBytesIndex(Value);
	}
	
	public byte[] Before
	{
		get
		{
			return GetBefore();
		}
		set
		{
			SetBefore(value);
		}
	}
}

}
