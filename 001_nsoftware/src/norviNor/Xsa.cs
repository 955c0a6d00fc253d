/*
 * A sealed, empty subclass whose Clone returns a shallow memberwise copy.
 */
using Xfa = AeadCipher.CloneableBase;
namespace norviNor {
internal sealed class Xsa : Xfa {
public Xsa() {
}
public override object Clone() {
return MemberwiseClone();
}
}
}
