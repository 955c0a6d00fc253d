/*
 * Helpers that reach parts of a document held by an ibq42c4 object through path strings, plus
 * tag-based text rewriting and placeholder formatting. The ind overloads build a path, either by
 * filling 1-based indexes into a template through format or by appending a name to a given path or
 * a root-derived one, and pass it to nxt_ele. nxt_ele calls p.j with the path, then returns p.s().
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
    internal class ibq42e0 
    {
        /// <summary>
        /// An ibq42ez thrown by either call gives an empty value instead of propagating; other
        /// exceptions still pass through.
        /// </summary>
        public j2cs.ibq42d nxt_ele(ibq42c4 p, j2cs.ibq42d name) 
        {
            try {
                p.j(name);
                return p.s();
            } 
            catch (ibq42ez e) { return j2cs.ibq42d.a("");}
        }

        /// <summary>
        /// Unlike nxt_ele, an ibq42ez thrown here reaches the caller.
        /// </summary>
        public int qry_nths(ibq42c4 p, j2cs.ibq42d name, ibq42dx aa) 
        {
            p.j(name);
            int n = aa.i(p.s());
            return n;
        }

        public j2cs.ibq42d ind(ibq42c4 pp, j2cs.ibq42d path, int i) 
        {
            
            j2cs.ibq42d tmp = path;
            // The index is zero-based and shifted by one: i = 0 with template "a[%1]" gives
            // "a[1]".
            j2cs.ibq42d mtmp = format(tmp, new int[] { i + 1 } );
            j2cs.ibq42d olaad = this.nxt_ele(pp, mtmp);

            return olaad;
        }

        public j2cs.ibq42d ind(ibq42c4 p, j2cs.ibq42d path, j2cs.ibq42d name) 
        {
            j2cs.ibq42m tmp = new j2cs.ibq42m();
            
            // An empty path starts from "/" followed by p.a4(), read after p.j("/") succeeds; if
            // p.j throws ibq42ez, the result is empty.
            if(path.b() == 0)
            {
                try {
                    p.j(j2cs.ibq42d.a("/"));
                } 
                catch (ibq42ez e) {
                    return j2cs.ibq42d.a("");
                }

                tmp.a("/");
                tmp.a (j2cs.ibq42d.a(p.a4()));
            }
            else 
            {
                tmp.a (j2cs.ibq42d.a(path));
            }
            
            tmp.a(j2cs.ibq42d.a(name));

            j2cs.ibq42d ret = this.nxt_ele(p, tmp.b());
            return ret;
        }

        public j2cs.ibq42d ind(ibq42c4 pp, j2cs.ibq42d path, int i, int j) 
        {
            j2cs.ibq42d tmp = path;            
            j2cs.ibq42d mtmp = format(tmp, new int[] { i + 1, j + 1 } );
            j2cs.ibq42d olaad = this.nxt_ele(pp, mtmp);

            return olaad;
        }

        public void elem_extract(j2cs.ibq42d name, j2cs.ibq42d whole, ibq42dx buf) 
        {
            ibq42dx open_tag = new ibq42dx();
            ibq42dx close_tag = new ibq42dx();
            ibq42dx close_tag2 = new ibq42dx();
            ibq42dx empty_element = new ibq42dx();
            ibq42dx mod = new ibq42dx ();
            
            // The markers built here are "<name", "</name>", "<names>" and "</names>".
            open_tag.a('<');
            open_tag.c(name);

            close_tag.c(j2cs.ibq42d.a("</"));
            close_tag.c(name);
            close_tag.a('>');

            close_tag2.a('<');
            close_tag2.c(name);
            close_tag2.c(j2cs.ibq42d.a("s>"));

            empty_element.c(j2cs.ibq42d.a("</"));
            empty_element.c(name);
            empty_element.c(j2cs.ibq42d.a("s>"));

            
            mod.i(whole);
            int beginOfElement = mod.h(open_tag.b());
            int endOfElement=mod.b(close_tag.b());
            if(endOfElement != -1)
                endOfElement+=close_tag.f();
            // If either the opening or the closing position is -1, buf receives whole unchanged;
            // otherwise the found element, up to the end of its closing tag, is placed between
            // "<names>" and "</names>", with the text before and after it kept.
            if(beginOfElement == -1 || endOfElement == -1)
                buf.i(whole);
            else {
                buf.e(mod.b(), beginOfElement);
                buf.c(close_tag2.b());
                mod.a(beginOfElement, endOfElement);
                buf.c(mod.b());
                buf.c(empty_element.b());
                buf.c(j2cs.ibq42d.a(whole.a(endOfElement)));
            }
        }

        public static j2cs.ibq42d format(j2cs.ibq42d a, int[] indexes) 
        {
            j2cs.ibq42d[] arr = new j2cs.ibq42d[indexes.Length];
            int i = 0;
            for (; i < indexes.Length; i++) {
                arr[i] = j2cs.ibq42d.a("" + indexes[i]);
            }
            j2cs.ibq42d ret = format(a, arr);
            return ret;
        }

        public static j2cs.ibq42d format(j2cs.ibq42d a, j2cs.ibq42d[] args ) 
        {
            j2cs.ibq42d res = j2cs.ibq42d.a("");
            int count = 0;
            // Each '%' also consumes the next character, and placeholders are filled in order of
            // appearance whatever digit follows: "%2-%1" with "7" and "8" gives "7-8".
            // Placeholders beyond the number of args are dropped.
            for(int i = 0; i < a.b(); i++)
            {
                //check for %1 or %2 etc.
                if(a.b(i) == '%')
                {
                    if (count < args.Length)
                    {
                        res = j2cs.ibq42d.a(res, args[count]);
                    }

                    i++;
                    count++;
                }
                else 
                {
                    res = j2cs.ibq42d.a(j2cs.ibq42d.a(res) + a.b(i));
                }
            }


            j2cs.ibq42d ret = res;
            return ret;
        }
    }
}
