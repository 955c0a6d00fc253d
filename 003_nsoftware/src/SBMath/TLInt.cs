/*
 * Multi-word integer record: 768 uint digits, used length, sign, disposed flag.
 */
namespace SBMath {
public class TLInt {

	public int Length;
	public bool Sign;
	public uint[] Digits = new uint[768];
	public bool Disposed;

}

}
