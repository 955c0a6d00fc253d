/*
 * Wraps a DpG: r() parses the header and must run before any other call. After that, x() and V()
 * expose the file entries, and e() extracts whole folders that contain at least one selected file.
 * L() handles a file whose f() is false without decoding anything. u() and e(DkS) pass through to
 * the reader's stream methods.
 */
using ipz220c;
namespace ipz220c {
    internal sealed class DpQ {
        private DpG reader = null;

        public DpQ() {
        }

        public void r(DkS input, string password) {
            reader = new DpG(input, password);
            reader.m();
        }

        public int x() {
            int count = reader.eiw.k();
            return count;
        }

        public DNS V(int index) {
            return reader.eiw.i(index);
        }

        /// <summary>
        /// A folder is skipped unless target.Mv accepts one of its eiz indexes. Otherwise its
        /// coders are prepared with target as password source, then it is decoded into a DNZ, which
        /// is closed after each folder.
        /// </summary>
        public void e(DND target, string password, DkS input) {
            for (int folderIndex = 0; folderIndex < reader.E.k(); folderIndex++) {
                DpC folder = reader.E.P(folderIndex);
                bool selected = false;
                for (int index = 0; index < folder.eiz.k(); index++) {
                    if (target.Mv(folder.eiz.t(index))) {
                        selected = true;
                        break;
                    }
                }
                if (!selected) {
                    continue;
                }
                DpG.o(folder, folderIndex, (DNV) target, false, "");
                DNZ output = new DNZ(folder, reader.eiw, target);
                DpG.G(folder, folder.e, password, input, output);
                output.Close();
            }
        }

        /// <summary>
        /// Throws when f() is true. For a selected file, passes Q to Ip, writes a zero-length block
        /// through h when Q is false, then calls ID with -1.
        /// </summary>
        public void L(DND target, int index) {
            DNS file = this.V(index);
            if (file.f()) {
                throw (new Zy("The file is not empty:" + file.T));
            }

            bool selected = target.Mv(index);
            if (!selected) {
                return;
            }

            target.Ip(index, file.Q);
            if (!file.Q) {
                byte[] empty = new byte[0];
                target.h(index, empty, 0, 0);
            }
            target.ID(index, -1);
        }

        public void u() {
            reader.i();
        }

        public void e(DkS input) {
            reader.i(input);
        }
    }
}
