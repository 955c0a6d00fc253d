/*
 * Holds the settings of one key container: container name, provider name, provider type, key
 * number and hash algorithm, plus a timestamp that other code can set. The accessors use generic
 * names: Name is the container, Value the provider, Code the type, Level the key number and
 * Description the hash algorithm.
 */
using System;

namespace CertificateTools {
	internal class DescribedEntry: ICloneable {
		string container;
		string provider;
		int providerType;
		internal long timestamp;
		int keyNum;
		string hashAlg;
		
		/// <summary>
		/// Leaves keyNum at 0 and hashAlg null, while the parameterless constructor sets hashAlg to
		/// an empty string.
		/// </summary>
		public DescribedEntry(string p_Container, string p_Provider, int p_ProviderType) {
			container = p_Container;
			provider = p_Provider;
			providerType = p_ProviderType;
		}
		
		public DescribedEntry() {
			container = "";
			provider = "";
			providerType = 0;
			keyNum = 0;
			hashAlg = "";
		}		
		
		public string GetName() {
			return container;
		}
		
		public string GetValue() {
			return provider;
		}
		
		public int GetCode() {
			return providerType;
		}
		
		public int GetLevel() {
			return keyNum;
		}
		
		public string GetDescription() {
			return hashAlg;
		}
		
		public void SetName(string c) {
			container = c;
		}
		
		public void SetValue(string p) {
			provider = p;
		}
		
		public void SetCode(int p) {
			providerType = p;
		}
		
		public void SetLevel(int k) {
			keyNum = k;
		}
		
		public void SetDescription(string h) {
			hashAlg = h;
		}
		
		#region ICloneable Members

        public object Clone() {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
