namespace sbx200d {
    using System.Net.Sockets;
    using System.Collections;

    [Cg("KMIPObjectList","KMIPObject")]
    public class KMIPObjectList : gj, System.Collections.IList {
        /// <summary>
        /// Returns a new instance of this same list type rather than of the base type.
        /// </summary>
        public override gj Sv() => new KMIPObjectList();
        public override gH Sx() => new THF();

        public KMIPObjectList() : base() {
        }

        public override void SU() => base.SU();

        public override void CR(gj list) {
            // A list of any other type makes ga.y() run before the base call.
            if (!(list is KMIPObjectList)) ga.y();
            base.CR(list);
        }
    }
}
