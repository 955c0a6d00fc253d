/*
 * Backs the random component: seeding and byte, integer, string and password generation all go to
 * the SBRandom global generator. Source reads and writes two static flags on SBRandom.__Global, so
 * changing it on one instance changes it for every instance in the process. Alphabet is the only
 * per-instance state: it starts empty, ClearState resets it, and NextString uses it when it is not
 * empty. A nested descriptor singleton creates instances and drives registration through the
 * provider factory.
 */
using System;

namespace Core {
    [TypeInfoAttribute("Rnd", 5384, "")]
    public class RandomCore : ProviderSettings {
        protected internal IBasicErrorEvents owner; // Store the component (or other caller) so that it maintains a reference to the caller.
        /// <summary>
        /// Characters NextString draws from; when it is empty, the default form of SBRndString is
        /// used instead.
        /// </summary>
        protected internal string alphabet;

        internal void ClearAlphabet() { // Initializes the component instance.
            alphabet = "";
        }

		public string GetAlphabet() {
    		string result = alphabet;
			return result;
		}
		/// <summary>
		/// Maps the two global flags to a code: neither gives 0, internal only gives 1, system only
		/// gives 2, both give 3. Example: system on and internal off gives 2.
		/// </summary>
		public int GetSource() {
			int source = 0;
			if (SBRandom.__Global.G_UseSystemRandom) {
				if (SBRandom.__Global.G_UseInternalRandom) {
					source = 3;
				} else {
					source = 2;
				}
			} else {
				if (SBRandom.__Global.G_UseInternalRandom) {
					source = 1;
				}
			}
			return source;
		}
		public void SetAlphabet(string value) {
			alphabet = value;
		}
		/// <summary>
		/// Accepts only 1, 2 or 3 and sets both flags to match GetSource's mapping. Any other
		/// value, including 0, calls ThrowWithCode 0x100004 without touching the flags.
		/// </summary>
		public void SetSource(int value) {
			int source = value;
			switch (source) {
				case 1:
					SBRandom.__Global.G_UseInternalRandom = true;
					SBRandom.__Global.G_UseSystemRandom = false;
					break;
				case 2:
					SBRandom.__Global.G_UseInternalRandom = false;
					SBRandom.__Global.G_UseSystemRandom = true;
					break;
				case 3:
					SBRandom.__Global.G_UseInternalRandom = true;
					SBRandom.__Global.G_UseSystemRandom = true;
					break;
				default:
                ValueUtilities.ThrowWithCode(0x100004, "Invalid source of random data");
                break;
			}
		}

        protected internal override string GetConfig(string charset) {
            string result = base.GetConfig(charset);
            return result;
        }

        protected internal override void SetConfig(string id, string obj) {
            base.SetConfig(id, obj);
        }

        protected internal override void ClearState() {
            RandomCore self = this;
            // Base state is cleared first, then the alphabet is emptied.
            base.ClearState();
            self.ClearAlphabet();
        }
        public RandomCore(object owner, object syncRoot) : base(owner, syncRoot) { // The constructor to initialize the control instance.
            RandomCore self = this;

            // A caller that doesn't implement IBasicErrorEvents leaves owner null.
            if (owner is IBasicErrorEvents) { // Store the component (or other caller) so that it maintains a reference to the caller.
                this.owner = (IBasicErrorEvents) owner;
            }

            self.ClearAlphabet();

            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }
        
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        public static void RegisterDescriptor() { // Registers this class with the component manager.
            RegisterType(RandomCore.RandomCoreDescriptor.Instance24);
        }
        public static void UnregisterDescriptor() { // Unregisters this class.
            UnregisterType(RandomCore.RandomCoreDescriptor.Instance24);
        }
        [MethodInfoAttribute("SeedBytes")]
        public void SeedBytes(byte[] value) {
            SBRandom.__Global.SBRndSeed(value);
        }
        [MethodInfoAttribute("SeedString")]
        public void SeedString(string str_value) {
            SBRandom.__Global.SBRndSeed(str_value);
        }
        [MethodInfoAttribute("SeedInt")]
        public void SeedInt(int int_value) {
            int index;
			byte[] buffer = null;
			index = 0;
			buffer = ValueUtilities.ResizeBytes(buffer, 4);
			// The integer is written through SwapUInt32 into the 4-byte buffer starting at index
			// 0, and those 4 bytes become the seed.
			SBUtils.__Global.SwapUInt32((uint) (int_value), ref buffer, ref index);
			SBRandom.__Global.SBRndSeed(buffer);
        }
        [MethodInfoAttribute("SeedTime")]
        public void SeedTime() {
            SBRandom.__Global.SBRndSeedTime();
        }
        [MethodInfoAttribute("NextBytes")]
        public byte[] NextBytes(int len) {
			byte[] result = ValueUtilities.ResizeBytes(null, len);
			// Length is read back from the allocated array, 0 if it is null, so generation covers
			// exactly the returned buffer.
			int count = result != null ? result.Length : 0;
			SBRandom.__Global.SBRndGenerate(result, 0, count);
			return result;
        }
        [MethodInfoAttribute("NextString")]
        public string NextString(int len) {
			string result;
			// An empty alphabet selects the default overload; otherwise characters come only from
			// alphabet.
			if (SBStrUtils.__Global.StringIsEmpty(alphabet)) {
				result = SBRandom.__Global.SBRndString(len);
			}
			else {
				result = SBRandom.__Global.SBRndString(len, alphabet);
			}
			return result;
        }
        [MethodInfoAttribute("NextPass")]
        public string NextPass(bool lowercase, bool uppercase, bool digits, bool specials, int len) {
			// The pool is built in a fixed order: 26 lowercase, 26 uppercase, 10 digits, 15
			// specials. Example: lowercase plus digits gives a 36-character pool; all four flags
			// give 77.
			string chars = "";
			if (lowercase) {
				chars = chars + "abcdefghijklmnopqrstuvwxyz";
			}
			if (uppercase) {
				chars = chars + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			}
			if (digits) {
				chars = chars + "0123456789";
			}
			if (specials) {
				chars = chars + "#!_&$%()?*^[]{}";
			}
			// With all four flags false the pool stays empty, and ThrowWithCode 0x100001 is called
			// before any generation.
			if (SBStrUtils.__Global.StringIsEmpty(chars)) {
				ValueUtilities.ThrowWithCode(0x100001, "Need set at least one mask option");
			}
			string password = SBRandom.__Global.SBRndString(len, chars);
			return password;
        }
        [MethodInfoAttribute("NextInt")]
        public int NextInt() {
			byte[] buffer = ValueUtilities.ResizeBytes(null, 4);
			int count = buffer != null ? buffer.Length : 0;
			SBRandom.__Global.SBRndGenerate(buffer, 0, count);
			// SwapUInt32 combines the 4 random bytes into a uint, and the cast to int lets results
			// span the full int range, negatives included, in an unchecked context.
			return (int) SBUtils.__Global.SwapUInt32(buffer, 0);
        }
        [MethodInfoAttribute("Randomize")]
        public void Randomize() {
            // Makes the same call as SeedTime.
            SBRandom.__Global.SBRndSeedTime();
        }

        public override ComponentBase.ValueConverter GetConverter() {
            return RandomCore.RandomCoreDescriptor.Instance24;
        }
        public static void RegisterType(ComponentBase.ValueConverter converter) {
            // Registration goes through Open2 on the shared ProviderSettings factory instance.
            ProviderSettings.ProviderFactory.Instance.Open2();
        }
        public static void UnregisterType(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }
        public class RandomCoreDescriptor : ProviderSettings.ProviderFactory	{
            /// <summary>
            /// Single shared descriptor, built by the static constructor and handed out by
            /// GetConverter and the register calls.
            /// </summary>
            public static readonly RandomCore.RandomCoreDescriptor Instance24;
            protected internal RandomCoreDescriptor() { // Constructor.
            }
            static RandomCoreDescriptor() {
                Instance24 = new RandomCore.RandomCoreDescriptor();
            }
            public override System.Type GetComponentType() {
                return typeof(RandomCore);
            }
            public override object CreateComponent(object owner, object syncRoot) {
                return new RandomCore(owner, syncRoot);
            }

            public override void Open2() {
                RandomCore.RegisterType(this);
            }

            public override void Close2() {
                RandomCore.UnregisterType(this);
            }
        }
    }
}
