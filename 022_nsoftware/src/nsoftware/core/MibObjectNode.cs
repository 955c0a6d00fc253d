/*
 * A MibNode whose given oid text becomes its name and whose kind is 4.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibObjectNode : MibNode {
    internal MibObjectNode(MibTokenizer tokenizer, ipn61i oid)
      :
    base(tokenizer, oid, 4) {
    }
  }
}
