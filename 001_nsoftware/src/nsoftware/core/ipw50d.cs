/*
 * Builds an HTML message with a plain-text alternative and inline images. The text setters fill
 * two buffers, one for HTML and one for plain text. When HTML parsing is on, the internal handlers
 * for text, tags and markup copy markup into the HTML buffer and derive whitespace-collapsed plain
 * text. They also rewrite local IMG SRC values to "cid:" references registered in the parallel
 * image lists. Action 1 nests the plain/HTML pair inside an outer part that has one slot per image
 * file, hands the result to the base class with a preamble, and always resets the action state in
 * finally.
 */
namespace nsoftware.core {
    internal class ipw50d : ipw50b3 {
        internal const int rn = 0;
        internal const int ro = 1;
        private ipw50ak relatedMime;
        private ipw50ak alternativeMime;
        private nsoftware.core.j2cs.ipw50g plainText;
        private nsoftware.core.j2cs.ipw50g htmlText;
        private ipw50ar htmlParser;
        private ipw50a4 owner;
        /// <summary>
        /// Read only by e(html): it chooses between storing HTML verbatim and feeding it through
        /// htmlParser.
        /// </summary>
        private bool parseHtml = false;
        /// <summary>
        /// Zero means idle. It is set under the ho lock when action 1 starts and reset in
        /// DoAction's finally block; starting action 1 while it is nonzero throws error 166.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Kept parallel with imageIds: entry i of imageIds is the content id for file i. e(count)
        /// resizes both lists, and GetContentId appends to both together.
        /// </summary>
        private nsoftware.core.j2cs.ipw50x imageFiles = new nsoftware.core.j2cs.ipw50x();
        private nsoftware.core.j2cs.ipw50x imageIds = new nsoftware.core.j2cs.ipw50x();

        /// <summary>
        /// owner is assigned only when component is an ipw50a4; otherwise it stays null and every
        /// event override below does nothing.
        /// </summary>
        public ipw50d(object component, object context) : base(component, context) {
            if (component is ipw50a4) {
                owner = (ipw50a4)component;
            }
            plainText = new nsoftware.core.j2cs.ipw50g();
            htmlText = new nsoftware.core.j2cs.ipw50g();
            relatedMime = new ipw50ak(null, context);
            alternativeMime = new ipw50ak(null, context);
            // The parser receives this instance as its third argument.
            htmlParser = new ipw50bw(null, context, this);
        }

        /// <summary>
        /// Runs action 1, the message build.
        /// </summary>
        public void g() {
            c(1);
        }

        /// <summary>
        /// Runs action 0, which calls ay().
        /// </summary>
        public void c() {
            c(0);
        }

        public int e() {
            int action = currentAction;
            return action;
        }

        public void c(int action) {
            DoAction(action);
        }

        /// <summary>
        /// Action 0 calls ay(), action 1 builds the message, and any other value is ignored.
        /// </summary>
        private void DoAction(int action) {
            if (action == 0) {
                ay();
            } else if (action == 1) {
                nsoftware.core.j2cs.ipw50v charset;
                nsoftware.core.j2cs.ipw50g headers;
                int index;
                nsoftware.core.j2cs.ipw50v imageFile, preamble;
                ipw50ax error;
                object syncRoot;
                // The check and the assignment share the lock, so a second concurrent build fails
                // with 166 instead of interleaving with the first; ai() also runs while the lock
                // is held.
                lock (syncRoot = ho) {
                    if (currentAction != 0) {
                        throw new ipw50ax(166);
                    }
                    ai();
                    currentAction = action;
                }
                try {
                    // The alternative part has two entries: index 0 holds the plain text and index
                    // 1 the HTML, each converted through y.g before being stored.
                    alternativeMime.u(2);
                    alternativeMime.ac(ci());
                    alternativeMime.f(nsoftware.core.j2cs.ipw50v.a("multipart/alternative"));
                    alternativeMime.a(0, ((ipw50q)this).y.g(plainText.h()));
                    alternativeMime.e(0, nsoftware.core.j2cs.ipw50v.a("text/plain"));
                    alternativeMime.b(0, 1);
                    alternativeMime.a(1, ((ipw50q)this).y.g(htmlText.h()));
                    alternativeMime.e(1, nsoftware.core.j2cs.ipw50v.a("text/html"));
                    alternativeMime.b(1, 1);
                    charset = ((ipw50q)this).y.d();
                    // The charset parameter is added to both entries only when y.d() returns a
                    // non-empty value.
                    if (charset.d() > 0) {
                        alternativeMime.g(0, nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("charset=\""), charset), nsoftware.core.j2cs.ipw50v.a("\"")));
                        alternativeMime.g(1, nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("charset=\""), charset), nsoftware.core.j2cs.ipw50v.a("\"")));
                    }
                    alternativeMime.t(4);
                    // Slot 0 holds the alternative part and slots 1..n hold the images, so 2 image
                    // files give 3 slots.
                    relatedMime.u(1 + i());
                    relatedMime.f(nsoftware.core.j2cs.ipw50v.a("multipart/related"));
                    // Slot 0 takes both the alternative part's content and its headers.
                    relatedMime.a(0, alternativeMime.g());
                    relatedMime.b(0, 4);
                    relatedMime.b(0, alternativeMime.k());
                    headers = new nsoftware.core.j2cs.ipw50g();
                    // Image i goes into slot i+1; a null file entry is skipped and its slot is
                    // left unfilled.
                    for (index = 0; index < i(); index++) {
                        imageFile = b(index);
                        if (imageFile == null) {
                            continue;
                        }
                        relatedMime.c(index + 1, imageFile);
                        relatedMime.b(index + 1, 2);
                        // The header buffer is cleared for each image so one image's headers are
                        // not carried into the next.
                        headers.c(0);
                        // The subtype is the text after the dot, e.g. "photo.gif" gives
                        // "image/gif".
                        headers.a("Content-Type: image/" + imageFile.a(imageFile.d(".") + 1));
                        // FileInfo.Name drops the directory, so "img/photo.gif" is named
                        // "photo.gif".
                        headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("; name=\"" + new System.IO.FileInfo(nsoftware.core.j2cs.ipw50v.a(imageFile)).Name + "\""), ipw50q.o)));
                        headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Content-Transfer-Encoding: base64"), ipw50q.o)));
                        // The real index is passed, so this header gets the same id that the
                        // start-tag handler put into a "cid:" reference for the same path string.
                        headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Content-ID: <"), GetContentId(index, imageFile)), nsoftware.core.j2cs.ipw50v.a(">")), ipw50q.o)));
                        relatedMime.b(index + 1, headers.h());
                    }
                    relatedMime.t(4);
                    d(relatedMime.k());
                    // The preamble sits between line breaks and is placed ahead of the outer
                    // part's encoded body.
                    preamble = nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o, nsoftware.core.j2cs.ipw50v.a("This is a message encoded in MIME format.")), ipw50q.o);
                    base.b(nsoftware.core.j2cs.ipw50v.a(preamble, ipw50bm.b(relatedMime.g())));
                    base.c(3);
                    base.c(2);
                } catch (ipw50ax ex) {
                    if (hp == null) {
                        hp = ex;
                    }
                } finally {
                    // This reads hp, not just the caught exception, so an error already stored
                    // there also ends the build with a throw.
                    error = hp;
                    // Cleanup runs on both success and failure, and currentAction is reset before
                    // the rethrow so the next build is not blocked by error 166.
                    alternativeMime.t(5);
                    relatedMime.t(5);
                    base.c(4);
                    lock (syncRoot = ho) {
                        currentAction = 0;
                        if (error != null) {
                            throw new ipw50ax(error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts only imageFiles; imageIds is kept the same size by e(count) and GetContentId.
        /// </summary>
        public int i() {
            int count = imageFiles.c();
            return count;
        }

        /// <summary>
        /// Resizes both lists together so indexes keep pairing each file with its id.
        /// </summary>
        public void e(int count) {
            imageFiles.b(count);
            imageIds.b(count);
        }

        /// <summary>
        /// Any failure of the list access, such as an index out of range, is reported as error 301;
        /// the three accessors below do the same.
        /// </summary>
        public nsoftware.core.j2cs.ipw50v d(int index) {
            try {
                return (nsoftware.core.j2cs.ipw50v)imageIds.d(index);
            } catch (System.Exception) {
                throw new ipw50ax(301);
            }
        }

        public void c(int index, nsoftware.core.j2cs.ipw50v value) {
            try {
                imageIds.a(index, (object)value);
            } catch (System.Exception) {
                throw new ipw50ax(301);
            }
        }

        public nsoftware.core.j2cs.ipw50v b(int index) {
            try {
                return (nsoftware.core.j2cs.ipw50v)imageFiles.d(index);
            } catch (System.Exception) {
                throw new ipw50ax(301);
            }
        }

        public void d(int index, nsoftware.core.j2cs.ipw50v value) {
            try {
                imageFiles.a(index, (object)value);
            } catch (System.Exception) {
                throw new ipw50ax(301);
            }
        }

        /// <summary>
        /// After parsing, this returns the rebuilt markup with any rewritten "cid:" sources, not
        /// the original input.
        /// </summary>
        public nsoftware.core.j2cs.ipw50v a() {
            nsoftware.core.j2cs.ipw50v html = htmlText.h();
            return html;
        }

        /// <summary>
        /// Resets the parser and clears both buffers first, so setting HTML also wipes plain text;
        /// b(text) must come after this to keep custom plain text. A null value leaves both buffers
        /// empty.
        /// </summary>
        public void e(nsoftware.core.j2cs.ipw50v html) {
            htmlParser.x();
            plainText.c(0);
            htmlText.c(0);
            if (!parseHtml) {
                if (html != null) {
                    htmlText.a(nsoftware.core.j2cs.ipw50v.a(html));
                }
            } else {
                if (html != null) {
                    // With parsing on, the parser is loaded with the HTML and then run; both
                    // buffers are refilled from the handlers below.
                    htmlParser.l(html);
                }
                htmlParser.y();
            }
        }

        public nsoftware.core.j2cs.ipw50v d() {
            nsoftware.core.j2cs.ipw50v text = plainText.h();
            return text;
        }

        /// <summary>
        /// Replaces only the plain text; null clears it.
        /// </summary>
        public void b(nsoftware.core.j2cs.ipw50v text) {
            plainText.c(0);
            if (text != null) {
                plainText.a(nsoftware.core.j2cs.ipw50v.a(text));
            }
        }

        public bool h() {
            bool value = parseHtml;
            return value;
        }

        /// <summary>
        /// Affects only later e(html) calls, not HTML already stored.
        /// </summary>
        public void a(bool value) {
            parseHtml = value;
        }

        public override void a(ipw50ax error) {
            if (owner != null) {
                owner.a(error.b(), error.c());
            }
        }

        public override void a(int code, nsoftware.core.j2cs.ipw50v description) {
            if (owner != null) {
                owner.b(code, description);
            }
        }

        public override void f() {
            if (owner != null) {
                owner.b();
            }
        }

        /// <summary>
        /// Progress is dropped once hp holds an error, and the data argument is ignored.
        /// </summary>
        public override void a(int progress, byte[] data) {
            if (owner != null && hp == null) {
                owner.a(progress);
            }
        }

        public override void b() {
            if (owner != null) {
                owner.a();
            }
        }

        /// <summary>
        /// Appends text to the HTML verbatim. For plain text it collapses each run of tab, CR, LF
        /// or space into one space. The run carries across calls through the buffer's last char: if
        /// the buffer ends in "a " and text is "\n\tb  c", it appends "b c".
        /// </summary>
        internal void c(nsoftware.core.j2cs.ipw50v text) {
            bool lastWasSpace = false;
            if (plainText.g() > 0) {
                char last = plainText.d(plainText.g() - 1);
                if (last == ' ' || last == '\n') {
                    lastWasSpace = true;
                }
            }
            for (int index = 0; index < text.d(); index++) {
                char ch = text.b(index);
                switch (ch) {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    if (lastWasSpace) {
                        continue;
                    }
                    plainText.a(' ');
                    lastWasSpace = true;
                    continue;
                }
                plainText.a(ch);
                lastWasSpace = false;
            }
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(text));
        }

        internal void b(nsoftware.core.j2cs.ipw50v name, nsoftware.core.j2cs.ipw50v value) {
        }

        internal void i(nsoftware.core.j2cs.ipw50v text) {
        }

        /// <summary>
        /// Adds the text to the HTML only. In plain text it inserts one separating space unless the
        /// buffer is empty or already ends in a space or newline.
        /// </summary>
        internal void g(nsoftware.core.j2cs.ipw50v text) {
            if (plainText.g() > 0) {
                char last = plainText.d(plainText.g() - 1);
                if (last != ' ' && last != '\n') {
                    plainText.a(' ');
                }
            }
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(text));
        }

        /// <summary>
        /// For a known entity it puts the decoded char at position 0 and sets output to length 1;
        /// nbsp becomes an ordinary space, and an unknown entity leaves output unchanged.
        /// </summary>
        internal void a(nsoftware.core.j2cs.ipw50v entity, nsoftware.core.j2cs.ipw50g output) {
            if (entity.e("lt")) {
                output.a(0, '<');
            } else if (entity.e("gt")) {
                output.a(0, '>');
            } else if (entity.e("amp")) {
                output.a(0, '&');
            } else if (entity.e("nbsp")) {
                output.a(0, ' ');
            } else if (entity.e("quot")) {
                output.a(0, '"');
            } else {
                return;
            }
            output.c(1);
        }

        /// <summary>
        /// Index -1 means the file is looked up by value. If it is not found, the file is appended
        /// with a null id so both lists stay parallel. The id is built once from the path: letters
        /// and digits are kept, and any other char is replaced by its int value, e.g. 46 for '.'.
        /// </summary>
        private nsoftware.core.j2cs.ipw50v GetContentId(int index, nsoftware.core.j2cs.ipw50v file) {
            if (index == -1) {
                index = imageFiles.b((object)file);
            }
            if (index == -1) {
                index = imageFiles.c();
                imageFiles.a((object)file);
                imageIds.a((object)null);
            }
            nsoftware.core.j2cs.ipw50v contentId = (nsoftware.core.j2cs.ipw50v)imageIds.d(index);
            nsoftware.core.j2cs.ipw50g builder;
            int position;
            char ch;
            // A stored id, whether generated earlier or set through c(index, value), is reused, so
            // the HTML reference and the Content-ID header match.
            if (contentId == null) {
                builder = new nsoftware.core.j2cs.ipw50g();
                for (position = 0; position < file.d(); position++) {
                    ch = file.b(position);
                    if (char.IsLetterOrDigit(ch)) {
                        builder.a(ch);
                    } else {
                        builder.a((object)(int)ch);
                    }
                }
                contentId = builder.h();
                imageIds.a(index, (object)contentId);
            }
            nsoftware.core.j2cs.ipw50v result = contentId;
            return result;
        }

        /// <summary>
        /// Rebuilds the tag from the parser's attributes, which are numbered from 1 to k(); an
        /// attribute with an empty value is written as a bare name.
        /// </summary>
        internal void b(nsoftware.core.j2cs.ipw50v tagText, nsoftware.core.j2cs.ipw50v tagNamespace, nsoftware.core.j2cs.ipw50v tagName, bool isEmpty) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("<"), tagName)));
            for (int attrIndex = 1; attrIndex <= htmlParser.k(); attrIndex++) {
                nsoftware.core.j2cs.ipw50v attrName = htmlParser.h(attrIndex);
                htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(" "), attrName)));
                nsoftware.core.j2cs.ipw50v attrValue = htmlParser.b(attrIndex);
                if (attrValue.d() > 0) {
                    htmlText.a("=\"");
                    if (tagName.e("IMG") && attrName.e("SRC") && attrValue.f("://") == -1) {
                        htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("cid:"), GetContentId(-1, attrValue))));
                    } else {
                        htmlText.a(nsoftware.core.j2cs.ipw50v.a(attrValue));
                    }
                    htmlText.a("\"");
                }
            }
            htmlText.a(">");
            // P adds two line breaks to plain text; BR, LI, DT, DD, UL and H add one each.
            if (tagName.e("P")) {
                plainText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o, ipw50q.o)));
            } else if (tagName.e("BR") || tagName.e("LI") || tagName.e("DT") || tagName.e("DD") || tagName.e("UL") || tagName.e("H")) {
                plainText.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o));
            }
        }

        /// <summary>
        /// End tags go to the HTML only; plain text is unaffected.
        /// </summary>
        internal void a(nsoftware.core.j2cs.ipw50v tagText, nsoftware.core.j2cs.ipw50v tagNamespace, nsoftware.core.j2cs.ipw50v tagName, bool isEmpty) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("</"), tagName), nsoftware.core.j2cs.ipw50v.a(">"))));
        }

        /// <summary>
        /// Processing instructions, comments, marked sections and declarations are re-emitted to
        /// the HTML only.
        /// </summary>
        internal void f(nsoftware.core.j2cs.ipw50v instruction) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("<?"), instruction), nsoftware.core.j2cs.ipw50v.a(">"))));
        }

        internal void h(nsoftware.core.j2cs.ipw50v comment) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("<!--"), comment), nsoftware.core.j2cs.ipw50v.a("-->"))));
        }

        internal void a(nsoftware.core.j2cs.ipw50v section, nsoftware.core.j2cs.ipw50v text) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("<![ "), section), nsoftware.core.j2cs.ipw50v.a(" [")), text), nsoftware.core.j2cs.ipw50v.a("]]>"))));
        }

        internal void a(nsoftware.core.j2cs.ipw50v declaration) {
            htmlText.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("<!"), declaration), nsoftware.core.j2cs.ipw50v.a(">"))));
        }
    }
}
