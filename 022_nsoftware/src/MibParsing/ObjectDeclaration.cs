/*
 * Plain data record for one declared object: its names, access, numeric status, description, its
 * OID component chain and a parent declaration.
 */
namespace MibParsing
{
    internal sealed class ObjectDeclaration
	{
		#region Fields
        internal string Name;
        internal string Module;
        internal string Access;
		internal int Status;
        internal string Description;
        internal OidComponent Oid;
        internal ObjectDeclaration Parent;
		#endregion
	} // class
} // MibParsing
