/*
 * Declares an empty public constructor for the partial __Global class.
 */
namespace SBSSHConstants
{
    public partial class __Global
    {
        public __Global()
        {
        }
    }
}
