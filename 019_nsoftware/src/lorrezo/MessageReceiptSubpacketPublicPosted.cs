/*
 * Declares a sealed oCo subclass that adds only an empty public constructor.
 */
using nsoftware.IPWorksEncrypt;

using lorrezo;
namespace lorrezo {
  internal sealed class MessageReceiptSubpacketPublicPosted : oCo {
    
public MessageReceiptSubpacketPublicPosted(){
}

}

}
