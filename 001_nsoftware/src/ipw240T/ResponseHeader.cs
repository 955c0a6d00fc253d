/*
 * Holds one header's field name and value, plus a changed flag that is set only at construction;
 * Clone yields a shallow copy.
 */
using KeyValue = AeadCipher.CloneableBase;
    using System;

    namespace ipw240T
    {
        internal sealed class ResponseHeader : KeyValue
        {
            private string field;
            private string value;
            private bool changed;

            /// <summary>
            /// Both shorter constructors mark the header as changed; only the three-argument form
            /// can create it unchanged.
            /// </summary>
            public ResponseHeader() : this("", "", true){}

            public ResponseHeader(string field, string value) : this(field, value, true){}

            public ResponseHeader(string field, string value, bool changed)
            {
                this.field = field;
                this.value = value;
                this.changed = changed;
            }

            public string GetField()
            {
                return field;
            }

            public string GetValue()
            {
                return value;
            }

            public bool IsChanged()
            {
                return changed;
            }

            /// <summary>
            /// Neither setter touches the changed flag, so IsChanged keeps the constructor's value
            /// after edits.
            /// </summary>
            public void SetField(string field)
            {
                this.field = field;
            }

            public void SetValue(string value)
            {
                this.value = value;
            }

            /// <summary>
            /// The copy shares the string references, but strings are immutable, so the clone's
            /// setters never alter the original.
            /// </summary>
            public override System.Object Clone()
            {
                return MemberwiseClone();
            }
        }
    }
