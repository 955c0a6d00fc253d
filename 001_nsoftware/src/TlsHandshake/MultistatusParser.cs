/*
 * Parses a WebDAV multistatus XML reply through parser callbacks and fills a WebDavResource from
 * it. The element start and end handlers run a five-state machine (multistatus, response,
 * href/propstat, status/prop, property) and use a depth counter to skip elements that are not
 * expected at the current level. In loading mode, selected standard properties and queried names
 * are gathered per propstat and reported through NotifyDirListAsync. Otherwise each property is
 * stored raw, with its propstat status text as category, and each finished response is reported
 * through NotifyResourcePropertiesAsync. Text and namespace callbacks feed the active collector,
 * the raw buffers and a prefix-to-URI table, which the start handlers write back into tag text.
 */
#pragma warning disable 1591

using System;
using Common;

namespace TlsHandshake {
    internal class MultistatusParser : DocumentLoader {
        /// <summary>
        /// Text of the DAV:href in the current response. It is replaced by a fresh builder when a
        /// response opens and set to null when that response closes.
        /// </summary>
        private Common.TextBuilder href = new Common.TextBuilder();
        /// <summary>
        /// Status line of the current propstat, such as "HTTP/1.1 404 Not Found". It is renewed
        /// both when a propstat opens and after it closes.
        /// </summary>
        private Common.TextBuilder status = new Common.TextBuilder();
        /// <summary>
        /// Text of DAV:responsedescription inside a propstat. It is added to the category text only
        /// when the status code is not "200".
        /// </summary>
        private Common.TextBuilder responseDescription = new Common.TextBuilder();
        /// <summary>
        /// This field and the four below hold the standard values captured in loading mode. When
        /// its element closes, each is replaced by that element's collector. All are reset to empty
        /// builders once the propstat has been reported.
        /// </summary>
        private Common.TextBuilder displayName = new Common.TextBuilder();
        private Common.TextBuilder contentLanguage = new Common.TextBuilder();
        private Common.TextBuilder contentLength = new Common.TextBuilder();
        private Common.TextBuilder contentType = new Common.TextBuilder();
        private Common.TextBuilder lastModified = new Common.TextBuilder();
        /// <summary>
        /// The values held in state; the comment under state lists them in the same order.
        /// </summary>
        private const int AwaitMultistatus = 0;
        private const int AwaitResponse = 1;
        private const int AwaitHref = 2;
        private const int AwaitPropstat = 3;
        private const int AwaitProp = 4;
        /// <summary>
        /// Count of resource properties at the moment the current propstat opened. Only properties
        /// from this index onward receive that propstat's status category. It is -1 outside a
        /// propstat.
        /// </summary>
        private int propertyStart = -1;
        /// <summary>
        /// Set in loading mode when DAV:collection closes one level inside a direct child of
        /// DAV:prop, as under a resourcetype element. It is passed to NotifyDirListAsync and
        /// cleared after each propstat.
        /// </summary>
        private bool isCollection = false;

        private WebDavResource resource;
        private int state;
        // current state:
        // 0 - awaiting <multistatus>
        // 1 - awaiting <response>
        // 2 - awaiting <href>
        // 3 - awaiting <propstat>
        // 4 - awaiting <prop>

        private int depth; // current element nest level

        /// <summary>
        /// Cleared at the start of every element, so a builder set by a start handler only gathers
        /// text until the next element opens.
        /// </summary>
        private Common.TextBuilder collector = null;
        // non null if we are collecting data and recording it in this string

        private Common.TextBuilder rawProperty = null;

        /// <summary>
        /// Begins with the response's opening tag and namespace text. Every character then passed
        /// through WriteStringAsync or WriteRaw is added, and the result is handed to
        /// NotifyResourcePropertiesAsync when the response closes.
        /// </summary>
        private ByteBuffer rawResponse = null;
        // non null while we are collecting raw XML data

        private Common.ObjectList nsPrefixes = new Common.ObjectList(); // default namespaces
        /// <summary>
        /// Kept parallel to nsPrefixes: nsUris[i] is the URI currently bound to nsPrefixes[i]. Both
        /// lists change together, only in TraceAttributeValue and TraceComment.
        /// </summary>
        private Common.ObjectList nsUris = new Common.ObjectList(); // default URLs

        /// <summary>
        /// Snapshot of the current element's attributes, taken whenever BuildNamespaces runs. It is
        /// read and then cleared when a property element closes in non-loading mode.
        /// </summary>
        private Common.ObjectList elementAttributes = new Common.ObjectList(); // element attrs

        /// <summary>
        /// The resource receives all results. No DOM is built here; values reach the resource only
        /// through the callback overrides below.
        /// </summary>
        internal MultistatusParser(WebDavResource res, object context) : base(null, context) {
            resource = res;
            SetBuildDom(false);
            SetDomWasBuilt(true);
        }


        /// <summary>
        /// Hands the text to the base one character at a time. Each character is first copied into
        /// rawProperty and rawResponse when those buffers are open, so both record the same text
        /// the base receives. Null or empty text returns at once.
        /// </summary>
        public override async System.Threading.Tasks.Task WriteStringAsync(string text) {
            if (text == null || text.Length == 0) {
                return;
            }

            for (int i = 0; i < text.Length; i++) {
                char c = text[i];

                if (rawProperty != null) {
                    rawProperty.AppendChar(c);
                }

                if (rawResponse != null) {
                    rawResponse.AppendInt32(c);
                }

                // StringUtil.Substring takes a start and an end index, so (i, i + 1) yields just
                // the character at i.
                await base.WriteStringAsync(StringUtil.Substring(text, i, i + 1)).ConfigureAwait(false);
            }

            return;
        }

        /// <summary>
        /// Synchronous twin of WriteStringAsync, with the same per-character copying into the raw
        /// buffers before each base call.
        /// </summary>
        public override void WriteRaw(string text) {

            if (text == null || text.Length == 0) {
                return;
            }

            for (int i = 0; i < text.Length; i++) {
                char c = text[i];

                if (rawProperty != null) {
                    rawProperty.AppendChar(c);
                }

                if (rawResponse != null) {
                    rawResponse.AppendInt32(c);
                }

                base.WriteRaw(StringUtil.Substring(text, i, i + 1));
            }
        }

        /// <summary>
        /// After the base reset, the state machine returns to waiting for the root element. Depth,
        /// collector and the raw buffers are not touched here.
        /// </summary>
        public override void ResetParser() {
            base.ResetParser();
            state = AwaitMultistatus;
        }

        /// <summary>
        /// Sets the start state only after the base call has finished, so a new pass begins by
        /// matching DAV:multistatus.
        /// </summary>
        public override async System.Threading.Tasks.Task ParseNextAsync() {
            await base.ParseNextAsync().ConfigureAwait(false);
            // parser has been initialized, start in initial state
            state = AwaitMultistatus;
        }

        /// <summary>
        /// Builds the attribute text appended to a reconstructed opening tag. It writes one
        /// xmlns:prefix="uri" pair for each binding in nsPrefixes/nsUris, then one
        /// prefix:name="value" pair for each attribute of the current element. For example, the
        /// binding D to "DAV:" plus an attribute lang="en" with an empty prefix gives `
        /// xmlns:D="DAV:" lang="en"`.
        /// </summary>
        private async System.Threading.Tasks.Task<string> BuildNamespacesAsync() {
            Common.TextBuilder r = new Common.TextBuilder();

            for (int i = 0; i < nsPrefixes.Count; i++) {
                try {
                    // Any exception while writing a binding is swallowed, and that binding is left
                    // out of the result.
                    r.AppendString(" xmlns:").AppendString((string)nsPrefixes[i]).AppendString("=\"").AppendString((string)nsUris[i]).AppendString("\"");
                } catch (Exception) {
                }
            }

            for (int i = 0; i < Attributes.Count; i++) {
                AttributeEntry2 attr = (AttributeEntry2)Attributes[i];

                try {
                    r.AppendString(" ").AppendString(string.IsNullOrEmpty(attr.GetPrefix()) ? "" : attr.GetPrefix() + ":").AppendString(attr.GetLocalName()).AppendString("=\"").AppendString(attr.GetValue()).AppendString("\"");
                } catch (MailException ex) {
                    // A MailException from one attribute is reported as an error event, and the
                    // loop continues with the next attribute.
                    await FireErrorAsync(ex).ConfigureAwait(false);
                }
            }

            // Keeps a copy of the attributes so that the end handler, which runs after the parser
            // has moved on, can still write them into the property description.
            elementAttributes = (Common.ObjectList)Attributes.Clone();

            return r.ToText();
        }

        /// <summary>
        /// Synchronous twin of BuildNamespacesAsync. It blocks on FireErrorAsync instead of
        /// awaiting it.
        /// </summary>
        private string BuildNamespaces() {
            Common.TextBuilder r = new Common.TextBuilder();

            for (int i = 0; i < nsPrefixes.Count; i++) {
                try {
                    r.AppendString(" xmlns:").AppendString((string)nsPrefixes[i]).AppendString("=\"").AppendString((string)nsUris[i]).AppendString("\"");
                } catch (Exception) {
                }
            }

            for (int i = 0; i < Attributes.Count; i++) {
                AttributeEntry2 attr = (AttributeEntry2)Attributes[i];

                try {
                    r.AppendString(" ").AppendString(string.IsNullOrEmpty(attr.GetPrefix()) ? "" : attr.GetPrefix() + ":").AppendString(attr.GetLocalName()).AppendString("=\"").AppendString(attr.GetValue()).AppendString("\"");
                } catch (MailException ex) {
                    Common.SyncExtensions.WaitSync(FireErrorAsync(ex));
                }
            }

            elementAttributes = (Common.ObjectList)Attributes.Clone();

            return r.ToText();
        }

        /// <summary>
        /// Advances the state machine on each opening tag. At depth 0, the current state decides
        /// whether the element moves to the next state, starts a collector, or is skipped. A
        /// skipped element raises depth, so all its descendants are ignored until the matching end
        /// brings depth back to 0.
        /// </summary>
        public override void TraceElementStart(string prefix, string localName, string qualifiedName, bool isEmpty) {

            collector = null;

            // Outside a prop, any depth above zero means the parser is inside a skipped or
            // collected element. Nested starts only count levels here, and the end handler counts
            // them back down.
            if (depth > 0 && state != AwaitProp) {
                depth++;
                return;
            }

            // name joins prefix and local name, so these checks match when prefix carries "DAV:"
            // and localName is, for example, "response".
            string name = prefix + localName;

            switch (state) {
                case AwaitMultistatus:
                    // expecting <multistatus> - ignore anything else

                    if (name.Equals("DAV:multistatus")) {
                        state = AwaitResponse;
                        return;
                    }

                    // A root element that is not DAV:multistatus is skipped together with its
                    // whole subtree, and the state stays AwaitMultistatus.
                    depth++;
                    return;

                case AwaitResponse:

                    // expecting <response>

                    if (name.Equals("DAV:response")) {

                        state = AwaitHref;
                        // Each response begins with an empty property list, so properties from the
                        // previous response do not carry over.
                        resource.ClearProperties();

                        // The raw copy starts with the response's own opening tag. Text that
                        // follows is appended character by character by WriteStringAsync and
                        // WriteRaw.
                        rawResponse = new ByteBuffer();
                        href = new Common.TextBuilder();
                        rawResponse.AppendText("<").AppendText(qualifiedName).AppendText(BuildNamespaces()).AppendText(">");
                        return;
                    }

                    depth++;
                    return;

                case AwaitHref:

                    // expect either <href> or <propstat> inside the response

                    if (name.Equals("DAV:href")) {
                        // The collector is set, and then the code falls through to depth++. For
                        // example, <href> gives depth 1; its text goes to href; </href> takes
                        // depth back to 0 through the guard at the top of the end handler.
                        collector = href;
                    } else if (name.Equals("DAV:propstat")) {
                        state = AwaitPropstat;
                        // Properties added from here on belong to this propstat; the end handler
                        // uses this index to give them the status category.
                        propertyStart = resource.CountProperties();
                        status = new Common.TextBuilder();
                        return;
                    }

                    depth++;
                    return;

                case AwaitPropstat:

                    // in the middle of reading status and description for a single HREF
                    if (name.Equals("DAV:status")) {
                        collector = status;
                    } else if (name.Equals("DAV:prop")) {
                        // Returns without raising depth, so depth 0 inside AwaitProp means the
                        // next element is a direct child of DAV:prop.
                        state = AwaitProp;
                        return;
                    } else if (name.Equals("DAV:responsedescription")) {
                        collector = responseDescription;
                    }

                    depth++;
                    return;

                case AwaitProp:
                    // we are reading a property

                    if (depth == 0) {
                        // In loading mode, only the five standard names and names listed in
                        // queryNames get a collector; any other property's text is not kept.
                        if (resource.IsLoading) {
                            if (name.Equals("DAV:displayname")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontentlanguage")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontentlength")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontenttype")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getlastmodified")) {
                                collector = new Common.TextBuilder();
                            } else if (resource.queryNames.Find(localName) >= 0) {
                                collector = new Common.TextBuilder();
                            }
                        } else {
                            // In non-loading mode, every direct child of prop gets a raw buffer.
                            // It starts with the child's opening tag and namespace text, closed
                            // with "/>" when the element is empty.
                            rawProperty = new Common.TextBuilder();
                            rawProperty.AppendString("<").AppendString(qualifiedName).AppendString(BuildNamespaces()).AppendString(isEmpty ? "/>" : ">");
                        }
                    }

                    // Raised in every case, including nested elements inside a property. The end
                    // handler uses this count to tell a property's own close (back to 0) from a
                    // nested close.
                    depth++;
                    return;
            }
        }

        /// <summary>
        /// Async twin of TraceElementStart, with the same state transitions. It awaits
        /// BuildNamespacesAsync where the sync version calls BuildNamespaces.
        /// </summary>
        public override async System.Threading.Tasks.Task TraceElementStartAsync(string prefix, string localName, string qualifiedName, bool isEmpty) {

            collector = null;

            if (depth > 0 && state != AwaitProp) {
                depth++;
                return;
            }

            string name = prefix + localName;

            switch (state) {
                case AwaitMultistatus:
                    // expecting <multistatus> - ignore anything else

                    if (name.Equals("DAV:multistatus")) {
                        state = AwaitResponse;
                        return;
                    }

                    depth++;
                    return;

                case AwaitResponse:

                    // expecting <response>

                    if (name.Equals("DAV:response")) {

                        state = AwaitHref;
                        resource.ClearProperties();

                        rawResponse = new ByteBuffer();
                        href = new Common.TextBuilder();
                        rawResponse.AppendText("<").AppendText(qualifiedName).AppendText(await BuildNamespacesAsync().ConfigureAwait(false)).AppendText(">");
                        return;
                    }

                    depth++;
                    return;

                case AwaitHref:

                    // expect either <href> or <propstat> inside the response

                    if (name.Equals("DAV:href")) {
                        collector = href;
                    } else if (name.Equals("DAV:propstat")) {
                        state = AwaitPropstat;
                        propertyStart = resource.CountProperties();
                        status = new Common.TextBuilder();
                        return;
                    }

                    depth++;
                    return;

                case AwaitPropstat:

                    // in the middle of reading status and description for a single HREF
                    if (name.Equals("DAV:status")) {
                        collector = status;
                    } else if (name.Equals("DAV:prop")) {
                        state = AwaitProp;
                        return;
                    } else if (name.Equals("DAV:responsedescription")) {
                        collector = responseDescription;
                    }

                    depth++;
                    return;

                case AwaitProp:
                    // we are reading a property

                    if (depth == 0) {
                        if (resource.IsLoading) {
                            if (name.Equals("DAV:displayname")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontentlanguage")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontentlength")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getcontenttype")) {
                                collector = new Common.TextBuilder();
                            } else if (name.Equals("DAV:getlastmodified")) {
                                collector = new Common.TextBuilder();
                            } else if (resource.queryNames.Find(localName) >= 0) {
                                collector = new Common.TextBuilder();
                            }
                        } else {
                            rawProperty = new Common.TextBuilder();
                            rawProperty.AppendString("<").AppendString(qualifiedName).AppendString(await BuildNamespacesAsync().ConfigureAwait(false)).AppendString(isEmpty ? "/>" : ">");
                        }
                    }

                    depth++;
                    return;
            }
        }

        /// <summary>
        /// Reverses TraceElementStart on each closing tag. Outside a prop, a nonzero depth just
        /// counts down. At depth 0, each state's close marks the end of the element that entered
        /// it: prop, propstat, response or multistatus. On that close the handler reports results
        /// and falls back one state.
        /// </summary>
        public override void TraceElementEnd(string prefix, string localName, string qualifiedName, bool isEmpty) {

            if (depth > 0 && state != AwaitProp) {
                depth--;
                return;
            }

            switch (state) {
                case AwaitMultistatus:
                    return;

                case AwaitResponse: // back to initial state

                    // The closing tag of multistatus lands here, because AwaitResponse is the
                    // state held inside it.
                    state = AwaitMultistatus;
                    return;

                case AwaitHref: // no more properties in the response

                    // A closing tag seen while in AwaitHref belongs to the DAV:response itself,
                    // because href and propstat children are handled elsewhere.
                    state = AwaitResponse;

                    if (!resource.IsLoading) {
                        // The sync path blocks on the async notification. It passes the collected
                        // href and the raw response text to the resource.
                        Common.SyncExtensions.WaitSync(resource.NotifyResourcePropertiesAsync(href.ToText(), rawResponse.ToStringDefault()));
                    }

                    // Both are set to null, so WriteStringAsync stops copying into rawResponse
                    // until the next response opens.
                    href = null;
                    rawResponse = null;

                    return;

                case AwaitPropstat:

                    // A close at depth 0 in AwaitPropstat is the end of the propstat element, so
                    // the state returns to waiting for more propstat or href children.
                    state = AwaitHref;

                    if (resource.IsLoading) {
                        // An empty getcontentlength is reported as 0. Otherwise its text is
                        // parsed, so "1024" becomes 1024L.
                        Common.SyncExtensions.WaitSync(resource.NotifyDirListAsync(href.ToText(), displayName.ToText(), contentLanguage.ToText(), (contentLength.Length == 0) ? 0L : StringUtil.ParseLong(contentLength.ToText()), contentType.ToText(), lastModified.ToText(), isCollection));
                    } else {
                        try {
                            // For the status "HTTP/1.1 404 Not Found", the code is "404" and the
                            // description is "Not Found". With a responsedescription of "gone",
                            // the category becomes "Not Found: gone".
                            string code = ParseStatusCode(status.ToText());
                            string description = ParseStatusDescription(status.ToText());
                            if (!code.Equals("200") && responseDescription.Length > 0) {
                                description = description + ": " + responseDescription.ToText();
                            }

                            // Properties are labelled only when this propstat recorded a start
                            // index and has non-empty status text.
                            if (propertyStart > -1 && status.Length > 0) {
                                for (int i = propertyStart; i < resource.CountProperties(); i++) {
                                    resource.GetPropertyAt(i).SetCategory(description);
                                }
                            }
                        } catch (MailException) {
                        }
                    }

                    displayName = new Common.TextBuilder();
                    contentLanguage = new Common.TextBuilder();
                    contentLength = new Common.TextBuilder();
                    contentType = new Common.TextBuilder();
                    lastModified = new Common.TextBuilder();
                    isCollection = false;

                    // When names were queried, the properties gathered for this propstat are
                    // dropped once it has been reported, so the next propstat starts from an empty
                    // list.
                    if ((resource.queryNames.Size() > 0) && resource.IsLoading) {
                        resource.ClearProperties();
                    }

                    propertyStart = -1;
                    status = new Common.TextBuilder();

                    return;

                case AwaitProp:

                    // At depth 0 this is the closing DAV:prop tag, so control goes back to the
                    // propstat level.
                    if (depth == 0) {
                        state = AwaitPropstat;
                        return;
                    }

                    // After the decrement, depth 0 means a direct child of prop has just closed.
                    // The code then stores that property; deeper closes only count levels.
                    depth--;

                    if (depth == 0) {
                        string name = prefix + localName;

                        try {

                            if (resource.IsLoading) {
                                if (name.Equals("DAV:displayname")) {
                                    displayName = collector;
                                } else if (name.Equals("DAV:getcontentlanguage")) {
                                    contentLanguage = collector;
                                } else if (name.Equals("DAV:getcontentlength")) {
                                    contentLength = collector;
                                } else if (name.Equals("DAV:getcontenttype")) {
                                    contentType = collector;
                                } else if (name.Equals("DAV:getlastmodified")) {
                                    lastModified = collector;
                                } else if (resource.queryNames.Find(localName) >= 0) {
                                    // A queried property is appended by growing the property list
                                    // by one and filling in the new last slot.
                                    int index = resource.CountProperties();
                                    resource.ResizeProperties(index + 1);
                                    DavProperty property = resource.GetPropertyAt(index);
                                    property.SetLocalName(localName);
                                    // Here prefix itself, which carries the namespace part used in
                                    // name, is stored as the namespace URI.
                                    property.SetNamespaceUri(prefix);
                                    property.SetReference((collector == null) ? "" : collector.ToText());
                                }
                            } else {
                                int count = resource.CountProperties();
                                resource.ResizeProperties(count + 1);
                                DavProperty property = resource.GetPropertyAt(count);
                                string attributes = "";
                                for (int i = 0; i < elementAttributes.Count; i++) {
                                    if (i > 0) {
                                        attributes += " ";
                                    }

                                    AttributeEntry2 a = (AttributeEntry2)elementAttributes[i];
                                    // Attributes are joined with single spaces as
                                    // prefix:name="value". A colon is written even when the prefix
                                    // is empty, so an unprefixed lang="en" becomes :lang="en".
                                    attributes = attributes + a.GetPrefix() + ":" + a.GetLocalName() + "=\"" + a.GetValue() + "\"";
                                }

                                elementAttributes.Clear();

                                // The prefix is taken from the qualified name, so "D:getetag"
                                // gives "D" and "getetag" gives "".
                                string elementPrefix = (qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0) ? StringUtil.Substring(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";

                                property.SetDescription(attributes);

                                property.SetLocalName(localName);
                                // The prefix is looked up in the resource's namespace list; an
                                // unknown prefix gives "".
                                property.SetNamespaceUri(ResolveNamespaceUri(elementPrefix));

                                string raw = rawProperty.ToText();

                                // The reference is the text between the first '>' and the last '<'
                                // of the raw buffer. For "<D:x>abc</D:x>", start is 5 and end is
                                // 8, giving "abc". For "<D:x/>", end is 0, so no reference is set.
                                int start = raw.IndexOf(">", StringComparison.Ordinal) + 1;
                                int end = raw.LastIndexOf("<", StringComparison.Ordinal);

                                if (start > 0 && end > start) {
                                    property.SetReference(StringUtil.Substring(raw, start, end));
                                }

                                rawProperty = null;
                            }
                        } catch (MailException) {
                        }
                    } else if (depth == 1 && resource.IsLoading && (prefix + localName).Equals("DAV:collection")) {
                        // depth is 1 here only when the closed element sat one level inside a
                        // direct child of prop.
                        isCollection = true;
                    }

                    return;
            }

        }

        /// <summary>
        /// Async twin of TraceElementEnd. It awaits the resource notifications where the sync
        /// version blocks on them.
        /// </summary>
        public override async System.Threading.Tasks.Task TraceElementEndAsync(string prefix, string localName, string qualifiedName, bool isEmpty) {

            if (depth > 0 && state != AwaitProp) {
                depth--;
                return;
            }

            switch (state) {
                case AwaitMultistatus:
                    return;

                case AwaitResponse: // back to initial state

                    state = AwaitMultistatus;
                    return;

                case AwaitHref: // no more properties in the response

                    state = AwaitResponse;

                    if (!resource.IsLoading) {
                        await resource.NotifyResourcePropertiesAsync(href.ToText(), rawResponse.ToStringDefault()).ConfigureAwait(false);
                    }

                    href = null;
                    rawResponse = null;

                    return;

                case AwaitPropstat:

                    state = AwaitHref;

                    if (resource.IsLoading) {
                        await resource.NotifyDirListAsync(href.ToText(), displayName.ToText(), contentLanguage.ToText(), (contentLength.Length == 0) ? 0L : StringUtil.ParseLong(contentLength.ToText()), contentType.ToText(), lastModified.ToText(), isCollection).ConfigureAwait(false);
                    } else {
                        try {
                            string code = ParseStatusCode(status.ToText());
                            string description = ParseStatusDescription(status.ToText());
                            if (!code.Equals("200") && responseDescription.Length > 0) {
                                description = description + ": " + responseDescription.ToText();
                            }

                            if (propertyStart > -1 && status.Length > 0) {
                                for (int i = propertyStart; i < resource.CountProperties(); i++) {
                                    resource.GetPropertyAt(i).SetCategory(description);
                                }
                            }
                        } catch (MailException) {
                        }
                    }

                    displayName = new Common.TextBuilder();
                    contentLanguage = new Common.TextBuilder();
                    contentLength = new Common.TextBuilder();
                    contentType = new Common.TextBuilder();
                    lastModified = new Common.TextBuilder();
                    isCollection = false;

                    if ((resource.queryNames.Size() > 0) && resource.IsLoading) {
                        resource.ClearProperties();
                    }

                    propertyStart = -1;
                    status = new Common.TextBuilder();

                    return;

                case AwaitProp:

                    if (depth == 0) {
                        state = AwaitPropstat;
                        return;
                    }

                    depth--;

                    if (depth == 0) {
                        string name = prefix + localName;

                        try {

                            if (resource.IsLoading) {
                                if (name.Equals("DAV:displayname")) {
                                    displayName = collector;
                                } else if (name.Equals("DAV:getcontentlanguage")) {
                                    contentLanguage = collector;
                                } else if (name.Equals("DAV:getcontentlength")) {
                                    contentLength = collector;
                                } else if (name.Equals("DAV:getcontenttype")) {
                                    contentType = collector;
                                } else if (name.Equals("DAV:getlastmodified")) {
                                    lastModified = collector;
                                } else if (resource.queryNames.Find(localName) >= 0) {
                                    int index = resource.CountProperties();
                                    resource.ResizeProperties(index + 1);
                                    DavProperty property = resource.GetPropertyAt(index);
                                    property.SetLocalName(localName);
                                    property.SetNamespaceUri(prefix);
                                    property.SetReference((collector == null) ? "" : collector.ToText());
                                }
                            } else {
                                int count = resource.CountProperties();
                                resource.ResizeProperties(count + 1);
                                DavProperty property = resource.GetPropertyAt(count);
                                string attributes = "";
                                for (int i = 0; i < elementAttributes.Count; i++) {
                                    if (i > 0) {
                                        attributes += " ";
                                    }

                                    AttributeEntry2 a = (AttributeEntry2)elementAttributes[i];
                                    attributes = attributes + a.GetPrefix() + ":" + a.GetLocalName() + "=\"" + a.GetValue() + "\"";
                                }

                                elementAttributes.Clear();

                                string elementPrefix = (qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0) ? StringUtil.Substring(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";

                                property.SetDescription(attributes);

                                property.SetLocalName(localName);
                                property.SetNamespaceUri(ResolveNamespaceUri(elementPrefix));

                                string raw = rawProperty.ToText();

                                int start = raw.IndexOf(">", StringComparison.Ordinal) + 1;
                                int end = raw.LastIndexOf("<", StringComparison.Ordinal);

                                if (start > 0 && end > start) {
                                    property.SetReference(StringUtil.Substring(raw, start, end));
                                }

                                rawProperty = null;
                            }
                        } catch (MailException) {
                        }
                    } else if (depth == 1 && resource.IsLoading && (prefix + localName).Equals("DAV:collection")) {
                        isCollection = true;
                    }

                    return;
            }

        }

        /// <summary>
        /// Replaces the contents of target with the text for one entity reference. It maps the five
        /// predefined XML entities and decimal character references such as "#65", which becomes
        /// "A".
        /// </summary>
        public override void TraceEntityReference(string entity, Common.TextBuilder target) {
            target.SetLength(0);

            if (entity.Equals("lt")) {
                target.AppendString("<");
            } else if (entity.Equals("gt")) {
                target.AppendString(">");
            } else if (entity.Equals("amp")) {
                target.AppendString("&");
            } else if (entity.Equals("apos")) {
                target.AppendString("'");
            } else if (entity.Equals("quot")) {
                target.AppendString("\"");
            } else if (entity.StartsWith("#", StringComparison.Ordinal)) {
                try {
                    // Only decimal is parsed. "#x41" makes Int32.Parse throw, the exception is
                    // swallowed, target stays empty, and the reference is kept as "&#x41;".
                    char ic = (char)(Int32.Parse(StringUtil.SubstringFrom(entity, 1)));
                    target.AppendChar(ic);
                } catch (Exception) {
                }
            }

            // Unknown entities are kept as literal text, e.g. "nbsp" becomes "&nbsp;".
            if (target.Length == 0) {
                target.AppendString("&" + entity + ";");
            }
        }

        /// <summary>
        /// Async twin of TraceEntityReference, with identical mapping and fallback.
        /// </summary>
        public override async System.Threading.Tasks.Task TraceEntityReferenceAsync(string entity, Common.TextBuilder target) {

            target.SetLength(0);

            if (entity.Equals("lt")) {
                target.AppendString("<");
            } else if (entity.Equals("gt")) {
                target.AppendString(">");
            } else if (entity.Equals("amp")) {
                target.AppendString("&");
            } else if (entity.Equals("apos")) {
                target.AppendString("'");
            } else if (entity.Equals("quot")) {
                target.AppendString("\"");
            } else if (entity.StartsWith("#", StringComparison.Ordinal)) {
                try {
                    char ic = (char)(Int32.Parse(StringUtil.SubstringFrom(entity, 1)));
                    target.AppendChar(ic);
                } catch (Exception) {
                }
            }

            if (target.Length == 0) {
                target.AppendString("&" + entity + ";");
            }

        }

        /// <summary>
        /// Returns the URI of the first namespace in the resource's list whose prefix equals the
        /// given one, or "" when none matches.
        /// </summary>
        private string ResolveNamespaceUri(string prefix) {
            for (int i = 0; i < resource.GetXmlNamespaces().Count; i++) {
                XmlNamespace ns = (XmlNamespace)resource.GetXmlNamespaces()[i];
                if (ns.GetPrefix().Equals(prefix)) {
                    return ns.GetUri();
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the second whitespace-separated token of a status line, for example "200" from
        /// "HTTP/1.1 200 OK". It falls back to "200" when reading the tokens throws.
        /// </summary>
        protected internal string ParseStatusCode(string line) {
            Common.TokenReader reader = new Common.TokenReader(line);
            try {
                reader.NextToken();
                return reader.NextToken();
            } catch (Exception) {
                return "200";
            }
        }

        /// <summary>
        /// Returns everything after the second token of a status line. It returns "OK" when nothing
        /// follows that token or when reading the tokens throws.
        /// </summary>
        protected internal string ParseStatusDescription(string line) {
            Common.TokenReader reader = new Common.TokenReader(line);
            try {
                reader.NextToken();
                string token = reader.NextToken();

                // The token's position is found with IndexOf in the whole line. One is added to
                // skip the single separator after it, so "HTTP/1.1 404 Not Found" gives 9 + 3 + 1
                // = 13, the start of "Not Found".
                int index = line.IndexOf(token, StringComparison.Ordinal) + token.Length + 1;
                if (index < line.Length) {
                    return StringUtil.SubstringFrom(line, index);
                } else {
                    return "OK";
                }
            } catch (Exception) {
                return "OK";
            }
        }

        /// <summary>
        /// Records a prefix-to-URI binding in two places. The resource's namespace list gains the
        /// URI if no entry already has that URI. The parser's own table either appends the prefix
        /// or rebinds an existing prefix to the new URI.
        /// </summary>
        public override void TraceAttributeValue(string prefix, string uri) {

            Common.ObjectList namespaces = resource.GetXmlNamespaces();
            bool found = false;
            for (int i = 0; i < namespaces.Count; i++) {
                XmlNamespace ns = (XmlNamespace)namespaces[i];
                // The resource list is checked by URI only. A second prefix for a URI already
                // listed is not added there, although it is still added to the parser's table.
                if (ns.GetUri().Equals(uri)) {
                    found = true;
                }
            }

            if (!found) {
                resource.GetXmlNamespaces().Add(new XmlNamespace(uri, prefix));
            }

            // A prefix bound again keeps its slot, so nsPrefixes and nsUris stay aligned index by
            // index.
            int index = nsPrefixes.IndexOf(prefix);

            if (index < 0) {
                nsPrefixes.Add(prefix);
                nsUris.Add(uri);
            } else {
                nsUris.SetAt(uri, index);
            }
        }

        /// <summary>
        /// Async twin of TraceAttributeValue, with the same two updates.
        /// </summary>
        public override async System.Threading.Tasks.Task TraceAttributeValueAsync(string prefix, string uri) {
            Common.ObjectList namespaces = resource.GetXmlNamespaces();
            bool found = false;
            for (int i = 0; i < namespaces.Count; i++) {
                XmlNamespace ns = (XmlNamespace)namespaces[i];
                if (ns.GetUri().Equals(uri)) {
                    found = true;
                }
            }

            if (!found) {
                resource.GetXmlNamespaces().Add(new XmlNamespace(uri, prefix));
            }

            int index = nsPrefixes.IndexOf(prefix);

            if (index < 0) {
                nsPrefixes.Add(prefix);
                nsUris.Add(uri);
            } else {
                nsUris.SetAt(uri, index);
            }
        }

        /// <summary>
        /// Removes a prefix's binding from the parser's table, deleting the same index from both
        /// lists. The resource's namespace list is left unchanged, and an unknown prefix is
        /// ignored.
        /// </summary>
        public override void TraceComment(string prefix) {
            int index = nsPrefixes.IndexOf(prefix);
            if (index > -1) {
                nsPrefixes.RemoveAt(index);
                nsUris.RemoveAt(index);
            }
        }

        /// <summary>
        /// Async twin of TraceComment.
        /// </summary>
        public override async System.Threading.Tasks.Task TraceCommentAsync(string prefix) {
            int index = nsPrefixes.IndexOf(prefix);
            if (index > -1) {
                nsPrefixes.RemoveAt(index);
                nsUris.RemoveAt(index);
            }
        }


        /// <summary>
        /// Appends the given text to the active collector. Nothing happens when no collector is
        /// set, so text outside href, status, responsedescription and the selected properties is
        /// dropped here.
        /// </summary>
        public override void TraceDeclaration(string text) {
            if (collector != null) {
                collector.AppendString(text);
            }
        }

        public override async System.Threading.Tasks.Task TraceDeclarationAsync(string text) {
            if (collector != null) {
                collector.AppendString(text);
            }
        }

        /// <summary>
        /// Only data whose target is "CDATA" is appended to the active collector; any other target
        /// is ignored.
        /// </summary>
        public override void TraceProcessingInstruction(string target, string data) {
            if (collector != null && target.Equals("CDATA")) {
                collector.AppendString(data);
            }
        }

        public override async System.Threading.Tasks.Task TraceProcessingInstructionAsync(string target, string data) {
            if (collector != null && target.Equals("CDATA")) {
                collector.AppendString(data);
            }
        }
    }
}

#pragma warning restore 1591
