/*
 * Builds a typed list of AsicSignature items on top of sbJ0.ObjectList: the factory overrides
 * supply new lists and items of these types, and GetSignature casts stored items back to
 * AsicSignature.
 */
using System.Collections;

namespace sbx200N
{

    [sbJ0.ListType("ASiCSignatureList", "ASiCSignature")]
    public class AsicSignatureList : sbJ0.ObjectList, IList {

        public override sbJ0.ObjectList CreateList() {
            return new sbx200N.AsicSignatureList();
        }

        public override sbJ0.ListItem CreateItem() {
            return new sbx200N.AsicSignature();
        }

        public sbx200N.AsicSignature GetSignature(int index) {
            return (sbx200N.AsicSignature)GetItem(index);
        }

        public AsicSignatureList() {}

        public override void Reset() {
            base.Reset();
        }

        /// <summary>
        /// Any source that is not an AsicSignatureList goes to the type-mismatch error call before
        /// the base copy.
        /// </summary>
        public override void Assign(sbJ0.ObjectList source) {
            if (!(source is sbx200N.AsicSignatureList))
                sbJ0.Errors.RaiseTypeMismatch();
            base.Assign(source);
        }

    }
}
