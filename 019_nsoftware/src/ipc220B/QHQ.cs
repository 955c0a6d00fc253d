/*
 * Turns a stream of XML parse events into canonical XML text, in one of six modes chosen through
 * qq. Fw is called once per event. Start and end events become tags built from sorted, escaped
 * namespace declarations and attributes. Text, processing-instruction and CDATA events go through
 * the helpers below. Eb assembles the output and places newlines around events 5 and 3 when L() is
 * zero. In the two exclusive modes, pass 0 only records a namespace scope per element in
 * renderedNamespaces, keyed by elementCount. DX then sets pass 1, in which CollectNamespaces reads
 * those scopes back while the tags are written.
 */
namespace ipc220B
{
    #pragma warning disable 1591

    internal sealed class QHQ : QHj
    {
        /// <summary>
        /// Mode number from 0 to 5, as ParseCanonicalizationMethod in QHT assigns them; 2 and 3 are
        /// the exclusive modes tested by IsExclusive.
        /// </summary>
        private int mode;

        /// <summary>
        /// Set after a top-level event 5 or 3 is written, so that the next non-empty output is
        /// preceded by one newline.
        /// </summary>
        private bool pendingNewline;

        /// <summary>
        /// Becomes true once any non-empty string has gone through Eb, and is never cleared here.
        /// </summary>
        private bool hasOutput;

        private bool preserveWhitespace;

        private bool normalizeLineEndings;

        private bool keepCdata;

        /// <summary>
        /// 0 for the recording pass and 1 for the output pass; this matters only in exclusive
        /// modes, because Fw ignores it otherwise.
        /// </summary>
        private int pass;

        /// <summary>
        /// Counts start events in the current pass, starting at 1 for the first element. DX resets
        /// it between passes so that each element gets the same number in both passes.
        /// </summary>
        private int elementCount;

        /// <summary>
        /// Prefixes that the caller asks to treat inclusively. CollectNamespaces removes each one
        /// once it has been emitted, and Reset leaves this list untouched.
        /// </summary>
        private jEz inclusivePrefixes = new jEz();

        /// <summary>
        /// Scope objects recorded in pass 0, one per element, searched newest first by FindScope
        /// and cleared when the output pass ends.
        /// </summary>
        private QkY renderedNamespaces = new QkY();

        public QHQ(object owner, object context)
            : base(owner, context)
        {
            Reset();
        }

        /// <summary>
        /// Changing the mode also passes the new exclusive flag to d, so mode and that flag always
        /// agree after this call.
        /// </summary>
        public void qq(int value)
        {
            mode = value;
            d(IsExclusive());
        }

        public void qD(string value)
        {
            G(value);
        }

        /// <summary>
        /// Replaces the inclusive prefix list: null or empty input leaves it empty, and other input
        /// is split by tP on single spaces.
        /// </summary>
        public void qg(string value)
        {
            inclusivePrefixes.L();
            if (value == null || K(value) == 0)
            {
                return;
            }
            tP(value, " ", inclusivePrefixes);
        }

        public void qP(bool value)
        {
            preserveWhitespace = value;
        }

        public void qh(bool value)
        {
            normalizeLineEndings = value;
        }

        public void qy(bool value)
        {
            keepCdata = value;
        }

        /// <summary>
        /// The defaults are mode 0, line-ending normalization on, and whitespace preservation and
        /// CDATA keeping off; the namespace scopes are dropped as well.
        /// </summary>
        private void Reset()
        {
            mode = 0;
            pendingNewline = false;
            hasOutput = false;
            pass = 0;
            elementCount = 0;
            renderedNamespaces.Clear();
            preserveWhitespace = false;
            normalizeLineEndings = true;
            keepCdata = false;
        }

        /// <summary>
        /// Normalizes a text node in three stages: line endings, entity decoding, and, when L() is
        /// zero, stripping leading characters for which Ot holds.
        /// </summary>
        private string CanonicalizeText(string text)
        {
            jEW normalized = new jEW();
            int length;
            // Maps CR LF to a single LF and a lone CR to LF; for example "a\r\nb\rc" becomes
            // "a\nb\nc". The CR of a pair is skipped and the LF after it is kept.
            if (normalizeLineEndings)
            {
                length = K(text);
                for (int i = 0; i < length; i++)
                {
                    char c = text[i];
                    if (c == '\r')
                    {
                        if (i + 1 < length && text[i + 1] == '\n')
                        {
                            continue;
                        }
                        c = '\n';
                    }
                    normalized.G(c);
                }
                text = normalized.Q();
            }
            jEW decoded = new jEW();
            // Decoding comes after line-ending handling, so a CR written as a character reference
            // is not folded into LF by the step above.
            DecodeEntities(text, decoded);
            text = decoded.Q();
            // When L() is zero, leading characters for which Ot holds are cut off; text made up
            // only of such characters returns "" at once.
            if (L() == 0)
            {
                int start;
                length = K(text);
                for (start = 0; start < length; start++)
                {
                    if (!Ot(text[start]))
                    {
                        break;
                    }
                }
                if (start < length)
                {
                    text = jAU.QC(text, start);
                } else
                {
                    return "";
                }
            }
            jEW result = new jEW();
            length = K(text);
            int pos = 0;
            // Any CR still present here, for example when normalization is off, is not appended as
            // itself; Q("") is appended in its place.
            while (pos < length)
            {
                char c = text[pos];
                if (c == '\r')
                {
                    result.Q("");
                } else
                {
                    result.G(c);
                }
                pos++;
            }
            mwj.W(result.Q());
            return mwj.Q();
        }

        /// <summary>
        /// Canonicalizes a processing instruction with a character state machine. State 0 skips up
        /// to '&lt;' and state 1 skips up to '?'. State 2 drops characters for which Ot holds
        /// before the target. State 3 copies the target and data. State 5 collapses a run of Ot
        /// characters into one space, or drops the run before '?'. State 4 copies everything after
        /// a line break. State 6 follows a '?'. State 7 ignores everything after "?&gt;". For
        /// example, "&lt;?pi   a  b ?&gt;" yields "&lt;?pi a b?&gt;".
        /// </summary>
        private string CanonicalizeProcessingInstruction(string text)
        {
            jEW result = new jEW();
            int state = 0;
            int length = K(text);
            int pos = 0;
            while (pos < length)
            {
                char c = text[pos];
                switch (state)
                {
                    case 0:
                    {
                        if (c == '<')
                        {
                            result.G(c);
                            state = 1;
                        }
                        break;
                    }

                    case 1:
                    {
                        if (c == '?')
                        {
                            result.G(c);
                            state = 2;
                        }
                        break;
                    }

                    // The first character written after "<?" decides the next state: a '?' at once
                    // means an empty instruction and goes to state 6.
                    case 2:
                    {
                        if (Ot(c))
                        {
                            break;
                        }
                        result.G(c);
                        if (c == '?')
                        {
                            state = 6;
                        } else
                        {
                            state = 3;
                        }
                        break;
                    }

                    case 3:
                    {
                        if (c == '\r')
                        {
                            // A CR LF pair counts as one line break: pos moves past the LF, and
                            // the pair becomes a single LF only when normalizeLineEndings is set.
                            if (length > pos + 1 && text[pos+1] == '\n')
                            {
                                if (normalizeLineEndings)
                                {
                                    result.G('\n');
                                } else
                                {
                                    result.Q("\r\n");
                                }
                                pos++;
                            } else
                            {
                                if (normalizeLineEndings)
                                {
                                    result.G('\n');
                                } else
                                {
                                    result.G(c);
                                }
                            }
                            // After any line break, state 4 copies characters verbatim, so a later
                            // run of Ot characters is no longer collapsed until the next '?'.
                            state = 4;
                        } else
                        {
                            if (c == '\n')
                            {
                                result.G(c);
                                state = 4;
                            } else
                            {
                                // An Ot character is not written here; state 5 decides later
                                // whether it becomes one space or is dropped before the closing
                                // '?'.
                                if (Ot(c))
                                {
                                    state = 5;
                                } else
                                {
                                    result.G(c);
                                }
                            }
                        }
                        break;
                    }

                    case 4:
                    {
                        result.G(c);
                        if (c == '?')
                        {
                            state = 6;
                        }
                        break;
                    }

                    // A '?' closes the instruction only when '>' follows; any other character
                    // sends the machine back to state 3.
                    case 6:
                    {
                        result.G(c);
                        if (c == '>')
                        {
                            state = 7;
                        } else
                        {
                            state = 3;
                        }
                        break;
                    }

                    // Everything after the closing "?>" is ignored.
                    case 7:
                    {
                        break;
                    }

                    case 5:
                    {
                        if (Ot(c))
                        {
                            break;
                        }
                        if (c == '?')
                        {
                            result.G(c);
                            state = 6;
                        } else
                        {
                            // The single space stands in for the whole skipped run; in the example
                            // above, "a  b" becomes "a b".
                            result.G(' ');
                            result.G(c);
                            state = 3;
                        }
                        break;
                    }
                }
                pos++;
            }
            mwj.W(result.Q());
            return mwj.Q();
        }

        /// <summary>
        /// For kind "CDATA" with keepCdata off, the data is written as character data with &amp;,
        /// &lt; and &gt; escaped. In every other case, raw is passed to W after data.
        /// </summary>
        private string FormatCdata(string kind, string data, string raw)
        {
            jEW result = new jEW();
            result.W(data);
            if (Z(kind, "CDATA") && !keepCdata)
            {
                result.B("&", "&amp;");
                result.B("<", "&lt;");
                result.B(">", "&gt;");
            } else
            {
                result.W(raw);
            }
            mwj.W(result.Q());
            return mwj.Q();
        }

        /// <summary>
        /// Fills four lists for one start tag. nsValues[i] belongs to nsNames[i], and attrValues[j]
        /// to attrNames[j]. WriteStartTag reads each pair by the same index, so the two list pairs
        /// must stay aligned.
        /// </summary>
        private void BuildAttributes(jEz nsNames, jEz attrNames, jEz nsValues, jEz attrValues)
        {
            jEW escaped = new jEW();
            QUo element = x();
            element.T(nsNames);
            element.Q(attrNames);
            // CollectNamespaces runs before sorting because it can add names and blank out names,
            // and the blank entries must be sorted together with the rest.
            CollectNamespaces(nsNames);
            SortNamespaces(nsNames);
            SortAttributes(attrNames);
            int i;
            for (i = 0; i < nsNames.f(); i++)
            {
                // A name blanked by CollectNamespaces still gets an empty value, so later indexes
                // in nsValues stay in step with nsNames.
                if (Z(nsNames.wh(i), ""))
                {
                    nsValues.wl("");
                    continue;
                }
                EscapeAttributeValue(Q(nsNames.wh(i), true), escaped);
                nsValues.wl(escaped.Q());
            }
            for (i = 0; i < attrNames.f(); i++)
            {
                EscapeAttributeValue(p(attrNames.wh(i)), escaped);
                attrValues.wl(escaped.Q());
            }
        }

        private void WriteEndTag(string name, jEW output)
        {
            output.Q("</");
            output.Q(name);
            output.Q(">");
        }

        /// <summary>
        /// Bubble sort over the declaration names. A pair is swapped whenever jEW.e returns a value
        /// above zero for it, so pairs that compare equal keep their order.
        /// </summary>
        private void SortNamespaces(jEz names)
        {
            jEW current = new jEW();
            jEW next = new jEW();
            for (int i = 0; i < names.f() - 1; i++)
            {
                for (int j = 0; j < names.f() - i - 1; j++)
                {
                    current.W(names.wh(j));
                    next.W(names.wh(j+1));

                    if (jEW.e(current.Q(), next.Q()) > 0)
                    {
                        names.tm(j, next.Q());
                        names.tm(j+1, current.Q());
                    }
                }
            }
        }

        /// <summary>
        /// Bubble sort of attribute names, split by tg into prefix and local part. Unprefixed names
        /// go before prefixed ones, and unprefixed names are ordered by local part. Two prefixed
        /// names are ordered by the value Q gives for "xmlns:" plus the prefix, then by local part.
        /// </summary>
        private void SortAttributes(jEz names)
        {
            jEW firstPrefix = new jEW();
            jEW firstLocal = new jEW();
            jEW secondPrefix = new jEW();
            jEW secondLocal = new jEW();
            jEW first = new jEW();
            jEW second = new jEW();
            for (int i = 0; i < names.f() - 1; i++)
            {
                for (int j = 0; j < names.f() - i - 1; j++)
                {
                    first.W(names.wh(j));
                    second.W(names.wh(j+1));
                    tg(first.Q(), firstPrefix, firstLocal);
                    tg(second.Q(), secondPrefix, secondLocal);
                    // Both swap tests use the prefixes and locals read before any swap in this
                    // step. The first test needs at least one empty prefix and the second needs
                    // two non-empty ones, so at most one of them swaps a given pair.
                    if (!firstPrefix.U("") && secondPrefix.U("") || firstPrefix.U("") && secondPrefix.U("") && jEW.e(firstLocal.Q(), secondLocal.Q()) > 0)
                    {
                        names.tm(j, second.Q());
                        names.tm(j+1, first.Q());
                    }
                    if (!firstPrefix.U("") && !secondPrefix.U(""))
                    {
                        // The prefix buffers are overwritten with the resolved values only for
                        // this comparison; the next step reads both names again and splits them
                        // afresh.
                        firstPrefix.W(Q(Qo("xmlns:", firstPrefix.Q()), true));
                        secondPrefix.W(Q(Qo("xmlns:", secondPrefix.Q()), true));
                        if (jEW.e(firstPrefix.Q(), secondPrefix.Q()) > 0 || jEW.e(firstPrefix.Q(), secondPrefix.Q()) == 0 && jEW.e(firstLocal.Q(), secondLocal.Q()) > 0)
                        {
                            names.tm(j, second.Q());
                            names.tm(j+1, first.Q());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears output, decodes entities in value, then writes '"' as &amp;quot; and every
        /// character that IsControlChar flags as a hex character reference; all other characters,
        /// including '&lt;' and '&amp;', are copied unchanged.
        /// </summary>
        private void EscapeAttributeValue(string value, jEW output)
        {
            jEW source = new jEW();
            jEW decoded = new jEW();
            output.a();
            source.W(value);
            // Decoding first turns an existing &quot; or numeric reference into its character, so
            // it is escaped once here and not twice.
            DecodeEntities(source.Q(), decoded);
            value = decoded.Q();
            int length = K(value);
            for (int i = 0; i < length; i++)
            {
                char c = value[i];
                if (c == '"')
                {
                    output.Q("&quot;");
                } else
                {
                    if (IsControlChar(c))
                    {
                        WriteCharReference(output, c);
                    } else
                    {
                        output.G(c);
                    }
                }
            }
        }

        /// <summary>
        /// Decides which namespace declarations a start tag prints. In exclusive modes, the list
        /// comes from the scope recorded for this element number in pass 0, plus any inclusive
        /// prefixes. Otherwise, the element's own declarations are kept except those with no value
        /// or already rendered by an ancestor, and on elements where p() holds, declared prefixes
        /// are added.
        /// </summary>
        private void CollectNamespaces(jEz names)
        {
            QUo element = x();
            if (IsExclusive())
            {
                // Exclusive modes do not use the element's own declarations at all: the list is
                // whatever the pass-0 scope for the same elementCount holds, or it is reset
                // through L when no scope was recorded.
                QUR scope = FindScope(elementCount);
                if (scope == null)
                {
                    names.L();
                } else
                {
                    scope.d(names);
                }
                if (inclusivePrefixes.f() > 0)
                {
                    jEW value = new jEW();
                    jEW name = new jEW();
                    jEz declared = new jEz();
                    M(declared);
                    jEz handled = new jEz();
                    for (int i = 0; i < inclusivePrefixes.f(); i++)
                    {
                        name.W("");
                        name.Q(inclusivePrefixes.wh(i));
                        value.a();
                        // The name "xmlns:#default" is looked up as "", so the default namespace
                        // can be forced in through the inclusive list.
                        if (name.U("xmlns:#default"))
                        {
                            name.W("");
                        }
                        element.L(name.Q(), value);
                        // When the element itself has no value for the prefix, one is taken from
                        // Q, but only if the prefix is among those filled in by M.
                        if (!(value.N() > 0))
                        {
                            int index = declared.wu(name.Q());
                            if (!(index == -1))
                            {
                                value.W(Q(name.Q(), false));
                            }
                        }
                        // A prefix that resolved to a value is listed once, added to this
                        // element's scope, and removed by PruneNamespace from later scopes that
                        // bind it to the same value or to nothing.
                        if (value.N() > 0)
                        {
                            if (names.wu(name.Q()) < 0)
                            {
                                names.wl(name.Q());
                            }
                            handled.wy(i);
                            if (IsExclusive())
                            {
                                scope.a(name.Q());
                                PruneNamespace(name.Q(), value.Q());
                            }
                        }
                    }
                    // Inclusive prefixes handled at this element are dropped from the list, so
                    // each one is forced onto only the first element where it resolves; the others
                    // stay for later elements.
                    if (handled.f() > 0)
                    {
                        jEz remaining = new jEz();
                        for (int j = 0; j < inclusivePrefixes.f(); j++)
                        {
                            bool found = false;
                            for (int k = 0; k < handled.f(); k++)
                            {
                                int handledIndex = handled.wJ(k);
                                if (handledIndex == j)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                remaining.wl(inclusivePrefixes.wh(j));
                            }
                        }
                        inclusivePrefixes.L();
                        for (int j = 0; j < remaining.f(); j++)
                        {
                            inclusivePrefixes.wl(remaining.wh(j));
                        }
                    }
                }
            } else
            {
                // On an element where p() holds, every prefix filled in by M that the element
                // lacks is added to it with the value from Q, and appended to names.
                if (element.p())
                {
                    jEz declared = new jEz();
                    M(declared);
                    for (int i = 0; i < declared.f(); i++)
                    {
                        string prefix = declared.wh(i);
                        jEW value = new jEW();
                        if (!element.L(prefix, value))
                        {
                            element.W(prefix, Q(prefix, false));
                            names.wl(prefix);
                        }
                    }
                }
                jEW uri = new jEW();
                int index = 0;
                while (index < names.f())
                {
                    string name = names.wh(index);
                    // Entries are blanked with "" rather than removed, so indexes stay stable
                    // while the loop runs. A name goes if the element has no value for it, or if
                    // IsRenderedByAncestor reports that the same value is already in force.
                    if (!element.L(name, uri) || IsRenderedByAncestor(name, uri.Q()))
                    {
                        names.tm(index, "");
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Decodes the reference at start and returns the index just past it, or -1 when none is
        /// recognized. Only &amp;apos;, &amp;quot;, and hex or decimal references up to 255 are
        /// decoded. Other named entities such as &amp;amp; return -1, so DecodeEntities leaves them
        /// in place.
        /// </summary>
        private int DecodeEntity(string text, int start, jEW output)
        {
            // The test start + 5 < K(text) ensures that six characters are available for the
            // six-character names.
            if (start + 5 < K(text) && QUz.V(tl(text, start, start + 6), "&apos;"))
            {
                output.W("'");
                return start + 6;
            }
            if (start + 5 < K(text) && QUz.V(tl(text, start, start + 6), "&quot;"))
            {
                output.W("\"");
                return start + 6;
            }
            // Numeric references need more than three characters from start; anything shorter is
            // treated as plain text.
            if (!(start + 3 < K(text)))
            {
                return -1;
            }
            if (QUz.V(tl(text, start, start + 3), "&#x"))
            {
                int end = tX(text, ";", start + 3);
                if (end < 0)
                {
                    return -1;
                }
                int code = 0;
                // Hex digits accumulate four bits at a time. For "&#x41;", the digit 4 gives 4 and
                // the digit 1 gives (4<<4)+1 = 65, so 'A' is written. Any character that is not a
                // hex digit rejects the whole reference.
                for (int i = start + 3; i < end; i++)
                {
                    char c = text[i];
                    if (c >= '0' && c <= '9')
                    {
                        code = (code<<4) + (c - '0');
                        continue;
                    }
                    if (c >= 'a' && c <= 'f')
                    {
                        code = (code<<4) + c - 'a' + 10;
                        continue;
                    }
                    if (c >= 'A' && c <= 'F')
                    {
                        code = (code<<4) + c - 'A' + 10;
                        continue;
                    }
                    return -1;
                }
                // Values above 255 are rejected, so for example &#x100; stays as literal text.
                if (code > 255)
                {
                    return -1;
                }
                output.a();
                output.G((char) code);
                return end + 1;
            }
            // The decimal form works the same way with base 10: "&#65;" gives 6 and then 6*10+5 =
            // 65.
            if (QUz.V(tl(text, start, start + 2), "&#"))
            {
                int end = tX(text, ";", start + 2);
                if (end < 0)
                {
                    return -1;
                }
                int code = 0;
                for (int i = start + 2; i < end; i++)
                {
                    char c = text[i];
                    if (c >= '0' && c <= '9')
                    {
                        code = (code *10) + (c - '0');
                        continue;
                    }
                    return -1;
                }
                if (code > 255)
                {
                    return -1;
                }
                output.a();
                output.G((char) code);
                return end + 1;
            }
            return -1;
        }

        /// <summary>
        /// Copies text to output and replaces each reference that DecodeEntity accepts. When a
        /// reference is rejected, one '&amp;' is written literally and scanning resumes just after
        /// it, so the loop always moves forward and ends once no '&amp;' is left.
        /// </summary>
        private void DecodeEntities(string text, jEW output)
        {
            jEW entity = new jEW();
            while (true)
            {
                int start = tX(text, "&", 0);
                if (start < 0)
                {
                    output.Q(text);
                    return;
                }
                output.Q(tl(text, 0, start));
                int next = DecodeEntity(text, start, entity);
                if (next < 0)
                {
                    output.Q("&");
                    text = Qr(text, start + 1);
                } else
                {
                    output.Q(entity.Q());
                    text = Qr(text, next);
                }
            }
        }

        /// <summary>
        /// Writes the low byte of c as "&amp;#x", then uppercase hex digits with no leading zeros,
        /// then ";". For example, 27 gives the digits B and then 1 (least significant first), which
        /// are written reversed as "&amp;#x1B;".
        /// </summary>
        private void WriteCharReference(jEW output, char c)
        {
            output.Q("&#x");
            jEz digits = new jEz();
            string[] hexDigits = new string[]
            {
                "0",
                "1",
                "2",
                "3",
                "4",
                "5",
                "6",
                "7",
                "8",
                "9",
                "A",
                "B",
                "C",
                "D",
                "E",
                "F"
            };
            int value = c & 255;
            while (value > 0)
            {
                int digit = value%16;
                value = value/16;
                digits.wl(hexDigits[digit]);
            }
            // The digits were collected least significant first, so they are written in reverse.
            for (int i = digits.f() - 1; i >= 0; i--)
            {
                output.Q(digits.wh(i));
            }
            output.Q(";");
        }

        /// <summary>
        /// Writes "&lt;name", then each non-blank namespace declaration with its value from
        /// nsValues, then every attribute with its value from attrValues, each value in double
        /// quotes, then "&gt;".
        /// </summary>
        private void WriteStartTag(string name, jEz nsNames, jEz attrNames, jEz nsValues, jEz attrValues, jEW output)
        {
            output.Q("<");
            output.Q(name);
            int i = 0;
            while (i < nsNames.f())
            {
                // Blank entries are the declarations that CollectNamespaces chose to suppress.
                if (QUz.V(nsNames.wh(i), ""))
                {
                    i++;
                    continue;
                }
                output.Q(" ");
                output.Q(nsNames.wh(i));
                output.Q("=\"");
                output.Q(nsValues.wh(i));
                output.Q("\"");
                i++;
            }
            for (int j = 0; j < attrNames.f(); j++)
            {
                output.Q(" ");
                output.Q(attrNames.wh(j));
                output.Q("=\"");
                output.Q(attrValues.wh(j));
                output.Q("\"");
            }
            output.Q(">");
        }

        /// <summary>
        /// Flags low-byte values 0 to 31 and 127; only the low byte is tested, because of the mask
        /// with 255.
        /// </summary>
        private bool IsControlChar(char c)
        {
            int value = c & 255;
            return value == 127 || value >= 0 && value <= 31;
        }

        /// <summary>
        /// Walks from the parent (L() - 2) towards the root and returns whether the first ancestor
        /// that binds prefix binds it to uri. The walk stops after the first ancestor on which p()
        /// holds, and it does not run when the current element has p() itself.
        /// </summary>
        private bool IsRenderedByAncestor(string prefix, string uri) {
            QUo element = x();
            if (element.p())
            {
                return false;
            }
            jEW value = new jEW();
            int start = L() - 2;
            bool stop = false;
            for (int depth = start; depth >= 0; depth--)
            {
                if (stop)
                {
                    break;
                }
                QUo ancestor = Y(depth);
                // The ancestor on which p() holds is still checked; the stop flag only ends the
                // walk after that ancestor.
                if (ancestor.p())
                {
                    stop = true;
                }
                if (ancestor.L(prefix, value))
                {
                    return value.U(uri);
                }
            }
            // When no ancestor binds the prefix, an empty uri counts as already rendered, so an
            // empty default declaration with nothing to undo is suppressed.
            if (K(uri) == 0)
            {
                return true;
            }
            return false;
        }

        private bool IsExclusive()
        {
            return mode == 3 || mode == 2;
        }

        /// <summary>
        /// Searches newest first for the scope tagged with element number index, and returns null
        /// when there is none.
        /// </summary>
        private QUR FindScope(int index)
        {
            for (int i = renderedNamespaces.Count - 1; i >= 0; i--)
            {
                QUR scope = (QUR) renderedNamespaces[i];
                if (scope.e() == index)
                {
                    return scope;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first scope that holds prefix. In every later scope, it removes prefix when
        /// that scope has no value for it or the value equals uri, since the earlier declaration
        /// already covers it. Scopes left empty are then dropped.
        /// </summary>
        private void PruneNamespace(string prefix, string uri)
        {
            bool found = false;            
            for (int i=0; i<renderedNamespaces.Count; i++)
            {
                QUR scope = (QUR) renderedNamespaces[i];
                if (!found)
                {
                    if (scope.j(prefix))
                    {
                        found = true;
                    }
                } else
                {
                    jEW value = new jEW();
                    scope.B(prefix, value);
                    if (value.N() <= 0 || value.U(uri))
                    {
                        scope.U(prefix);
                    }
                }
            }
            // Removal runs from the end, so deleting an entry does not shift the ones still to be
            // checked.
            for (int i = renderedNamespaces.Count - 1; i >= 0; i--)
            {
                QUR scope = (QUR) renderedNamespaces[i];
                if (scope.s() == 0)
                {
                    renderedNamespaces.W(i);
                }
            }
        }

        /// <summary>
        /// Removes the scope that is the same object as target, searching from the end; only the
        /// last such entry is removed.
        /// </summary>
        private void RemoveScope(QUR target)
        {
            for (int i = renderedNamespaces.Count - 1; i >= 0; i--)
            {
                QUR scope = (QUR) renderedNamespaces[i];
                if ((object)scope == (object)target)
                {
                    renderedNamespaces.W(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Pass-0 work for exclusive modes. A start event creates a scope tagged with the current
        /// elementCount, fills it with the visibly used prefixes not already declared by an
        /// ancestor's scope, plus the element's own declarations named in inclusivePrefixes. An end
        /// event drops that element's scope if it ended up empty.
        /// </summary>
        private void TrackExclusiveScope(int eventType)
        {
            if (eventType == 1)
            {
                jEz prefixes = new jEz();
                QUR newScope = new QUR();
                renderedNamespaces.Add(newScope);
                QUR scope = (QUR) renderedNamespaces.s();
                QUo element = x();
                // The element and its scope both receive the same number, so FindScope can pair
                // them in pass 0 and CollectNamespaces can find the scope again in pass 1.
                element.p(elementCount);
                scope.r(elementCount);
                CollectVisiblePrefixes(element, prefixes);
                int i;
                for (i = 0; i < prefixes.f(); i++)
                {
                    if (IsPrefixAlreadyDeclared(prefixes.wh(i)))
                    {
                        continue;
                    }
                    scope.a(prefixes.wh(i));
                }
                if (inclusivePrefixes.f() > 0)
                {
                    jEz names = new jEz();
                    element.T(names);
                    for (int j = 0; j < names.f(); j++)
                    {
                        jEW prefix = new jEW();
                        prefix.W(names.wh(j));
                        if (prefix.QD(""))
                        {
                            prefix.W(Qr(prefix.Q(), 5));
                            if (prefix.QD(":"))
                            {
                                prefix.W(Qr(prefix.Q(), 1));
                            }
                        }
                        if (inclusivePrefixes.wu(prefix.Q()) != -1)
                        {
                            scope.a(names.wh(j));
                        }
                    }
                }
                scope.p(element);
            } else
            {
                // The scope is found again by the number stored on the element at its start event.
                if (eventType == 2)
                {
                    QUo element = x();
                    QUR scope = FindScope(element.T());
                    if (scope.s() == 0)
                    {
                        RemoveScope(scope);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the prefixes that the element and its attributes use. Only attribute names with a
        /// colon after the first character contribute. The element name always contributes, with an
        /// empty prefix when it has no colon, so an unprefixed element counts as using the default
        /// namespace. Duplicates are skipped.
        /// </summary>
        private void CollectVisiblePrefixes(QUo element, jEz prefixes)
        {
            jEW name = new jEW();
            jEW prefix = new jEW();
            jEz attributes = new jEz();
            prefixes.L();
            int colon = -1;
            element.Q(attributes);
            for (int i = 0; i < attributes.f(); i++)
            {
                prefix.W("");
                name.W(attributes.wh(i));
                colon = name.QL(":");
                if (colon > 0)
                {
                    name.f(0, colon);
                    prefix.Q(":");
                    prefix.Q(name.Q());
                    if (prefixes.wu(prefix.Q()) < 0)
                    {
                        prefixes.wl(prefix.Q());
                    }
                }
            }
            prefix.W("");
            name.W(element.L());
            colon = name.QL(":");
            if (colon > 0)
            {
                name.f(0, colon);
                prefix.Q(":");
                prefix.Q(name.Q());
            }
            if (prefixes.wu(prefix.Q()) < 0)
            {
                prefixes.wl(prefix.Q());
            }
        }

        /// <summary>
        /// Walks ancestors from the parent outward. The first ancestor whose pass-0 scope holds
        /// prefix decides: the result is whether r(prefix, depth) equals Q(prefix, true). With no
        /// such ancestor, the result is true only when Z holds for "x" and Q(prefix, true).
        /// </summary>
        private bool IsPrefixAlreadyDeclared(string prefix)
        {
            for (int depth = L() - 2; depth >= 0; depth--)
            {
                QUo ancestor = Y(depth);
                QUR scope = FindScope(ancestor.T());
                if (scope != null)
                {
                    if (scope.j(prefix))
                    {
                        jEW value = new jEW();
                        value.W(r(prefix, depth));
                        return (value.U(Q(prefix, true)));
                    }
                }
            }
            if (Z("x", Q(prefix, true)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry point for each event. Event 1 (start tag) increments elementCount in both passes,
        /// so element numbering matches between pass 0 and pass 1. In pass 0 of exclusive modes, Fw
        /// only tracks scopes and writes nothing.
        /// </summary>
        protected internal override void Fw(int eventType, string text, string kind, string name, string closingName)
        {
            if (eventType == 1)
            {
                elementCount++;
            }
            if (IsExclusive() && pass == 0)
            {
                TrackExclusiveScope(eventType);
                return;
            }
            if (eventType == 1)
            {
                jEz nsNames = new jEz();
                jEz attrNames = new jEz();
                jEz nsValues = new jEz();
                jEz attrValues = new jEz();
                jEW tag = new jEW();
                BuildAttributes(nsNames, attrNames, nsValues, attrValues);
                WriteStartTag(name, nsNames, attrNames, nsValues, attrValues, tag);
                Eb(eventType, tag.Q());
                return;
            } else
            {
                if (eventType == 2)
                {
                    jEW tag = new jEW();
                    WriteEndTag(closingName, tag);
                    Eb(eventType, tag.Q());
                    return;
                } else
                {
                    // The instruction is dropped when QY holds for "xml version" or when
                    // canonicalization left nothing.
                    if (eventType == 5)
                    {
                        jEW instruction = new jEW();
                        instruction.W(CanonicalizeProcessingInstruction(text));
                        if (instruction.QY("xml version"))
                        {
                            return;
                        }
                        if (instruction.N() == 0)
                        {
                            return;
                        }
                        Eb(eventType, instruction.Q());
                        return;
                    } else
                    {
                        if (eventType == 3)
                        {
                            // Event 3 is passed through unchanged only in modes 1, 3 and 5, the
                            // values given to the _COMMENTS method names; in other modes it
                            // produces no output.
                            if (!(mode != 1 && mode != 3) || mode == 5)
                            {
                                Eb(eventType, text);
                                return;
                            }
                        } else
                        {
                            if (eventType == 0)
                            {
                                Eb(eventType, CanonicalizeText(text));
                                return;
                            } else
                            {
                                if (eventType == 6)
                                {
                                    Eb(eventType, FormatCdata(kind, name, text));
                                    return;
                                } else
                                {
                                    // Event 4 is written only when preserveWhitespace is set;
                                    // without it the event is discarded, and so is any event type
                                    // not handled above.
                                    if (eventType == 4)
                                    {
                                        if (preserveWhitespace)
                                        {
                                            Eb(eventType, CanonicalizeText(text));
                                            return;
                                        }
                                    } else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In exclusive modes, the first completion switches to pass 1 and resets the element
        /// counter before calling G and W. The second completion clears the recorded scopes,
        /// returns pass to 0 and hands on to base.DX. Other modes finish in one step.
        /// </summary>
        protected internal override void DX()
        {
            if (IsExclusive())
            {
                if (pass == 0)
                {
                    pass = 1;
                    elementCount = 0;
                    G();
                    W();
                } else
                {
                    pass = 0;
                    elementCount = 0;
                    renderedNamespaces.Clear();
                    base.DX();
                }
            } else
            {
                base.DX();
            }
        }

        /// <summary>
        /// Events 5 and 3 written while L() is zero are separated from earlier output by a newline,
        /// and they leave pendingNewline set. The next non-empty output of any kind then starts
        /// with a newline, and empty strings do not consume that newline.
        /// </summary>
        protected internal override void Eb(int eventType, string output)
        {
            if ((eventType == 5 || eventType == 3) && L() == 0)
            {
                if (hasOutput)
                {
                    Op("\n");
                }
                Op(output);
                pendingNewline = true;
            } else {
                if (pendingNewline && K(output) > 0)
                {
                    Op("\n");
                    pendingNewline = false;
                }
                Op(output);
            }
            if (!hasOutput && K(output) > 0)
            {
                hasOutput = true;
            }
        }
    }
}
