namespace velsaNo
{
    [ad("KMIPObjectList", "KMIPObject")]
    public class KMIPObjectList : ac, System.Collections.IList
    {
        /// <summary>
        /// Creates a new instance of the KMIP object list.
        /// </summary>
        public override ac xy()
        {
            return new KMIPObjectList();
        }
        /// <summary>
        /// Creates a new instance of the KMIP object.
        /// </summary>
        public override aw xg()
        {
            return new JPr();
        }
        /// <summary>
        /// Returns a KMIP object from the list.
        /// </summary>
        public JPr GetItem(int index)
        {
            KMIPObjectList list = this;
            return (JPr)list.c(index);
        }

        public KMIPObjectList() { }
        public override void xC()
        {
            base.xC();
        }
        public override void Ep(ac source)
        {
            // A source of any other list type is passed to aT.c before the base copy runs.
            if (!(source is KMIPObjectList)) aT.c();
            base.Ep(source);
        }

        /// <summary>
        /// Finds a KMIP object with a specified name within the list.
        /// </summary>
        public JPr FindByName(string name)
        {
            KMIPObjectList list = this;
            JPr result = null;
            int last = list.get_Count() - 1;
            int index = 0;
            if (index <= last)
            {
                // The loop bound becomes Count, so an empty list never enters the loop and the
                // scan stops after the last index; e.g. Count 3 checks indexes 0, 1, 2.
                last++;
                do
                {
                    // The name match ignores case, and the first match in list order wins.
                    if (SBStrUtils.__Global.StringEquals(list.GetItem(index).kf(), name, true))
                    {
                        result = (JPr)list.c(index);
                        break;
                    }
                    index++;
                }
                while (index != last);
            }
            // Null is returned when no item matches, including when the list is empty.
            return result;
        }
    }
}
