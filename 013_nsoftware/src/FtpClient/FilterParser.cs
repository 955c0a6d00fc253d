using System;

namespace FtpClient
{
    /// <summary>
    ///  Implements an LDAP filter
    /// </summary>
    internal sealed class FilterParser
    {
        /// <summary>
        /// The filter text as bytes; parsers made for subfilters share this same array.
        /// </summary>
        private byte[] Filter;
        private int offset;
        private BerCodec berConstruct = null;

        /// <summary>
        /// offset must point at the opening '(' of the filter to parse, since process rejects any
        /// other first byte.
        /// </summary>
        internal FilterParser(byte[] src, int offset)
        {
            Filter = src;
            this.offset = offset;
        }

        /// <summary>
        ///  We look for a subfilter either the exact string like
        ///
        ///  <pre>
        ///  (&amp;(|(cn=a)(cn=b))(sn=c))
        ///  </pre>
        ///
        ///
        ///  So really what we need to look for is balanced parenthases for a filter.
        ///  As a result we will keep moving along until the number of open brackets "(" equals
        ///  the number of closed brackets ")".
        ///
        ///  Or there really is just a leaf node like
        ///  <pre>
        ///  (cn=a)
        ///  </pre>
        /// </summary>
        private FilterParser subfilter()
        {
            // strip any leading whitespace before parsing a subfilter
            while (Filter[offset] == ' ' || (Filter[offset] >= (byte)0x09 && Filter[offset] <= (byte)0x0d))
            {
                offset++;
            }

            // Becomes 1 on the first '(', so the loop returns as soon as the matching ')' closes
            // it; for "(cn=a)(sn=b)" it stops just past the first ')'.
            int balanceVar = 0;
            int start = offset;
            // Here a non-'(' byte is normally the parent's closing ')', which ends the list of
            // subfilters.
            if (Filter[offset] != '(')
            {
                // just in case we can't find anything
                return null;
            }

            while (offset < Filter.Length)
            {
                switch (Filter[offset++])
                {
                    case (byte)'\\': // skip over any '\)' or'\(' comparisons
                        // For a hex escape like \29 only the first digit is skipped; the second is
                        // never a bracket, so the count is unaffected.
                        offset++;
                        break;

                    case (byte)'(':
                        balanceVar++;
                        break;

                    case (byte)')':
                        balanceVar--;
                        break;
                } // end of switch...

                if (balanceVar == 0)
                {
                    // The child parses again from start on its own; this parser's offset already
                    // sits past the subfilter's closing ')'.
                    return new FilterParser(Filter, start);
                }
            } // while...

            // Reached when the brackets never balance before the end of the text, e.g. "(&(cn=a)".
            throw new EngineException(335, "Error in filter.");
        }

        /// <summary>
        ///  Really this is a big subroutine to write out an LDAP Filter.
        /// </summary>
        private void writeEquation(BerCodec top, string key, string val)
        {
            int len = key.IndexOf(":dn", System.StringComparison.Ordinal);
            string attribDN = "";
            string attribType;
            bool dnFlag = len >= 0;
            if (dnFlag)
            {
                attribType = ByteSlicer.Substring(key, 0, len);
                attribDN = key.Length > len + 4 ? ByteSlicer.SubstringFrom(key, len + 4) : "";
            }
            else
            {
                len = key.IndexOf(":", System.StringComparison.Ordinal);
                if (len > -1)
                {
                    // could be a MatchingRule form of matching filter
                    attribType = ByteSlicer.Substring(key, 0, len);
                    attribDN = ByteSlicer.SubstringFrom(key, len + 1);
                }
                else
                {
                    attribType = key;
                }
            }

            // Rule, type, value and dnAttributes are written as [1], [2], [3], [4] in the LDAP
            // MatchingRuleAssertion order, so they must not be reordered; empty optional parts are
            // left out.
            if (attribDN.Length > 0)
            {
                // write out the optional attribDNas a MatchingRuleAssertion matchingRule
                top.EncodeBytes(ByteSlicer.ToBytes(attribDN), 0x81);
            }

            if (attribType.Length > 0)
            {
                // write out the optional attribType OCTET STRING 0x82
                top.EncodeBytes(ByteSlicer.ToBytes(attribType), 0x82);
            }

            top.EncodeBytes(ByteSlicer.ToBytes(val), 0x83); // value OCTET STRING 0x83

            top.WriteBoolean(dnFlag, 0x84);
            // 0xA0 + 9 is context tag [9], constructed: the extensibleMatch filter choice.
            top.SetTag(0xA0 + 9);
        }

        /// <summary>
        ///  Increment until we find an equals sign.
        /// </summary>
        private void findEquals()
        {
            // Without an '=' this runs off the array, and terminalNode reports that as error 335.
            while (Filter[offset] != '=')
            {
                offset++;
            }
        }

        private BerCodec terminalNode()
        {
            int start = offset;
            int op = 0;

            BerCodec top = new BerCodec();
            BerCodec equals = null;

            // write blocks onto top.
            try
            {
                findEquals();

                // The byte before '=' picks the filter choice: 0xA8 approxMatch, 0xA5
                // greaterOrEqual, 0xA6 lessOrEqual; a plain '=' leaves op at 0 until value bytes
                // decide.
                switch (Filter[offset - 1])
                {
                    case (byte)'~':
                        op = 0xA8;
                        break;

                    case (byte)'>':
                        op = 0xA5;
                        break;

                    case (byte)'<':
                        op = 0xA6;
                        break;

                    case (byte)':': // MatchingRuleAssertion => extensibleMatch, not EqualityMatch
                        string attribType = ByteSlicer.ToText(Filter, start, (offset - 1) - start);
                        // For "(cn:dn:=x)" the value is taken from after '=' up to the first ')',
                        // giving "x".
                        string attribValue = ByteSlicer.ToText(Filter, offset + 1, (Filter.Length - (offset + 1)));
                        if (attribValue.IndexOf(")", System.StringComparison.Ordinal) > 0)
                        {
                            attribValue = ByteSlicer.Substring(attribValue, 0, attribValue.IndexOf(")", System.StringComparison.Ordinal));
                        }

                        writeEquation(top, attribType, attribValue);
                        equals = new BerCodec();
                        equals.AppendChild(top);
                        return equals;
                }

                // When there is an operator byte the type stops before it, so "cn>=5" gives type
                // "cn".
                int lenVar = (op == 0) ? offset : offset - 1;
                byte[] type = new byte[lenVar - start];
                Array.Copy(Filter, start, type, 0, lenVar - start);
                top.WriteOctetString(type);

                // Step past '=' to the first value byte.
                offset++;
                ByteWriter sb = new ByteWriter();
                // The loop ends only at ')'; text without one runs off the array and surfaces as
                // error 335.
                for (;;)
                {
                    byte testByte = Filter[offset++];
                    // op tracks state: 0 nothing yet, 0xA3 plain value, 0x87 only '*' so far, 0xA4
                    // substrings. For "(cn=ab*c)", "ab" sets 0xA3, '*' writes initial "ab" and
                    // moves to 0xA4, and ')' writes final "c".
                    if (testByte == '*')
                    {
                        switch (op)
                        {
                            case 0: // Starting out so let's set up for a presence test.
                                op = 0x87;
                                break;

                            case 0x87:
                                op = 0xA4;
                                break;

                            case 0xA3:

                                // end of the initial substring
                                op = 0xA4;
                                equals = new BerCodec();
                                equals.EncodeBytes(sb.ToArray(), 0x80);
                                break;

                            case 0xA4:
                                byte[] item = sb.ToArray();
                                if (item.Length != 0)
                                {
                                    equals.EncodeBytes(item, 0x81);
                                }

                                break;

                            // Wildcards are not allowed in '~=', '>=' or '<=' values.
                            default:
                                throw new EngineException(335, "Error in filter.");
                        } // End of Switch.

                        sb = new ByteWriter();
                    }
                    else if (testByte == ')')
                    {
                        switch (op)
                        {
                            // present
                            case 0x87:
                                // Presence is encoded as the bare attribute type with tag [7], so
                                // the type already written into top is dropped.
                                top = new BerCodec();
                                top.EncodeBytes(type, op);
                                return top;

                            // substring
                            case 0xA4:
                                byte[] item = sb.ToArray();
                                if (item.Length != 0)
                                {
                                    equals.EncodeBytes(item, 0x82);
                                }

                                // The substrings form a nested sequence placed after the attribute
                                // type.
                                equals.BeginSequence();
                                top.AppendChild(equals);
                                break;

                            case 0xA3:
                            case 0xA5:
                            case 0xA6:
                            case 0xA8:
                                top.WriteOctetString(sb.ToArray());
                                break;
                        } // end of Switch.

                        // Finish up and write the construct out!
                        top.SetTag(op);
                        return top;
                    } // Closing bracket ")"
                    else
                    {
                        switch (op)
                        {
                            case 0:
                                op = 0xA3;
                                break;

                            // A value byte after a lone '*' means there is no initial part, e.g.
                            // "cn=*ab".
                            case 0x87:
                                op = 0xA4;
                                equals = new BerCodec();
                                break;
                        }

                        // Escapes are decoded after the '*' and ')' tests, so "\2a" adds a literal
                        // byte 0x2A rather than acting as a wildcard.
                        if (testByte == '\\')
                        {
                            // Escaped characters may be given as two hex digits.
                            bool temp;
                            // Only the first digit is tested before two hex digits are consumed.
                            if (Filter[offset] >= (byte)'0' && Filter[offset] <= (byte)'9')
                            {
                                temp = true;
                            }
                            else if (Filter[offset] >= (byte)'A' && Filter[offset] <= (byte)'F')
                            {
                                temp = true;
                            }
                            else
                            {
                                temp = Filter[offset] >= (byte)'a' && Filter[offset] <= (byte)'f';
                            }

                            // since we already found one directly adjacent, assume all formatted correctly
                            if (temp)
                            {
                                testByte = BinaryTextCodec.DecodeHexByte(Filter, offset);
                                offset += 2;
                            }
                            else
                            {
                                // just drop it in, but skip the leading '\'
                                testByte = Filter[offset++];
                            }
                        } // End of '\' processing.

                        sb.Append(testByte);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including running off the array, becomes error 335 carrying the
                // cause's detail.
                string eString = "Error in filter: " + EngineException.ToDetailString(e);
                throw new EngineException(335, eString);
            }
        }

        /// <summary>
        ///  Finally finally!  This is where we actually process the filter!
        /// </summary>
        private void process()
        {
            try
            {
                if (Filter[offset++] != '(')
                {
                    throw new EngineException(335, "Error in filter.");
                }

                berConstruct = new BerCodec();

                int operand;
                // '&', '|' and '!' map to the constructed tags [0] and, [1] or, [2] not; anything
                // else is a single item.
                switch (Filter[offset])
                {
                    // If we have "(&(|(cn=a)(cn=b))(sn=c))" then:
                    case (byte)'&':
                        operand = 0xA0;
                        break;

                    case (byte)'|':
                        operand = 0xA1;
                        break;

                    case (byte)'!':
                        operand = 0xA2;
                        break;

                    default:
                        // terminalNode starts right after '(' at the attribute type.
                        berConstruct.AppendChild(terminalNode());
                        return; // If a leaf node then WE'RE DONE!
                } // End of switch...

                // If we have part of a tree, then we need to keep processing.
                offset++;

                // While there are branches left....
                FilterParser sub;
                // Each call consumes one bracketed subfilter; it stops at the first byte after
                // whitespace that is not '(', normally the closing ')'.
                while ((sub = subfilter()) != null)
                {
                    berConstruct.AppendChild(sub.GetNode());
                }

                // Since we have been decomposing an LDAP filter like '(&(|(a=b)(c=d))(e=f)(g=h))',
                // we need to go up top a level after decompositions otherwise we'll have extra ')'.

                // In other words, we need to jump past the closing ')' caused by decomposition.
                berConstruct.SetTag(operand);
            }
            catch (Exception e)
            {
                string eString = "Error in filter: " + EngineException.ToDetailString(e);
                throw new EngineException(335, eString);
            }
        }

        /// <summary>
        ///  Retrieve an LDAP filter.
        /// </summary>
        internal BerCodec GetNode()
        {
            // Parsing runs on the first call only; later calls return the same node.
            if (berConstruct == null)
            {
                process();
            }

            return berConstruct;
        }
    }
} // end of package
