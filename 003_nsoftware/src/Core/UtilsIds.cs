/*
 * Holds the base identifier constant for the utilities group.
 */
namespace Core
{
    public class UtilsIds
    {
        public const int SB_SA_ID_UTILS_BASE = 37120;
    }
}
