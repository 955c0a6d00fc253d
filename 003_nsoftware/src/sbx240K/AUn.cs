/*
 * Pairs a container AUA with a long handle and a flag, and answers questions about the container's
 * deepest element. QU passes the root element to the owner's s, walks nM links to the last
 * element, and returns that element only when its nA() is true. u, D and m first check the
 * container's runtime type, then cast QU's result to AEf or AEz and test it. F, O and e return
 * bytes from that element. Every query treats a null result from QU as false or as an empty array.
 */
using SBBaseClasses;
using SBConstants;
using SBUtils;


namespace sbx240k
{
    internal sealed class AUn : TSBDisposableBase
    {
        protected internal long t;
        protected internal AUA k;
        protected internal bool n;
        protected internal System.Collections.ArrayList fzh;

        protected internal AEM QU(AUA container)
        {
            container.C.s(container.a());
            AEM item = container.a();
            // Walks nM links until one is null, so the result is the innermost element; with no
            // links it is the root.
            while (item.nM() != null)
                item = item.nM();
            if ((item != null) && item.nA())
                return item;
            else
                return null;
        }

        public AUn(long handle, AUA container, bool flag)
        {
            this.t = handle;
            k = container;
            n = flag;
            fzh = new System.Collections.ArrayList();
        }

        public override void Destroy()
        {
            // FreeAndNil works through an object local, and the cast back stores null in fzh.
            object obj = fzh;
            SBUtils.__Global.FreeAndNil(ref obj);
            fzh = (System.Collections.ArrayList)obj;
            base.Destroy();
        }

        public bool b()
        {
            return k is AUB;
        }

        public bool u()
        {
            AUn self = this;
            bool result = false;
            if (k is AUB)
            {
                // This is a hard cast, so an element that is not an AEf throws
                // InvalidCastException instead of giving false.
                AEf item = (AEf)(self.QU(k));
                // The result is true only when A is 1, 2 or 3; any other value gives false.
                if (item != null)
                    result = (item.A == 1) || (item.A == 2) || (item.A == 3);
            }
            return result;
        }

        public bool D()
        {
            AUn self = this;
            bool result = false;
            if (k is AUQ)
            {
                // A hard cast here too: an element of another type throws rather than returning
                // false.
                AEz item = (AEz)(self.QU(k));
                if (item != null)
                    result = item.y();
            }
            return result;
        }

        public bool m()
        {
            AUn self = this;
            bool result = false;
            if (k is AUQ)
            {
                AEz item = (AEz)(self.QU(k));
                if (item != null)
                    result = item.F();
            }
            return result;
        }

        /// <summary>
        /// F, O and e return an empty array, never null, when QU finds no usable element.
        /// </summary>
        public byte[] F()
        {
            AUn self = this;
            AEM item = self.QU(k);
            if (item != null)
                return item.Z();
            else
                return SBUtils.__Global.EmptyArray();
        }

        public byte[] O()
        {
            AUn self = this;
            AEM item = self.QU(k);
            if (item != null)
                return item.nk();
            else
                return SBUtils.__Global.EmptyArray();
        }

        public byte[] e()
        {
            AUn self = this;
            AEM item = self.QU(k);
            if (item != null)
                return item.nn();
            else
                return SBUtils.__Global.EmptyArray();
        }
    }
}
