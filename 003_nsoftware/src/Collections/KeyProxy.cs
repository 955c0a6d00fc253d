/*
 * Wraps an optional IValueAccessors target behind nine typed values: four ints, three strings, a
 * flag and a byte array. Each value is exposed as a Get/Set method pair plus a property that only
 * calls that pair. Every getter reads through Target and every setter writes through it, so the
 * proxy keeps no copy of the values. With no target attached, getters fall back to 0, an empty
 * string, false or CollectionHelper.EmptyBytes(), and setters drop the value without error. Attach
 * binds a sender, and Detach and Release unbind it.
 */
namespace Collections
{
    [ComponentInfo("SSHTerm", 2384, "")]
    public class KeyProxy : CryptoKeyBase
    {
        /// <summary>
        /// This is the proxy's only state. Null means detached, which turns every getter into its
        /// fallback and every setter into a no-op. Because it is a public field, outside code can
        /// replace it directly without going through Attach.
        /// </summary>
        public IValueAccessors Target;

        /// <summary>
        /// Returns the target's first count, or 0 when detached, so a caller cannot tell a detached
        /// proxy from a target that really holds 0. The other int getters follow the same rule.
        /// </summary>
        public int GetFirstInt()
        {
            var self = this;
            int result;
            if (self.Target != null)
            {
                result = self.Target.GetFirstCount();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Forwards to the target's first count. When detached the value is discarded, so a later
        /// GetFirstInt still returns 0 rather than what was set.
        /// </summary>
        public void SetFirstInt(int value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetFirstCount(value);
            }
        }

        public int GetSecondInt()
        {
            var self = this;
            int result;
            if (self.Target != null)
            {
                result = self.Target.GetSecondCount();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public void SetSecondInt(int value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetSecondCount(value);
            }
        }

        public int GetThirdInt()
        {
            var self = this;
            int result;
            if (self.Target != null)
            {
                result = self.Target.GetThirdCount();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public void SetThirdInt(int value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetThirdCount(value);
            }
        }

        public int GetFourthInt()
        {
            var self = this;
            int result;
            if (self.Target != null)
            {
                result = self.Target.GetFourthCount();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public void SetFourthInt(int value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetFourthCount(value);
            }
        }

        public string GetFirstString()
        {
            var self = this;
            string result;
            if (self.Target != null)
            {
                result = self.Target.GetFirstText();
            }
            else
            {
                // The detached fallback is an empty string, not null, so callers of the string
                // getters can use the result without a null check.
                result = "";
            }

            return result;
        }

        public void SetFirstString(string value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetFirstText(value);
            }
        }

        public string GetSecondString()
        {
            var self = this;
            string result;
            if (self.Target != null)
            {
                result = self.Target.GetSecondText();
            }
            else
            {
                result = "";
            }

            return result;
        }

        public void SetSecondString(string value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetSecondText(value);
            }
        }

        public string GetThirdString()
        {
            var self = this;
            string result;
            if (self.Target != null)
            {
                result = self.Target.GetThirdText();
            }
            else
            {
                result = "";
            }

            return result;
        }

        public void SetThirdString(string value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetThirdText(value);
            }
        }

        /// <summary>
        /// A detached proxy reports false, the same answer as an attached target whose flag is off.
        /// </summary>
        public bool GetFlag()
        {
            var self = this;
            bool result;
            if (self.Target != null)
            {
                result = self.Target.GetFlag();
            }
            else
            {
                result = false;
            }

            return result;
        }

        public void SetFlag(bool value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetFlag(value);
            }
        }

        public byte[] GetData()
        {
            var self = this;
            byte[] result;
            if (self.Target != null)
            {
                result = self.Target.GetPayload();
            }
            else
            {
                // With no target the caller receives the helper's empty byte array instead of
                // null.
                result = CollectionHelper.EmptyBytes();
            }

            return result;
        }

        /// <summary>
        /// The array reference is handed to the target's SetPayload unchanged. When detached,
        /// nothing is stored.
        /// </summary>
        public void SetData(byte[] value)
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target.SetPayload(value);
            }
        }

        /// <summary>
        /// Starts detached, so every accessor uses its fallback until Attach succeeds.
        /// </summary>
        public KeyProxy() : base()
        {
            var self = this;
            self.Target = null;
        }

        /// <summary>
        /// Drops the target reference before the base release runs. After release the accessors
        /// return their fallbacks unless a target is attached again.
        /// </summary>
        public override void Release()
        {
            var self = this;
            self.Target = null;
            base.Release();
        }

        /// <summary>
        /// Detaches first, so attaching null or a sender that does not implement IValueAccessors
        /// leaves the proxy detached rather than still bound to the previous target.
        /// </summary>
        public void Attach(object sender)
        {
            var self = this;
            self.Detach();

            if (sender is IValueAccessors accessors)
            {
                self.Target = accessors;
            }
        }

        /// <summary>
        /// Detaching an already detached proxy does nothing; the null check only skips a redundant
        /// assignment.
        /// </summary>
        public void Detach()
        {
            var self = this;
            if (self.Target != null)
            {
                self.Target = null;
            }
        }

        /// <summary>
        /// Each of the nine properties below only calls its Get/Set pair. Changing the fallback or
        /// forwarding in those methods changes the property the same way.
        /// </summary>
        public int FirstInt
        {
            get
            {
                var self = this;
                return self.GetFirstInt();
            }

            set
            {
                var self = this;
                self.SetFirstInt(value);
            }
        }

        public int SecondInt
        {
            get
            {
                var self = this;
                return self.GetSecondInt();
            }

            set
            {
                var self = this;
                self.SetSecondInt(value);
            }
        }

        public int ThirdInt
        {
            get
            {
                var self = this;
                return self.GetThirdInt();
            }

            set
            {
                var self = this;
                self.SetThirdInt(value);
            }
        }

        public int FourthInt
        {
            get
            {
                var self = this;
                return self.GetFourthInt();
            }

            set
            {
                var self = this;
                self.SetFourthInt(value);
            }
        }

        public string FirstString
        {
            get
            {
                var self = this;
                return self.GetFirstString();
            }

            set
            {
                var self = this;
                self.SetFirstString(value);
            }
        }

        public string SecondString
        {
            get
            {
                var self = this;
                return self.GetSecondString();
            }

            set
            {
                var self = this;
                self.SetSecondString(value);
            }
        }

        public string ThirdString
        {
            get
            {
                var self = this;
                return self.GetThirdString();
            }

            set
            {
                var self = this;
                self.SetThirdString(value);
            }
        }

        public bool Flag
        {
            get
            {
                var self = this;
                return self.GetFlag();
            }

            set
            {
                var self = this;
                self.SetFlag(value);
            }
        }

        public byte[] Data
        {
            get
            {
                var self = this;
                return self.GetData();
            }

            set
            {
                var self = this;
                self.SetData(value);
            }
        }
    }
}
