/*
 * Assembles a mail body from plain text, HTML, inline images, attachments and linked files, and
 * can turn parsed HTML into both a rebuilt markup copy and a plain-text rendering. When parsing is
 * on, the methods near the end of the class append to two shared buffers, and tags that point at
 * local files are rewritten to `cid:` references. `av` then builds a single part or a
 * `multipart/related` structure, writes it through a temporary file and hands the result to the
 * base class. Only one build can run at a time: `currentAction` is checked and set under the `s`
 * lock and reset in a `finally`.
 */
using System;
using System.IO;
using JString = nsoftware.core.j2cs.ipw61s;
using JStringBuilder = nsoftware.core.j2cs.ipw61a;
using JVector = nsoftware.core.j2cs.ipw61n;
using JFile = nsoftware.core.j2cs.ipw61f;
using JFileInputStream = nsoftware.core.j2cs.ipw61i;

namespace nsoftware.core {

  internal class ipw61bt : ipw61cg {

    /// <summary>
    /// Plain-text rendering of the current body; the HTML handlers collapse whitespace into it and
    /// add line breaks for block tags.
    /// </summary>
    private JStringBuilder plainText;
    /// <summary>
    /// Markup that becomes the `text/html` part; it holds raw HTML when parsing is off and rebuilt
    /// HTML when it is on.
    /// </summary>
    private JStringBuilder htmlText;
    private ipw61cl htmlParser;
    private ipw61dr eventSink;
    /// <summary>
    /// When false, `setHtml` stores the HTML verbatim and leaves `plainText` empty.
    /// </summary>
    private bool parseHtml = false;
    /// <summary>
    /// Set between `PRE` start and end tags so that whitespace is copied into `plainText`
    /// unchanged.
    /// </summary>
    private bool preformatted = false;
    /// <summary>
    /// Zero when idle; a nonzero value makes a second concurrent `processAction(1)` throw 166.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// These three vectors run in parallel, so one index gives an image's file name, content id and
    /// MIME type. They must be resized together.
    /// </summary>
    private JVector imageFiles = new JVector();
    private JVector imageIds = new JVector();
    private JVector imageTypes = new JVector();
    /// <summary>
    /// These are parallel vectors for stylesheets and backgrounds found in the HTML, indexed like
    /// the image vectors.
    /// </summary>
    private JVector linkedFiles = new JVector();
    private JVector linkedIds = new JVector();
    private JVector linkedTypes = new JVector();
    private JVector attachments = new JVector();
    private JString otherHeaders = ipw61bl.d;
    private JString htmlFile = ipw61bl.d;
    private JString currentDirectory = ipw61bl.d;

    /// <summary>
    /// An owner that is an `ipw61dr` receives the forwarded events. The parser gets this object as
    /// its third argument.
    /// </summary>
    public ipw61bt(object owner, object context) : base(owner, context) {
      if (owner is ipw61dr)
        eventSink = (ipw61dr)owner;
      plainText = new JStringBuilder();
      htmlText = new JStringBuilder();
      htmlParser = new ipw61a0(null, context, this);
    } // ipw61bt

    /// <summary>
    /// Action 1 builds the message; `f` runs action 0, which only calls `bn`.
    /// </summary>
    public override void av() {
      d(1);
    } // av

    public void f() {
      d(0);
    } // f

    public void d(int action) {
      processAction(action);
    } // d

    public JString e() {
      JString result;
      result = otherHeaders;
      return result;

    } // e

    /// <summary>
    /// Headers are normalized through `ipw61ap.e` before they are stored, and `processAction` later
    /// prepends them to the built message.
    /// </summary>
    public void c(JString headers) {
      otherHeaders = ipw61ap.e(headers);
    } // c

    /// <summary>
    /// Action 1 runs under a try/finally. Whatever happens, the temporary file is deleted,
    /// `currentAction` is cleared, `bt` is called and any recorded error is rethrown.
    /// </summary>
    private void processAction(int action) {
      switch (action) {
        case 0: {
          bn();
          return;
        } // case 0

        case 1: {
          int partCount;
          JFile tempFile;
          ipw61bm alternativePart = null;
          ipw61bm message;
          JString charset;
          JStringBuilder parameters;
          int partIndex;
          int imageIndex;
          JString imageFile;
          JString imageId;
          int attachmentIndex;
          JString attachmentFile;
          int linkedIndex;
          JString linkedFile;
          JString linkedId;
          JString extension;
          ipw61c1 error;
          // Check-and-set under the lock keeps two builds from interleaving on the same buffers
          // and vectors.
          lock (((ipw61bl)this).s) {
            if (currentAction != 0)
              throw new ipw61w(166);
            an();
            currentAction = action;
          } // lock
          // Part 0 is the body, followed by one part per image, attachment and linked file. For
          // example, 2 images, 1 attachment and 1 stylesheet give `partCount` 5.
          partCount = 1 + m() + g() + getLinkedFileCount();
          tempFile = null;
          message = new ipw61bm(null, ((ipw61bl)this).s);
          try {
            try {
              // With no HTML and nothing embedded, the plain text and headers go straight to the
              // base, and no MIME structure or temporary file is made.
              if (partCount == 1 && htmlText.a() == 0) {
                base.b(plainText.b());
                al(e());
              } else {
                message.bk(JString.a("MaxParts=" + partCount + 3));
                message.x(partCount);
                message.g(JString.a("multipart/related"));
                // When HTML exists, part 0 is a nested two-part `multipart/alternative` holding
                // plain text at index 0 and HTML at index 1. Each body is first passed through
                // `q.i`.
                if (htmlText.a() > 0) {
                  alternativePart = new ipw61bm(null, ((ipw61bl)this).s);
                  alternativePart.x(2);
                  ((ipw61bl)alternativePart).e(c3());
                  alternativePart.g(JString.a("multipart/alternative"));
                  alternativePart.a(0, ((ipw61bl)this).q.i(plainText.b()));
                  alternativePart.e(0, JString.a("text/plain"));
                  alternativePart.b(0, 1);
                  alternativePart.a(1, ((ipw61bl)this).q.i(htmlText.b()));
                  alternativePart.b(1, 1);
                  alternativePart.e(1, JString.a("text/html"));
                  charset = ((ipw61bl)this).q.e();
                  // A nonempty charset such as `utf-8` is added to both subparts as
                  // `charset="utf-8"`. With an empty charset, no parameter is written.
                  if (charset.b() > 0) {
                    alternativePart.g(0, JString.a(JString.a(JString.a("charset=\""), charset), JString.a("\"")));
                    alternativePart.g(1, JString.a(JString.a(JString.a("charset=\""), charset), JString.a("\"")));
                  } // if
                  alternativePart.w(4);
                  // The encoded alternative part and its headers (`l()`) are placed into part 0 of
                  // the outer message.
                  message.a(0, alternativePart.g());
                  message.b(0, 4);
                  message.b(0, alternativePart.l());
                } else {
                  // Without HTML, part 0 is `text/plain`, and its mode (0 or 1) depends on whether
                  // a charset is set.
                  if (((ipw61bl)this).q.e().b() != 0) {
                    message.b(0, 0);
                    message.g(0, JString.a(JString.a(JString.a("charset=\""), ((ipw61bl)this).q.e()), JString.a("\"")));
                  } else
                    message.b(0, 1);
                  message.e(0, JString.a("text/plain"));
                  message.a(0, plainText == null ? ipw61bl.b : ((ipw61bl)this).q.i(plainText.b()));
                } // if
                if (partCount > 1) {
                  parameters = new JStringBuilder();
                  // Images fill parts 1..m(), and `partIndex` keeps counting through attachments
                  // and linked files. Each image is checked on disk, gets a `<id>` content id, an
                  // inline disposition and a name parameter built from the file name only.
                  for (imageIndex = partIndex = 1; imageIndex <= m(); imageIndex++) {
                    imageFile = i(imageIndex);
                    checkFileExists(imageFile);
                    imageId = j(imageIndex);
                    message.c(partIndex, imageFile);
                    message.d(partIndex, JString.a(JString.a(JString.a("<"), imageId), JString.a(">")));
                    message.b(partIndex, 2);
                    parameters.b(0);
                    parameters.a("name=\"" + new FileInfo(JString.a(imageFile)).Name + "\"");
                    message.b(partIndex, 2);
                    message.e(partIndex, m(imageIndex));
                    message.g(partIndex, parameters.b());
                    message.a(partIndex, JString.a("inline"));
                    partIndex++;
                  } // for
                  // Attachments are typed `application/binary`. They carry a name parameter but no
                  // content id.
                  for (attachmentIndex = 1; attachmentIndex <= g(); attachmentIndex++) {
                    attachmentFile = h(attachmentIndex);
                    checkFileExists(attachmentFile);
                    parameters.b(0);
                    parameters.a("name=\"" + new FileInfo(JString.a(attachmentFile)).Name + "\"");
                    message.c(partIndex, attachmentFile);
                    message.b(partIndex, 2);
                    message.e(partIndex, JString.a("application/binary"));
                    message.g(partIndex, parameters.b());
                    partIndex++;
                  } // for
                  // Calling `findOrAddLinkedFile` with an in-range index returns the stored id, or
                  // creates one if the slot is null, so every linked part gets a content id
                  // matching the `cid:` written into the HTML.
                  for (linkedIndex = 0; linkedIndex < linkedFiles.c(); linkedIndex++) {
                    linkedFile = getLinkedFile(linkedIndex);
                    linkedId = findOrAddLinkedFile(linkedIndex, linkedFile);
                    checkFileExists(linkedFile);
                    message.c(partIndex, linkedFile);
                    message.d(partIndex, JString.a(JString.a(JString.a("<"), linkedId), JString.a(">")));
                    message.b(partIndex, 2);
                    extension = JString.a("");
                    // The extension runs from a dot to the end, so `style.css` gives `.css` and
                    // the part becomes `text/css`. Other linked files use the type recorded when
                    // they were found.
                    if (linkedFile.d(".") >= 0)
                      extension = JString.a(linkedFile.a(linkedFile.f(".")));
                    if (extension.c(".css")) {
                      message.b(partIndex, 1);
                      message.e(partIndex, JString.a("text/css"));
                    } else {
                      message.b(partIndex, 2);
                      message.e(partIndex, getLinkedFileType(linkedIndex));
                    } // if
                    partIndex++;
                  } // for
                } // if
                // The multipart body is written to a temporary file, and the file's path is passed
                // to `bc`. The headers become the stored headers plus the message's own headers,
                // and a short MIME preamble becomes the body text.
                tempFile = JFile.a("ipw", "tmp");
                message.a(ipw61ap.c(JString.a(tempFile.e())));
                message.w(3);
                al(JString.a(e(), message.l()));
                base.b(JString.a(JString.a(JString.a(ipw61bl.g, JString.a("This is a message encoded in MIME format.")), ipw61bl.g), ipw61bl.g));
                bc(JString.a(tempFile.e()));
              } // if
              base.d(3);
            } catch (ipw61c1 ex) {
              e(ex);
            } // try
          } finally {
            // `di` is captured before cleanup so the build error can be rethrown after the lock
            // work. A failure to delete the temporary file is only reported as a 304 event.
            error = di;
            if (tempFile != null) {
              try {
                tempFile.d();
              } catch (Exception) {
                cs(new ipw61c0(304, JString.a(JString.a(JString.a("Could not delete temporary file \""), tempFile.c()), JString.a("\"."))));
              } // try
              tempFile = null;
            } // if
            lock (((ipw61bl)this).s) {
              currentAction = 0;
              bt();
              if (error != null)
                throw error;
            } // lock
          } // try
          return;

        } // case 1

      } // switch
    } // processAction

    /// <summary>
    /// The `CurrentDirectory` setting returns `c()` when `setting.a()` is true. Otherwise it
    /// changes the process working directory and returns the empty value. All other settings go to
    /// the base.
    /// </summary>
    protected internal override JString ct(ipw61cz setting) {
      JString result;
      if (setting.a(JString.a("CurrentDirectory"))) {
        if (setting.a()) {
          result = c();
        } else {
          n(setting.c());
          result = ipw61bl.d;
          return result;

        } // if
      } else
        result = base.ct(setting);
      return result;

    } // ct

    /// <summary>
    /// The check is made against the process working directory, which `q` moves to the HTML file's
    /// folder, so relative names from the HTML resolve there.
    /// </summary>
    private void checkFileExists(JString fileName) {
      if (!new JFile(JString.a(fileName)).f())
        throw new ipw61c0(303, JString.a(JString.a(JString.a("File '"), fileName), JString.a("' does not exist.")));
    } // checkFileExists

    /// <summary>
    /// Attachment indexes are 1-based in `d` and `h`; 0 or anything above the count throws 158.
    /// </summary>
    public void l(int count) {
      attachments.c(count);
    } // l

    public int g() {
      int result;
      result = attachments.c();
      return result;

    } // g

    public void d(int index, JString fileName) {
      if (index < 1 || index > g())
        throw new ipw61ei(158);
      attachments.a(fileName, index = index - 1);
    } // d

    public JString h(int index) {
      JString result;
      if (index < 1 || index > g())
        throw new ipw61ei(158);
      result = (JString)attachments.b(index = index - 1);
      return result;

    } // h

    /// <summary>
    /// Appends one attachment: grows the list by one, then fills the new last slot.
    /// </summary>
    public void k(JString fileName) {
      l(g() + 1);
      d(g(), fileName);
    } // k

    /// <summary>
    /// The int overload `k(0)` clears the image vectors, and attachments are left alone.
    /// </summary>
    private void resetEmbeddedFiles() {
      k(0);
      setLinkedFileCount(0);
    } // resetEmbeddedFiles

    /// <summary>
    /// Replacing the HTML discards earlier images, linked files, both buffers and `PRE` state, so
    /// stale `cid:` entries cannot survive.
    /// </summary>
    private void setHtml(JString html) {
      resetEmbeddedFiles();
      plainText.b(0);
      htmlText.b(0);
      preformatted = false;
      if (!parseHtml) {
        htmlText.a(JString.a(html));
        return;
      } else if (html.b() > 0 || htmlFile.b() >= 0) {
        htmlParser.an();
        htmlParser.bj(c5());
        htmlParser.l(html);
        htmlParser.y();
      } // if
    } // setHtml

    public int m() {
      int result;
      result = imageFiles.c();
      return result;

    } // m

    /// <summary>
    /// Keeps the three image vectors the same length.
    /// </summary>
    public void k(int count) {
      imageFiles.c(count);
      imageIds.c(count);
      imageTypes.c(count);
    } // k

    /// <summary>
    /// Image accessors are 1-based, and any exception from the vector, such as a bad index, becomes
    /// error 301.
    /// </summary>
    public JString j(int index) {
      try {
        return (JString)imageIds.b(index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // j

    public void e(int index, JString imageId) {
      try {
        imageIds.a(imageId, index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // e

    public JString i(int index) {
      try {
        return (JString)imageFiles.b(index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // i

    public void f(int index, JString fileName) {
      try {
        imageFiles.a(fileName, index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // f

    public JString m(int index) {
      try {
        return (JString)imageTypes.b(index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // m

    public void c(int index, JString imageType) {
      try {
        imageTypes.a(imageType, index = index - 1);
      } catch (Exception) {
        throw new ipw61ei(301);
      } // try
    } // c

    public JString l() {
      JString result;
      result = htmlText.b();
      return result;

    } // l

    public void m(JString html) {
      setHtml(html);
    } // m

    public JString c() {
      JString result;
      result = currentDirectory;
      return result;

    } // c

    public void n(JString directory) {
      Environment.CurrentDirectory = JString.a(directory);
    } // n

    public JString i() {
      JString result;
      result = htmlFile;
      return result;

    } // i

    /// <summary>
    /// Reads the whole file in 2048-byte chunks, converting each chunk with `ipw61ap.c`. An open or
    /// read failure becomes 303, and the stream is closed in `finally` with close errors ignored.
    /// An empty name skips reading and sets empty HTML.
    /// </summary>
    public void q(JString fileName) {
      htmlFile = ipw61ap.g(fileName);
      JStringBuilder content = new JStringBuilder();
      if (fileName.b() > 0) {
        JFileInputStream input = null;
        try {
          input = new JFileInputStream(JString.a(fileName));
          int count = 0;
          byte[] buffer = new byte[2048];
          while ((count = input.a(buffer)) > 0) {
            content.a(JString.a(ipw61ap.c(buffer, 0, count)));
          } // while
          // Moves the working directory to the part of the path up to and including the separator,
          // so `C:\mail\page.htm` yields `C:\mail\`. Relative references found while parsing then
          // resolve beside the HTML file.
          n(JString.a(fileName.a(0, fileName.d(JFile.a()) + 1)));
        } catch (Exception) {
          throw new ipw61c0(303, JString.a(JString.a(JString.a("Could not open/read file \""), fileName), JString.a("\".")));
        } finally {
          try {
            if (input != null)
              input.x();
          } catch (Exception) {
          } // try
        } // try
      } // if
      setHtml(content.b());
    } // q

    /// <summary>
    /// Keeps letters and digits and replaces every other character with its decimal code, so
    /// `a.gif` becomes `a46gif`.
    /// </summary>
    private JString makeContentId(JString fileName) {
      JStringBuilder result = new JStringBuilder();
      int index;
      char ch;
      for (index = 0; index < fileName.b(); index++) {
        ch = fileName.b(index);
        if (char.IsLetterOrDigit(ch))
          result.a(ch);
        else
          result.a((object)(int)ch);
      } // for
      return result.b();
    } // makeContentId

    /// <summary>
    /// The name is normalized first, so the same file referenced twice maps to one entry and one
    /// content id.
    /// </summary>
    private JString findOrAddEmbeddedFile(int index, JVector files, JVector ids, JVector types, JString fileName) {
      fileName = ipw61ap.b(3, fileName);
      // An index of -1 or one past the end means "look up by name", so callers from the HTML
      // handlers pass -1.
      if (index == -1 || index >= files.c())
        index = files.b((object)fileName);
      JString extension;
      // A new file gets an id from its name and a type from its extension: `.GIF` gives
      // `image/gif`, `.JPG`/`.JPEG` give `image/jpeg`, and anything else gives
      // `application/binary`.
      if (index == -1) {
        files.e(fileName);
        ids.e(makeContentId(fileName));
        extension = JString.a(fileName.f(".") >= 0 ? fileName.a(fileName.f(".")) : "");
        if (extension.e(".GIF"))
          types.e(JString.a("image/gif"));
        else if (extension.e(".JPG") || extension.e(".JPEG"))
          types.e(JString.a("image/jpeg"));
        else
          types.e(JString.a("application/binary"));
        index = files.c() - 1;
      } // if
      // Slots created by resizing can hold null ids, so one is generated on demand and stored
      // back.
      JString contentId = (JString)ids.b(index);
      if (contentId == null)
        ids.a(contentId = makeContentId(fileName), index);
      return contentId;

    } // findOrAddEmbeddedFile

    private JString findOrAddImage(int index, JString fileName) {
      JString result;
      result = findOrAddEmbeddedFile(index, imageFiles, imageIds, imageTypes, fileName);
      return result;

    } // findOrAddImage

    private JString findOrAddLinkedFile(int index, JString fileName) {
      JString result;
      result = findOrAddEmbeddedFile(index, linkedFiles, linkedIds, linkedTypes, fileName);
      return result;

    } // findOrAddLinkedFile

    private JString getLinkedFile(int index) {
      JString result;
      result = (JString)linkedFiles.b(index);
      return result;

    } // getLinkedFile

    private JString getLinkedFileType(int index) {
      JString result;
      result = (JString)linkedTypes.b(index);
      return result;

    } // getLinkedFileType

    private int getLinkedFileCount() {
      int result;
      result = linkedFiles.c();
      return result;

    } // getLinkedFileCount

    private void setLinkedFileCount(int count) {
      linkedFiles.c(count);
      linkedIds.c(count);
      linkedTypes.c(count);
    } // setLinkedFileCount

    public JString d() {
      JString result;
      result = plainText.b();
      return result;

    } // d

    public void b(JString text) {
      plainText.b(0);
      if (text != null)
        plainText.a(JString.a(text));
    } // b

    public bool h() {
      bool result;
      result = parseHtml;
      return result;

    } // h

    public void a(bool value) {
      parseHtml = value;
    } // a

    /// <summary>
    /// Connection events are forwarded even while an error is recorded. The other handlers below
    /// stay silent once `di` is set.
    /// </summary>
    public override void cv(JString connectionEvent, int statusCode, JString description, JString extra) {
      if (eventSink != null)
        eventSink.a(connectionEvent, statusCode, description);
    } // cv

    public override void cs(ipw61c1 error) {
      if (eventSink != null && di == null)
        eventSink.a(error.b(), error.b7());
    } // cs

    public override void aw(int direction, JString message) {
      if (eventSink != null && di == null)
        eventSink.b(direction, message);
    } // aw

    public override void ax() {
      if (eventSink != null && di == null)
        eventSink.b();
    } // ax

    public override void bo(long bytesTransferred, byte[] data) {
      if (eventSink != null && di == null)
        eventSink.a(bytesTransferred);
    } // bo

    public override void ay() {
      if (eventSink != null && di == null)
        eventSink.a();
    } // ay

    /// <summary>
    /// Text is copied raw into `htmlText`. In `plainText` each run of whitespace becomes one space
    /// unless inside `PRE`. The run state starts from the last plain character, so `"a"` followed
    /// by `"  \n b"` gives plain `a b`.
    /// </summary>
    internal void l(JString text) {
      bool lastWasSpace = false;
      if (plainText.a() > 0) {
        char last = plainText.c(plainText.a() - 1);
        if (last == ' ' || last == '\n')
          lastWasSpace = true;
      } // if
      for (int index = 0; index < text.b(); index++) {
        char ch = text.b(index);
        switch (ch) {
          case '\t':
          case '\n':
          case '\r':
          case ' ':
            htmlText.a(ch);
            if (preformatted) {
              plainText.a(ch);
            } else {
              if (lastWasSpace)
                continue;
              plainText.a(' ');
            } // if
            lastWasSpace = true;
            continue;
          // Characters 1 to 5 are markers set by the entity handler. They become the literal `<`,
          // `>`, `&`, space or `"` in plain text and are escaped again in the HTML.
          case '\u0001':
            plainText.a('<');
            lastWasSpace = false;
            htmlText.a("&lt;");
            continue;
          case '\u0002':
            plainText.a('>');
            lastWasSpace = false;
            htmlText.a("&gt;");
            continue;
          case '\u0003':
            plainText.a('&');
            lastWasSpace = false;
            htmlText.a("&amp;");
            continue;
          case '\u0004':
            plainText.a(' ');
            lastWasSpace = true;
            htmlText.a("");
            continue;
          case '\u0005':
            plainText.a('"');
            lastWasSpace = false;
            htmlText.a("&quot;");
            continue;
        } // switch
        plainText.a(ch);
        lastWasSpace = false;
        htmlText.a(ch);
      } // for
    } // l

    internal void b(JString prefix, JString uri) {
    } // b

    internal void s(JString prefix) {
    } // s

    /// <summary>
    /// Text goes only into the HTML. Plain text just gets a separating space if it does not already
    /// end in a space or newline.
    /// </summary>
    internal void p(JString text) {
      if (plainText.a() > 0) {
        char last = plainText.c(plainText.a() - 1);
        if (last != ' ' && last != '\n')
          plainText.a(' ');
      } // if
      htmlText.a(JString.a(text));
    } // p

    /// <summary>
    /// Known entities are turned into a one-character marker at position 0, and the buffer is cut
    /// to length 1. Unknown entities leave the buffer untouched.
    /// </summary>
    internal void a(JString entity, JStringBuilder buffer) {
      if (entity.e("lt"))
        buffer.a(0, '\u0001');
      else if (entity.e("gt"))
        buffer.a(0, '\u0002');
      else if (entity.e("amp"))
        buffer.a(0, '\u0003');
      else if (entity.e("nbsp"))
        buffer.a(0, '\u0004');
      else if (entity.e("quot"))
        buffer.a(0, '\u0005');
      else
        return;
      buffer.b(1);
    } // a

    /// <summary>
    /// Rebuilds the start tag and its attributes. An attribute without a value is written as a bare
    /// name.
    /// </summary>
    internal void b(JString prefix, JString uri, JString tagName, bool isEmpty) {
      htmlText.a("<").a(JString.a(tagName));
      bool isImage = tagName.e("IMG");
      bool isLink = tagName.e("LINK");
      bool isBody = tagName.e("BODY");
      if (tagName.e("PRE"))
        preformatted = true;
      for (int attributeIndex = 1; attributeIndex <= htmlParser.x(); attributeIndex++) {
        JString attributeName = htmlParser.d(attributeIndex);
        JString attributeValue = htmlParser.f(attributeIndex);
        htmlText.a(JString.a(JString.a(JString.a(" "), attributeName)));
        if (attributeValue.b() > 0) {
          bool isUrl = attributeValue.f("://") >= 0;
          // Double quotes are used unless the value contains a `"` past its first character. In
          // that case single quotes are used, so `a"b` is written as `'a"b'`.
          char quote = attributeValue.f("\"") > 0 ? '\'' : '"';
          htmlText.a("=" + quote);
          // Local references are replaced with `cid:` ids and registered as embedded files. Values
          // containing `://` and `LINK` hrefs starting with `/` are left as written. For example,
          // `SRC="logo.gif"` becomes `cid:` plus the id made from the normalized name.
          if (isImage && !isUrl && attributeName.e("SRC")) {
            htmlText.a(JString.a(JString.a(JString.a("cid:"), findOrAddImage(-1, attributeValue))));
          } else if (isLink && !isUrl && attributeName.e("HREF") && attributeValue.b(0) != '/') {
            htmlText.a(JString.a(JString.a(JString.a("cid:"), findOrAddLinkedFile(-1, attributeValue))));
          } else if (isBody && !isUrl && attributeName.e("BACKGROUND")) {
            htmlText.a(JString.a(JString.a(JString.a("cid:"), findOrAddLinkedFile(-1, attributeValue))));
          } else {
            char[] chars = JString.a(attributeValue).ToCharArray();
            for (int charIndex = 0; charIndex < chars.Length; charIndex++) {
              switch (chars[charIndex]) {
                case '\u0001': {
                  htmlText.a("&lt;");
                  continue;

                } // case '\u0001'

                case '\u0002': {
                  htmlText.a("&gt;");
                  continue;

                } // case '\u0002'

                case '\u0003': {
                  htmlText.a("&amp;");
                  continue;

                } // case '\u0003'

                case '\u0004': {
                  htmlText.a("");
                  continue;

                } // case '\u0004'

                case '\u0005': {
                  htmlText.a("&quot;");
                  continue;

                } // case '\u0005'

              } // switch
              htmlText.a(chars[charIndex]);
            } // for
          } // if
          htmlText.a(quote);
        } // if
      } // for
      htmlText.a(">");
      // `P` adds a blank line (two CRLFs) to plain text, and the listed block tags add one CRLF.
      if (tagName.e("P")) {
        plainText.a("\r\n\r\n");
      } else if (tagName.e("BR") || tagName.e("LI") || tagName.e("DT") || tagName.e("DD") || tagName.e("UL") || tagName.e("H1") || tagName.e("H2") || tagName.e("H3") || tagName.e("H4") || tagName.e("H5") || tagName.e("H6") || tagName.e("H7") || tagName.e("H8") || tagName.e("H9") || tagName.e("DIV")) {
        plainText.a("\r\n");
      } // if
    } // b

    /// <summary>
    /// Closing `PRE` turns whitespace collapsing back on.
    /// </summary>
    internal void a(JString prefix, JString uri, JString tagName, bool isEmpty) {
      if (tagName.e("PRE"))
        preformatted = false;
      htmlText.a(JString.a(JString.a(JString.a(JString.a("</"), tagName), JString.a(">"))));
    } // a

    internal void o(JString instruction) {
      htmlText.a(JString.a(JString.a(JString.a(JString.a("<?"), instruction), JString.a(">"))));
    } // o

    internal void r(JString comment) {
      htmlText.a(JString.a(JString.a(JString.a(JString.a("<!--"), comment), JString.a("-->"))));
    } // r

    /// <summary>
    /// Marked sections are rebuilt as `&lt;![ section [content]]&gt;`.
    /// </summary>
    internal void a(JString section, JString content) {
      htmlText.a(JString.a(JString.a(JString.a(JString.a(JString.a(JString.a("<![ "), section), JString.a(" [")), content), JString.a("]]>"))));
    } // a

    internal void g(JString declaration) {
      htmlText.a(JString.a(JString.a(JString.a(JString.a("<!"), declaration), JString.a(">"))));
    } // g

  } // ipw61bt

}
