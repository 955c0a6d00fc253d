/*
 * Specializes the shared object collection for assertions. The overrides tell the base class which
 * collection and item types to build. GetAssertion and the indexer cast stored items back to
 * AssertionCore, and CopyFrom accepts only another assertion collection before handing off to the
 * base copy.
 */
using System.Collections;

namespace Core
{
    /// <summary>
    /// A strongly typed list of SAML assertions.
    /// </summary>
    public class SamlAssertionCollection
        : ObjectCollection, System.Collections.IList
    {
        public override ObjectCollection CreateInstance()
        {
            ObjectCollection collection = new SamlAssertionCollection();
            return collection;
        }


        public override CloneableItem CreateItem()
        {
            // Items built through this hook are AssertionCore instances, which matches the cast in
            // GetAssertion.
            CloneableItem item = new AssertionCore();
            return item;
        }


        public AssertionCore GetAssertion(int index)
        {
            SamlAssertionCollection list = this;
            AssertionCore result = (AssertionCore)list.GetItem(index);
            return result;
        }


        public SamlAssertionCollection()
        {
        }


        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }


        // Copies information from another list instance to the current instance.
        public override void CopyFrom(ObjectCollection source)
        {
            // A null source, or a collection of any other type, fails this is test and triggers
            // ValueUtilities.ThrowInvalidObjectType before the base copy runs.
            if (!((object)source is SamlAssertionCollection))
                ValueUtilities.ThrowInvalidObjectType();
            base.CopyFrom(source);
        }


        /// <summary>
        /// Access individual items by their ordinal index.
        /// </summary>
        public AssertionCore this[int index]
        {
            get
            {
                SamlAssertionCollection list = this;
                return list.GetAssertion(index);
            }
        }
        

    }


}
