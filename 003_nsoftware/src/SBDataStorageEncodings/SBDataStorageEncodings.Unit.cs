/*
 * Declares an empty public Unit class deriving from __Global, adding no members.
 */
namespace SBDataStorageEncodings{
  public class Unit : __Global
  {
  }

  
}
