namespace nsoftware.SecureBlackbox {
    // Written from its callers (CRLEntryInfoList wraps the engines' Core.CrlEntryInfo items as CRLEntryInfo and unwraps
    // them; CRLManager.EntryInfo hands out the selected entry): the public entry keeps the engine's item; Clone copies it.
    public class CRLEntryInfo : System.ICloneable {
        private readonly Core.CrlEntryInfo obj;

        internal CRLEntryInfo(Core.CrlEntryInfo obj) {
            this.obj = obj;
        }

        internal Core.CrlEntryInfo Unwrap() {
            return obj;
        }

        public object Clone() {
            Core.CrlEntryInfo copy = new Core.CrlEntryInfo();
            copy.CopyFrom(obj);
            return new CRLEntryInfo(copy);
        }
    }
}
