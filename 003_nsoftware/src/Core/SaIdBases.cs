/*
 * Identifier base 2304; the name-value pair ID is that base plus one.
 */
namespace Core {
  public class SaIdBases {
  public const int SB_SA_ID_BASE_BASE = 2304;
  public const int SB_SA_ID_BASE_STRING_NAMEVALUE_PAIR = 2305;
  }
}
