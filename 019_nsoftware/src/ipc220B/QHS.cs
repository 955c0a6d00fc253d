/*
 * Inserts queued EncryptedKey XML into output that has already been encrypted. tg joins the key
 * XPaths into one comma list and starts processing. Fw forwards every event to the base before
 * checking end events, and a matching end event writes the key XML stored at the same position as
 * its XPath. All writes go to the parent's Eb and DX also runs the parent's DX, so the parent
 * collects the final text.
 */
namespace ipc220B {
    internal sealed class QHS : QHj {
        QHD parent;
        jEz keyContents;
        jEz keyPaths;
        jEW outputLog = new jEW();
        public QHS() : base(null, new object()) {
        }

        public void tg(QHD owner, jEz contents, jEz paths) {
            parent = owner;
            keyContents = contents;
            keyPaths = paths;
            jEW pathList = new jEW();
            for (int i = 0; i < keyPaths.f(); i++) {
                if (pathList.N() > 0) {
                    pathList.Q(",");
                }
                pathList.Q(keyPaths.wh(i));
            }
            G(pathList.Q());
            O(2);
            outputLog.a();

            ((QUz)this).W(QQ("Starting to insert EncryptedKeys. XPaths: {0}.", pathList.Q()));

            QL(0, 0);

            W();

            QL(100, 0);
            ((QUz)this).W("EncryptedData generated.");
            LogOutput();
        }

        private void LogOutput() {
            ((QUz)this).e("Encrypted XML with encrypted keys:");
            ((QUz)this).e(outputLog.Q());
            outputLog.a();
        }

        protected internal override void Fw(int eventType, string text, string name, string prefix, string namespaceUri) {
            Qm(jAU.vA(text).Length, 0);
            base.Fw(eventType, text, name, prefix, namespaceUri);
            // If any queued path is "/", only that entry is used, and it is written at the end
            // event where L() returns 1; the other paths are then not consulted.
            if (keyPaths.wu("/") != -1) {
                if (eventType == 2 && L() == 1) {
                    string content = keyContents.wh(keyPaths.wu("/"));
                    ((QUz)this).W(QQ("Inserting EncryptedKey at XPath \"/\", content: {0}.", content));
                    Eb(0, content);
                }
            } else {
                if (eventType == 2) {
                    QUo context = x();
                    if (context.p()) {
                        // The content is chosen by the position of the current path d() within
                        // keyPaths. This relies on keyContents and keyPaths having grown in pairs.
                        string content = keyContents.wh(keyPaths.wu(d()));
                        ((QUz)this).W(ty("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", d(), content));
                        Eb(0, content);
                    }
                }
            }
        }

        protected internal override void DX() {
            base.DX();
            parent.DX();
        }

        protected internal override void Eb(int channel, string text) {
            if (((QUz)this).Q() != null && ((QUz)this).Q().Dz() == 3) {
                outputLog.Q(text);
            }
            parent.Eb(channel, text);
        }
    }
}
