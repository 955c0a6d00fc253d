/*
 * Subclass of ipz81cl that adds nothing of its own: each constructor passes its arguments (none, a
 * name, a name and path, or a name and stream) to the matching base constructor.
 */
namespace nsoftware.core {
    using nsoftware.core.j2cs;

    internal class ipz81am : ipz81cl {
        public ipz81am() {
        }

        public ipz81am( string name ) : base(name) {
        }

        public ipz81am( string name, string path ) : base(name, path) {
        }

        public ipz81am( string name, j2cs.ipz81i stream ) : base(name, stream) {
        }
    }
}
