/*
 * Holds one attribute change as a name, an operation code and a byte value, with an optional
 * cached string and an optional connection. The connection drives conversion in both directions.
 * GetDisplayValue turns stored bytes into text bytes for GUID and Sid attributes, and
 * SetDecodedValue and SetValueSegment turn such text back into binary before storing it. Both
 * conversions read the connection and the attribute name at call time, so SetSyntax and
 * SetAttributeName must be called first for them to take effect. GetCharset reports UTF-8 only
 * once a connection with protocol version 3 or higher is attached.
 */
using System;

namespace FtpClient
{
    /// <summary>
    ///  Contains the name, value and modification operation of an LDAP attribute.
    /// </summary>
    internal sealed class AttributeValue2 : CloneableRecord
    {
        /// <summary>
        /// Whether we're an add, modify, or delete.
        /// </summary>
        private int modOp;

        /// <summary>
        ///  The attribute name.
        /// </summary>
        private string oid;

        /// <summary>
        ///  The binary data for us!
        /// </summary>
        private byte[] binValue;

        /// <summary>
        ///  The connection that decides how values are decoded.
        /// </summary>
        private LdapConnection assembly;

        /// <summary>
        /// Chains down to the four-argument constructor with an empty name, an empty string
        /// converted to bytes, and operation 0.
        /// </summary>
        public AttributeValue2() : this("", "", 0)
        {
        }

        /// <summary>
        ///  Constructs an attribute change..
        /// </summary>
        public AttributeValue2(string attribName) : this(attribName, Constants.Empty, 0)
        {
        }

        public AttributeValue2(string attrName, string val) : this(attrName, val, 0)
        {
        }

        /// <summary>
        /// The text is converted to UTF-8 bytes for the raw value, and the original string is kept
        /// so GetStringValue can return it without decoding.
        /// </summary>
        public AttributeValue2(string attrName, string attrVal, int modOp) : this(attrName, ByteSlicer.ToUtf8Bytes(attrVal), modOp)
        {
            this.strValue = attrVal;
        }

        /// <summary>
        /// Byte-array constructors leave strValue null, so GetStringValue returns null unless a
        /// string constructor was used.
        /// </summary>
        public AttributeValue2(string attrName, byte[] attrVal, int modOp) : this(null, attrName, attrVal, modOp)
        {
        }

        private string strValue = null;

        /// <summary>
        /// The operation code is stored without the 0 to 2 range check that SetModOp applies. A
        /// null caller turns off GUID and Sid conversion until SetSyntax supplies a connection.
        /// </summary>
        public AttributeValue2(LdapConnection caller, string attrName, byte[] attrVal, int modOp)
        {
            assembly = caller;
            this.modOp = modOp;
            oid = attrName;
            binValue = attrVal;
        }

        /// <summary>
        ///  Returns if we're an add, modify, or delete.
        /// </summary>
        public int GetModOp()
        {
            return modOp;
        }

        /// <summary>
        ///  Return us as an ATTR
        /// </summary>
        public string GetAttributeName()
        {
            return oid;
        }

        public byte[] GetRawValue()
        {
            return binValue;
        }

        public byte[] GetDisplayValue()
        {
            // Returns the raw bytes unchanged unless decodeBinary recognizes a GUID or Sid
            // attribute.
            return decodeBinary(GetRawValue());
        }

        public string GetStringValue()
        {
            return strValue;
        }

        /// <summary>
        /// Change the operand for us to handle;
        /// </summary>
        public void SetModOp(int op)
        {
            // Only 0, 1 and 2 are accepted. Anything else raises error 202 and leaves the current
            // code in place.
            if (op < 0 || op > 2)
            {
                throw new EngineException(202, "Invalid ModOp value.");
            }

            modOp = op;
        }

        /// <summary>
        /// Change the attribute that we refer to.
        /// </summary>
        public void SetAttributeName(string attrName)
        {
            oid = attrName;
        }

        /// <summary>
        /// Change the value that we refer to.
        /// </summary>
        public void SetRawValue(byte[] binValue)
        {
            this.binValue = binValue;
            // Clearing the cached string keeps GetStringValue from returning text that no longer
            // matches the bytes.
            strValue = null;
        }

        /// <summary>
        /// Change the value that we refer to.
        /// </summary>
        public void SetDecodedValue(byte[] value)
        {
            SetRawValue(encodeBinary(value));
        }

        /// <summary>
        /// Change the value that we refer to.
        /// </summary>
        public void SetValueSegment(byte[] arrVal, int offset, int cbVal)
        {
            // Copies cbVal bytes starting at offset, then stores them through the same encoding
            // path as SetDecodedValue.
            SetDecodedValue(ByteSlicer.Slice(arrVal, offset, cbVal));
        }

        public void SetSyntax(LdapConnection comp)
        {
            assembly = comp;
        }

        /// <summary>
        /// Attempt to decode a binary value.
        /// </summary>
        private byte[] decodeBinary(byte[] val)
        {
            byte[] rval = val;
            try
            {
                // Conversion needs a connection, a non-empty name and a non-empty value; otherwise
                // the input array is returned as is. Name suffixes are matched case-sensitively,
                // and GUID is tested before Sid.
                if (assembly != null && !ByteSlicer.IsEmpty(oid) && val != null && val.Length != 0)
                {
                    if (assembly.GetFriendlyGuid() && oid.EndsWith("GUID", System.StringComparison.Ordinal))
                    {
                        rval = assembly.EncodeString(ByteSlicer.FormatGuid(val));
                    }
                    else if (assembly.GetFriendlySid() && oid.EndsWith("Sid", System.StringComparison.Ordinal) && val.Length >= 28)
                    {
                        // The text is built from S, then the first two bytes as decimal numbers,
                        // then five 4-byte integers read at offsets 8, 12, 16, 20 and 24. The last
                        // read ends at byte 28, which is why shorter values are left unconverted.
                        int offset = 0;
                        string Sid = "S";
                        Sid += "-" + val[offset++];
                        Sid += "-" + val[offset++];

                        // Skip the reserved bytes, should check.
                        offset += 6;
                        Sid += "-" + ByteSlicer.ReadInt(val, offset, 4);
                        offset += 4;
                        Sid += "-" + ByteSlicer.ReadInt(val, offset, 4);
                        offset += 4;
                        Sid += "-" + ByteSlicer.ReadInt(val, offset, 4);
                        offset += 4;
                        Sid += "-" + ByteSlicer.ReadInt(val, offset, 4);
                        offset += 4;
                        Sid += "-" + ByteSlicer.ReadInt(val, offset, 4);
                        rval = assembly.EncodeString(Sid);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Any exception during conversion is swallowed. Because rval is only reassigned after
            // a branch completes, the raw input is returned in that case.
            return rval;
        }

        /// <summary>
        /// Attempt to encode a binary value.
        /// </summary>
        private byte[] encodeBinary(byte[] val)
        {
            byte[] rval = val;
            try
            {
                if (assembly != null && !ByteSlicer.IsEmpty(oid) && val != null && val.Length != 0)
                {
                    if (assembly.GetFriendlyGuid() && oid.EndsWith("GUID", System.StringComparison.Ordinal))
                    {
                        rval = ByteSlicer.ParseGuid(assembly.DecodeString(val));
                    }
                    else if (assembly.GetFriendlySid() && oid.EndsWith("Sid", System.StringComparison.Ordinal))
                    {
                        // The decoded text is split on hyphens. At least eight parts, the first
                        // being S, are needed; otherwise the value is stored unconverted.
                        string[] parsedString = ByteSlicer.Split(assembly.DecodeString(val), "-", true, true);
                        if (parsedString != null && parsedString.Length >= 8 && parsedString[0].Equals("S"))
                        {
                            int offset = 0;
                            rval = new byte[28];
                            for (int i = 1; i < 8; i++)
                            {
                                if (i == 1)
                                {
                                    rval[offset++] = (byte)((int.Parse(parsedString[i])) & 0xFF);
                                }
                                else if (i == 2)
                                {
                                    rval[offset++] = (byte)((int.Parse(parsedString[i])) & 0xFF);

                                    // Skip the reserved bytes.
                                    offset += 5;
                                    rval[offset++] = (byte)((int.Parse(parsedString[i])) & 0xFF);
                                }
                                else
                                {
                                    // Parts three through seven become 4-byte integers at offsets
                                    // 8, 12, 16, 20 and 24, the same positions decodeBinary reads,
                                    // filling the 28-byte array.
                                    ByteSlicer.WriteInt(long.Parse(parsedString[i]), rval, offset, 4);
                                    offset += 4;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return rval;
        }

        public override object Clone()
        {
            // The copy is shallow: the byte array and the connection are shared with the original,
            // so changing the array returned by GetRawValue affects both.
            return MemberwiseClone();
        }

        public override string GetCharset()
        {
            // A missing connection or a protocol version below 3 falls back to the base charset.
            if (!(assembly == null || assembly.GetProtocolVersion() < 3))
            {
                // utf-8
                return "UTF-8";
            }

            return base.GetCharset();
        }
    }
}
