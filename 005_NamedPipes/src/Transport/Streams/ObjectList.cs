using System.Collections;

namespace Transport.Streams {
  internal class ObjectList : ArrayList {
  }
}
