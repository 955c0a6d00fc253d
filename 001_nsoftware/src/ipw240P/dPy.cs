/*
 * Declares dPy, a sealed subclass of dPH with only a public parameterless constructor.
 */
namespace ipw240P {
internal sealed class dPy : dPH
{
	public dPy()
	{
	}
}
}
