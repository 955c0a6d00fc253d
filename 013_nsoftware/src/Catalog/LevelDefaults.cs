/*
 * Assigns 0, 1 and 2 once, from a static constructor that runs before the class is first used.
 */
namespace Catalog {
  internal sealed class LevelDefaults : LevelBase {
    static LevelDefaults() {
      p = 0;
      W = 1;
      L = 2;
    }
  }
}
