using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ipw240P {
	internal partial class dFV : Md {
		// decodes the predefined and numeric character entities
		private void J(StringBuilder text, int start, int end, dSr output) {

			int length = end - start;
			if (length == 2 && text[start] == 'l' && text[start + 1] == 't') {
				output.CL('<');
			}
			else if (length == 2 && text[start] == 'g' && text[start + 1] == 't') {
				output.CL('>');
			}
			else if (length == 3 && text[start] == 'a' && text[start + 1] == 'm' && text[start + 2] == 'p') {
				output.CL('&');
			}
			else if (length == 4 && text[start] == 'a' && text[start + 1] == 'p' && text[start + 2] == 'o' && text[start + 3] == 's') {
				output.CL('\'');
			}
			else if (length == 4 && text[start] == 'q' && text[start + 1] == 'u' && text[start + 2] == 'o' && text[start + 3] == 't') {
				output.CL('"');
			}
			else if (length > 0 && text[start] == '#') {
				try {
					// "#x41" goes through the hex path and "#65" through Int32.Parse; either way
					// the result is cast to a single char, so code points above 0xFFFF do not fit.
					if (text[start + 1] == 'x') {
						// Hex
						output.CL((char)dxa.sV(text.ToString(start + 2, end - (start + 2))));
					}
					else {
						// Whole
						output.CL((char)System.Int32.Parse(text.ToString(start + 1, end - (start + 1))));
					}
				}
				catch (System.Exception) {
					// just continue
				}
			}
		}

		// handle start and end entity refs in attributes
		private String XJ(char terminator) {

			dSr result = new dSr(16);

			if (C || lwl == 1) {

				// handle special character entities
				// not surrogates, so no need to inc by 2
				// *we are assured there's an end, since we got this far*
				this.J(this.Q, W, lwe, result);
			}

			// No character was produced, so the reference is kept as literal text, "&name" plus
			// ";" when that was the terminator.
			if (result.g() == 0) {

				String entity = s(W, lwe);

				// check for validity - if this is supposed to be wellformed, this
				// entity cant be in the XML. If validating, we still need to leave
				// entity refs for GE's that aren't in the DTD as-is b/c they might be
				// in an xsd import.
				if (!this.Wa() && dxa.RR(entity))
					throw new dxQ(204, "Unescaped character " + this.Q[W - 1] + " in the XML");

				// set up entity RefText
				result.CL('&');
				result.CL(entity);

				// Get any concluding ';'
				if (terminator == ';') {
					result.CL(terminator);
				}
			}

			if (!u) {
				String name = s(W, lwe);
				this.MQ(name, result);
			}

			return result.Y();
		}

		// collect the tag name
		private void WD() {

			B = j.k(this.Q, lwc, lwd);

			lwc = lvz;
			lvf = "";

			if (lvg) {
				// JIT notification of prefix-mappings known on the
				// next tag, before the ELEMENT event.
				lvn.k();
				lvm.Add(B);
			}
		}

		// collect attribute name
		private void WU() {

			lvf = j.k(this.Q, lwc, lwd);
			lwc = lvz;
		}

		// take the attribute name, notify ATTRIBUTE
		private void Wi() {
			// An xmlns or xmlns:p attribute declares a mapping instead of being reported as an
			// ordinary attribute; "xmlns" alone gives the empty prefix.
			if (lvg && r && lvf.StartsWith("xmlns", System.StringComparison.Ordinal)) {
				string prefix = "";
				int colon = lvf.IndexOf(":", System.StringComparison.Ordinal);
				if (colon > 0)
					prefix = dxa.sa(lvf, colon + 1);
				String uri = LG(); // got whole attribute String
				dFe mapping = new dFe(uri, prefix); // namespaces have empty prefix strings
				if (this.a) {
					lvo.Add(mapping); // hold ns until ATTRIBUTE
				}
				lvn.EN(mapping);
				// extract URI for pending attributes
				for (int i = 0; i < lvq.Count; i++) {
					daI attribute = (daI)(lvq[i]);
					if (attribute != null && prefix.Equals(attribute.V())) {
						attribute.i(uri);
					}
				}

				MC(prefix, uri);
			}
			else {
				if (lwk) {
					// just store attribute name, value pairs
					m(lvf, LK());
				}
				else {
					// get resolved namespaces after start(known) tag, before attributes
					dFu qname;
					try {
		                // When prefix resolution throws, the attribute is still reported with an
		                // unresolved name instead of failing the whole tag.
		                qname = r ? vX(lvf) : new dFu(lvf);
					}
					catch (dxQ) {
						qname = new dFu(lvf);
					}
					b(qname.U, qname.M, qname.j, LK());
				}
			}

			lvf = "";
			lwc = lvz;
			N = false;
		}

		// notify an empty element: start and end
		private void Wn() {

			Xy(true);
			Xs(true);
		}

		// Notify program that a new element begins
		private void Xy(bool empty) {
			// The length test comes first so the case-insensitive compare runs only for
			// six-character names.
			if (B.Length == 6 && dxa.sF("SCRIPT", B)) {
				G = true;
			}

			if (C || lvg) {
				dFu qname;
				if (lvg) {
					qname = F(B, true); // push (for endElement)
				}
				else {
					// for all others, split names
					qname = new dFu(lwj ? B : vf(B));
				}

				jj(qname.M, qname.U, B, empty);

				// notify DOM
				if (C) {
					dFJ node = new dFJ(lvs, qname, lvq, lvo, T, lvz);
					Xl(node);
					lvs = node;
					if (Y == null && lvv != null && lvv.Length > 0) lvv = "";
				}
			}
			else {
				jj("", lwj ? B : vf(B), B, empty);
			}

			// got a start tag, reset element beginning ptr
			v = D;
			lwq = 1;
		}

		// Notify program that an element ended
		private void Xs(bool empty) {
			XQ(0);

			String name = (empty) ? B : j.k(this.Q, lwc, lwd);

			if (G && dxa.sF(name, "SCRIPT")) {
				G = false;
			}

			if (C || lvg) {
				dFu qname;
				if (lvg) {
					qname = F(name, false); // get from the Namespace stack
				}
				else {
					qname = new dFu(lwj ? name : vf(name));
				}

				dFJ at;
				if (C && lvs != null) {
					lvs.lva = lvz;
					if (empty) {
						lvs.N = lvs.M;
					}
					else {
						lvs.N = T;
					}

					// A node with no other content whose span is all whitespace characters (flag
					// bit 1 in A) gets that span stored through kV; for "<a>  </a>" that is the
					// two spaces.
					if (lvx && lvs.EH().Length == 0) {
						if (lvs.N > lvs.M) {
							bool allWhitespace = true;
							string value;

							for (int i = lvs.M; allWhitespace && i < lvs.N; i++) {
								if ((A[this.Q[i]] & 1) == 0)
									allWhitespace = false;
							}

							value = this.b(lvs.M, lvs.N);
							if (allWhitespace)
								lvs.kV(value);
						}
					}
				}

				// The parent is read before jN fires, and lvs is moved up to it only after the end
				// event.
				at = (lvs == null) ? null : lvs.EW();

				jN(qname.M, qname.U, name, empty);

				if (C && at != null)
					lvs = at;

				// With lwp set and no parent, the tree has returned to top level, so later nodes
				// are added as top-level siblings.
				if (C && lwp && at == null)
					lvs = null;

				// DOM => also notify END and POP
				if (lvg) {
					// The end tag must match the top of lvm, the stack of open tag names; an empty
					// stack or a different name is rejected as unbalanced.
					if (lvm.Count == 0 || !name.Equals(dSH.X(lvm))) {
						throw new dxQ(201, "Unbalanced element tag: " + name);
					}
					else {
						lvm.RemoveAt(lvm.Count - 1);
					}

					// JIT notification of prefix-mappings done, which
					// are scoped to the outgoing element
					IList<dFe> mappings = lvn.V();
					if (mappings != null) {
						dFe mapping = null;
						for (int k = 0; k < mappings.Count; k++) {
							mapping = (dFe)(mappings[k]);
							pL(mapping.g());
						}
					}

					// Mappings scoped to the closing element are reported through pL above and
					// only then dropped.
					lvn.q();
				}
			}
			else {
				jN("", lwj ? name : vf(name), name, empty);
			}

			lwc = lvz;

			v = D;
			lwq = 2;
		}

        // adds a node to the XDOM
        private void Xl(dFJ node) {
            if (lvs != null)
                lvs.t(node);
            else {
                if (lvr == null) {
                    lvr = node;
                }
                else {
                    dFJ last = lvr;
                    // Walks the sibling chain to its end, so each added top-level node takes time
                    // linear in the number of earlier ones.
                    for (; last.ET() != null; last = last.ET())
                    {
                    }
                    last.u(node);
                }
            }
        }

		private void Wy() {

			XQ(0);
			String data = LG();
			vR(data);

			if (lwp)
				Xl(new dFM(lvs, data, T, lvz));

			v = D;
		}

        // notify the XML declaration
        private void WB() {
            XQ(0);

            string declaration;
            // An empty or inverted span yields an empty declaration, and the attribute scan is
            // then skipped.
            if (lwc < lwd)
                declaration = s(lwc, lwd);
            else
                declaration = "";

            int space = declaration.IndexOf(" ", System.StringComparison.Ordinal);

            if (space > -1) {
                String attributes = dxa.sa(declaration, space + 1);
                dxB match = O.b(attributes);
                if (match.QZ()) {
                    do {
                        String name = match.X(1);
                        String value = match.X(3);

                        // The encoding pseudo-attribute is remembered in lwm as well as being
                        // reported.
                        if (dxa.sF(name, "encoding")) {
                            lwm = value;
                        }

                        if (lwk) {
                            m(name, value);
                        }
                        else {
                            lvq.Add(new daI(name, "", "", value));
                        }
                    } while (match.DU());
                }
	        }

            vI(declaration);

            if (lwp)
                Xl(new dFd(lvs, declaration, T, lvz));
            // Declaration pseudo-attributes queued in lvq are cleared so they do not attach to the
            // next element.
            if (!lwk)
                lvq.Clear();

            // reset element beginning ptr
            v = D;
            lwc = lvz;
            }

        private void Wq() {
            XQ(0);

            // the rest of the chunk is the comment
            vg(LG());

            // got past this, reset ptr to start of element
            v = D;
        }

        private void Wp() {

            String target = LG();

            String data = "";
            // Data exists only when its span is non-empty; otherwise an empty string is reported.
            if (lwb > lwa)
                data = Lm();

            MW(target.Trim(), data);

            // A processing item whose target is "CDATA" also adds its data to the current DOM
            // node.
            if (C && target.Equals("CDATA") && lvs != null)
            {
                lvs.kf(data);
            }

            v = D;
            lwa = lvz;
            lwc = lvz;
        }

        // gets the qualified name, pushed on start and popped on a matching end
        private dFu F(String name, bool push) {

            dFu qname = null;
            if (push) {
                qname = XN(name);
                lwn.Push(qname);
            }
            else {
                // check for balanced tags
                try {
                    // Peek on an empty stack throws, and that is reported as an unbalanced tag.
                    qname = lwn.Peek();
                }
                catch (Exception) {
                    throw new dxQ(201, "Unbalanced element tag: " + name);
                }

                // When the top of the stack does not match the closing name, the stack is left as
                // it is and the name is resolved again, so the mismatch is caught later by the lvm
                // check.
                if (qname.N.Equals(name)) {
                    lwn.Pop();
                }
                else {
                    qname = XN(name);
                }
            }

            return qname;
        }

        // splits an element name and resolves its namespace
        private dFu XN(String name) {
            string text = name;

            int colon = text.IndexOf(':');
            String localName, prefix;
            if (colon > 0) {
                localName = dxa.sa(text, colon + 1);
                prefix = dxa.t(text, 0, colon);
            }
            else {
                localName = text;
                prefix = "";
            }

            //Get the namespace
            String uri = Xz(prefix);

            return new dFu(prefix, localName, uri, name);
        }

        private String Xz(String prefix) {

            dFe mapping = lvn.Ey(prefix);

            if (mapping == null) {
                string message = "Unknown element prefix (can't find namespace).";
                // When LR reports the error as recoverable, it is fired as an event and the name
                // gets an empty URI instead of an exception.
                if (!LR())
                {
                    throw new dxQ(202, message);
                }

                // If we are not validating (this was recoverable)
                FireError(202, message);
                return "";
            }
            else {
                return mapping.g();
            }
        }


        private string vb(String prefix) {

            // Unprefixed attributes take no default namespace, so they always resolve to an empty
            // URI.
            if (prefix == null || prefix.Length == 0) {
                return "";
            }

            dFe mapping = lvn.Ey(prefix);

            if (mapping == null) {
                String message = "Unknown attribute prefix (can't find namespace).";
                if (!this.z())
                {
                    throw new dxQ(203, message);
                }

                // If we are not validating (this was recoverable)
                FireError(203, message);
                return "";
            }
            else {
                return mapping.g();
            }
        }

		private string vf(string name) {
			int colon = name.IndexOf(':');
			// The test is colon > 0, so a name that starts with ':' is returned whole.
			if (colon > 0) {
				return dxa.sa(name, colon + 1);
			}
			else {
				return name;
			}
		}


        // remove up to v from the buffer
        private void Wz()
        {
			// When nothing is pending and lwa lies before v, only the text before lwa is dropped,
			// so a partly read span starting at lwa stays in the buffer and v is moved back to lwa
			// before the offsets are shifted.
			if (lve == 0 && lwa < v) {
				this.Q.Remove(0, lwa);
				v = lwa;
				// U accumulates the number of characters removed so far, so buffer offsets plus U
				// give positions in the whole input.
				U += lwa;
			}
			else if (v > 0) {
				int count = v < this.Q.Length ? v : this.Q.Length;
				this.Q.Remove(0, count);
				U += count;
			}

			// Every buffer offset is shifted down by v so it keeps pointing at the same character;
			// an offset that fell inside the removed text clamps to 0 rather than going negative.
			if (v > 0) {

				lwc = lwc < v ? 0 : lwc - v;
				lwd = lwd < v ? 0 : lwd - v;
				lwa = lwa < v ? 0 : lwa - v;
				lwb = lwb < v ? 0 : lwb - v;
				D = D < v ? 0 : D - v;
				lvz = lvz < v ? 0 : lvz - v;
				T = T < v ? 0 : T - v;
				W = W < v ? 0 : W - v;
				lwe = lwe < v ? 0 : lwe - v;
				// An open DOM node whose text start is still being tracked (N is 0) keeps its
				// start offset in step with the trimmed buffer, so the whitespace check at element
				// end reads the right span.
				if (lvx && C && lvs != null && lvs.N == 0 && !(lvs.M < v)) {
					lvs.M -= v;
				}

				v = 0;
			}
		}

		// splits an attribute name and resolves its namespace
		private dFu vX(String name) {

			string localName = name;
			string uri = "";
			string prefix = "";
			int colon = name.IndexOf(':');
			if (colon > 0) {
				// stores the prefix
				prefix = dxa.t(name, 0, colon);

				// detect prefix = "xml"
				if (prefix.Equals("xml")) {
					uri = "http://www.w3.org/XML/1998/namespace";
				}

				// localname
				localName = dxa.sa(name, colon + 1);
			}

			// try and get the attribute's uri
			if (!prefix.Equals("xml"))
				uri = vb(prefix);
			return new dFu(prefix, localName, uri, name);
		}


		private void vv(int count) { // this advances ptr

			vU(count);

			if (E) l();
		}
	}
}
