namespace ibe160C {
internal sealed class Ifg:
	MimeMessage    
{
    public Ifg(object license): base(null, license)
    {
    }

    // Returns a new queue item.
    override protected internal MimePart Ez() {
		return new IvY(false, this);
    }
}

}
