namespace SBUnicode
{
	/// <summary>
	/// Holds no members of its own; it exists so code can import the unit's constants with a static
	/// using.
	/// </summary>
	public class Unit : __Global
	{
		// zero-length unit
	}
}
