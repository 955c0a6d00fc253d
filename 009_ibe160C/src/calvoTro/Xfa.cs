/*
 * A stateless maker of Xff walkers: H passes parent, node and start index straight to the Xff
 * constructor.
 */
namespace calvoTro {
    internal sealed class Xfa : fC {
        public Xfa() {
        }

        /// <summary>Create a new Xff.</summary>
        public Xff H(Xff parent, XfX node, int index) {
            return new Xff(parent, node, index);
        }
    }
}
