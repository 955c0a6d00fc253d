/*
 * Sealed, instantiable subclass of NativeComponentBase whose constructor only forwards the id and
 * name to the base.
 */
namespace norviNor {
    internal sealed class NativeComponent : NativeComponentBase {

        public NativeComponent(int id, string name) : base(id, name) {

        }
    }
}
