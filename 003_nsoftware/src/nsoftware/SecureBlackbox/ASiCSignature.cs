namespace nsoftware.SecureBlackbox
{
	/// <summary>The public wrapper of Core.AsicSignature (written from ASiCSignatureList's and the components' calls).</summary>
	public class ASiCSignature : System.ICloneable
	{
		Core.AsicSignature obj;
		internal ASiCSignature(Core.AsicSignature o) { obj = o; }
		internal Core.AsicSignature Unwrap() { return obj; }
		public object Clone() { return new ASiCSignature((Core.AsicSignature)obj.CloneObject()); }
	}
}
