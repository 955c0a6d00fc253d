using System;

namespace ipc220B
{
    /// <summary>Class used to select a certificate store</summary>
    internal sealed class CertStoreSpec : jEf
    {
        private int storeType;
        private jEW store = new jEW();
        private jEW storePassword = new jEW();

        /// <summary> Constructor </summary>
        public CertStoreSpec() : base()
        {
            storeType = 2;
        }

        /// <summary> Constructor </summary>
        public CertStoreSpec(string storeName, string password)
        {

            store.W(storeName);
            storePassword.W(password);
            // Same default store type as the parameterless constructor.
            storeType = 2;
        }

        /// <summary> Constructor</summary>
        public CertStoreSpec(string storeName, string password, int type)
        {

            store.W(storeName);
            storePassword.W(password);
            // The type is stored unchecked; any int is kept as given.
            storeType = type;
        }


        /// <summary>The name or path of the certificate store.</summary>
        public string GetStore() {
            return store.Q();
        }

        /// <summary>The name or path of the certificate store.</summary>
        public void SetStore(string storeName) {
            store.W(storeName);
        }

        /// <summary>The password of the certificate store.</summary>
        public string GetStorePassword() {
            return storePassword.Q();
        }

        /// <summary>The password of the certificate store.</summary>
        public void SetStorePassword(string password) {
            storePassword.W(password);
        }


        /// <summary>The certificate store type.</summary>
        public int GetStoreType() {
            return storeType;
        }

        /// <summary>The certificate store type.</summary>
        public void SetStoreType(int type) {
            storeType = type;
        }


        ///<summary>
        /// Clones a <code>CertStoreSpec</code>.
        ///</summary>
        public override Object Clone()
        {
            // MemberwiseClone copies the field references, so the clone gets its own store and
            // password holders here.
            CertStoreSpec clone = (CertStoreSpec)MemberwiseClone();
            clone.store = new jEW();
            clone.store.W(store.Q());
            clone.storePassword = new jEW();
            clone.storePassword.W(storePassword.Q());
            return clone;
        }

        /// <summary>Method used to test equality with another CertStoreSpec.</summary>
        public override Boolean Equals(Object obj)
        {
            // Any object that is not a CertStoreSpec falls back to the base comparison.
            if (obj is CertStoreSpec) {
                CertStoreSpec other = (CertStoreSpec)obj;
                // Two specs are equal only when store name, password and store type all match, so
                // the password takes part in the comparison.
                return other.store.Qs(store.H()) && other.storePassword.Qs(storePassword.H()) && other.storeType == storeType;
            } else
                return base.Equals(obj);
        }

        /// <summary>Method used to calculate a hash code for this object.</summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


    }
}
