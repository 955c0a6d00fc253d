/*
 * Models one MIME attachment part: its header values, its content in two temporary buffers, and
 * the steps that move the content between transfer-encoded, decoded, encrypted and hashed forms. j
 * must run first, because it creates encodedBuffer and decodedBuffer and nearly every other method
 * uses them. encode and decode convert between the two buffers and run lazily from the read paths
 * (P, h, oQ, o). S hashes either form, first hashing the header lines when the complete-signature
 * transform is selected. t and Y decrypt and encrypt by swapping which buffer holds what.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace braranex {
  internal sealed class OUp : Lz{
    private dk contentDescription;
    private dk contentDisposition;
    private dk contentId;
    private dk contentLocation;
    private dk contentType;
    private dk attachmentName;
    private dk attachmentFileName;
    private dk transferEncodingName;
    /// <summary>
    /// Starts at -1. Only the value 2 changes behaviour: it routes encode and decode through the
    /// codec and writes BASE64 in the header block. Every other value copies bytes unchanged and is
    /// labelled binary.
    /// </summary>
    private int transferEncoding;
    private dk digestAlgorithm;
    private dk signatureTransform;
    private dk encryptionType;
    private bool marked;
    private dk tempDirectory;
    private OUb encodedBuffer;
    private OUb decodedBuffer;
    private fs inputStream;
    /// <summary>
    /// When false, S leaves inputStream open.
    /// </summary>
    private bool closeInputStream;
    /// <summary>
    /// When true, h(false) uses decodedBuffer as it is and skips decode.
    /// </summary>
    private bool alreadyDecoded;
    /// <summary>
    /// Set to true here and only read by v; nothing in this class changes it.
    /// </summary>
    private bool available;
    /// <summary>
    /// Makes Y encrypt what is already in encodedBuffer instead of the input stream or decoded
    /// content.
    /// </summary>
    private bool useEncodedBuffer;
    /// <summary>
    /// If non-empty when j runs, the decoded buffer is built from this path instead of the temp
    /// directory.
    /// </summary>
    private dk storagePath;
    /// <summary>
    /// Serialized header block, built once by buildHeaders and reused by S, oQ and o.
    /// </summary>
    private dk headerBlock;
    /// <summary>
    /// Byte cursor for o(). Positions below the header length index headerBlock, and later
    /// positions read content.
    /// </summary>
    private long readPosition;
    private fs contentReader;
    private bool initialized;
    public OUp () : base () {
      this.contentDescription = new dk();
      this.contentDisposition = new dk();
      this.contentId = new dk();
      this.contentLocation = new dk();
      this.contentType = new dk();
      this.attachmentName = new dk();
      this.attachmentFileName = new dk();
      this.transferEncodingName = new dk();
      this.transferEncoding = -1;
      this.digestAlgorithm = new dk();
      this.signatureTransform = new dk();
      this.encryptionType = new dk();
      this.marked = false;
      this.tempDirectory = new dk();
      this.encodedBuffer = null;
      this.decodedBuffer = null;
      this.inputStream = null;
      this.closeInputStream = true;
      this.alreadyDecoded = false;
      this.available = true;
      this.useEncodedBuffer = false;
      this.storagePath = new dk();
      this.headerBlock = new dk();
      this.readPosition = 0;
      this.contentReader = null;
      this.initialized = false;
      // The default is the content-only signature transform, with the digest algorithm named
      // "sha256" and later passed to OH.a by that name.
      this.op(0);
      this.encryptionType.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
      this.digestAlgorithm.d("sha256");
    }
    public OUp (string path) : this () {
      storagePath.d(path);
    }
    /// <summary>
    /// Must be called before any buffer method, since both buffers stay null until here. Later
    /// calls return at once, so the directory from the first call is the one kept.
    /// </summary>
    public void j (string directory) {
      if (initialized) {
        return;
      }
      initialized = true;
      this.tempDirectory.d(directory);
      this.encodedBuffer = new OUb(this.tempDirectory.h(), "");
      if (this.storagePath.Q() > 0) {
        this.decodedBuffer = new OUb(storagePath.ToString());
      }
      else {
        this.decodedBuffer = new OUb(this.tempDirectory.h(), "");
      }
    }
    public void o (dk target) {
      target.ee(this.contentDescription);
    }
    public void n (dk target) {
      target.ee(this.contentDisposition);
    }
    public void k (dk target) {
      target.ee(this.contentLocation);
    }
    public void X (dk target) {
      target.ee(this.contentId);
    }
    public void F (string value) {
      this.contentId.d(value);
    }
    public void Q (dk target) {
      target.ee(this.contentType);
    }
    public void v (string value) {
      this.contentType.d(value);
    }
    public void I (dk target) {
      this.encodedBuffer.d(target);
    }
    /// <summary>
    /// Content comes from inputStream when one is attached, otherwise from the decoded buffer.
    /// IOException from the buffer is rethrown wrapped in Mz.
    /// </summary>
    public void M (dk target) {
      if (this.inputStream != null) {
        OUM.h(this.inputStream, target);
      }
      else {
        try {
          this.decodedBuffer.d(target);
        }
        catch (IOException ex) {
          throw new Mz(ex);
        }
      }
    }
    public void a (byte[] data) {
      this.Q(data, 0, data.Length);
    }
    public void Q (byte[] data, int offset, int count) {
      try {
        this.decodedBuffer.Y(data, offset, count);
      }
      catch (IOException ex) {
        throw new Mz(ex);
      }
    }
    /// <summary>
    /// Calls e on the previous decoded buffer before replacing it with the supplied one.
    /// </summary>
    public void d (OUb buffer) {
      if (this.decodedBuffer != null) {
        this.decodedBuffer.e();
      }
      this.decodedBuffer = buffer;
    }
    public fs P () {
      // Decodes only when decodedBuffer.a() is true and encodedBuffer.a() is false. M is then
      // called on the buffer before c hands out the stream.
      if (this.decodedBuffer.a() && !this.encodedBuffer.a()) {
        this.decode();
      }
      this.decodedBuffer.M();
      return this.decodedBuffer.c();
    }
    public void R (byte[] data) {
      this.encodedBuffer.Y(data, 0, data.Length);
    }
    public void h (byte[] data, int offset, int count) {
      // Unlike R, writes the slice through the stream returned by encodedBuffer.R() rather than
      // through the buffer's Y.
      this.encodedBuffer.R().T(data, offset, count);
    }
    /// <summary>
    /// If Mq.ED accepts id, the method returns true whatever contentId holds. Otherwise both ids
    /// get angle brackets before Mq.Wa compares them, so own "abc" and requested "&lt;abc&gt;" both
    /// become "&lt;abc&gt;".
    /// </summary>
    public bool oj (string id) {
      if (Mq.ED(id)) {
        return true;
      }
      string ownId = this.contentId.h();
      if (!ownId.StartsWith("<")) {
        ownId = "<" + ownId + ">";
      }
      if (!id.StartsWith("<")) {
        id = "<" + id + ">";
      }
      return Mq.Wa(ownId, id);
    }
    /// <summary>
    /// Headers are written in a fixed order: Description, Disposition, ID, Location, Type, each
    /// followed by LC.uo, and empty values are skipped. S hashes this output and buildHeaders
    /// embeds it, so changing the order changes digests and the serialized part.
    /// </summary>
    public void oo (dk target) {
      dk descriptionValue = new dk();
      this.o(descriptionValue);
      descriptionValue.d(Aq.c(descriptionValue.h()));
      if (descriptionValue.Q() > 0) {
        target.P("Content-Description: ");
        target.e(descriptionValue.Y());
        target.e(LC.uo);
      }
      dk dispositionValue = new dk();
      this.n(dispositionValue);
      if (dispositionValue.Q() > 0) {
        target.P("Content-Disposition: ");
        target.e(dispositionValue.Y());
        target.e(LC.uo);
      }
      dk idValue = new dk();
      this.X(idValue);
      if (idValue.Q() > 0) {
        // Brackets are added only when neither idValue.S("<") nor idValue.j(">") holds, e.g.
        // "part1" becomes "<part1>".
        if (!idValue.S("<") && !idValue.j(">")) {
          dk wrapped = new dk();
          wrapped.P("<");
          wrapped.P(idValue.h());
          wrapped.P(">");
          idValue.ee(wrapped);
        }
        target.P("Content-ID: ");
        target.e(idValue.Y());
        target.e(LC.uo);
      }
      dk locationValue = new dk();
      this.k(locationValue);
      if (locationValue.Q() > 0) {
        locationValue.d(Aq.c(locationValue.h()));
        target.P("Content-Location: ");
        target.e(locationValue.Y());
        target.e(LC.uo);
      }
      dk typeValue = new dk();
      this.Q(typeValue);
      if (typeValue.Q() > 0) {
        target.P("Content-Type: ");
        target.e(typeValue.Y());
        target.e(LC.uo);
      }
    }
    public bool n () {
      return this.marked;
    }
    public void on (bool value) {
      this.marked = value;
    }
    public void oE (string value) {
      this.digestAlgorithm.d(value);
    }
    public void ok (string value) {
      this.signatureTransform.d(value);
    }
    public string k () {
      return this.signatureTransform.h();
    }
    /// <summary>
    /// 1 selects the complete-signature transform. 0 and every other value select the
    /// content-signature transform.
    /// </summary>
    public void op (int transform) {
      switch (transform) {
      case 0 :
        this.signatureTransform.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
        break;
      case 1 :
        this.signatureTransform.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
        break;
      default :
        this.signatureTransform.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
        break;
      }
    }
    public void oX (string value) {
      this.encryptionType.d(value);
    }
    /// <summary>
    /// encoded=true encodes first when encodedBuffer.a() holds, and false decodes unless
    /// alreadyDecoded is set. For XML content types, the text is handed to canonical, then the
    /// buffer is overwritten with its exclusive-c14n form and a new stream is opened, so later
    /// reads of that buffer see the canonical bytes.
    /// </summary>
    public fs h (bool encoded, dk canonical) {
      fs stream = null;
      OUb buffer = null;
      if (encoded) {
        if (this.encodedBuffer.a()) {
          this.encode();
        }
        buffer = this.encodedBuffer;
      }
      else {
        if (!this.F()) {
          this.decode();
        }
        buffer = this.decodedBuffer;
      }
      buffer.M();
      stream = buffer.c();
      if (os(this.contentType.h())) {
        dk text = new dk();
        buffer.d(text);
        canonical.ee(text);
        string canonicalized = OUM.I(text.h(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
        buffer.b(Mq.EJ(canonicalized));
        buffer.M();
        stream = buffer.c();
      }
      return stream;
    }
    /// <summary>
    /// Returns false when the hash cannot be created (CryptographicException) or when any exception
    /// occurs while reading. canonicalHash exists only when h produced canonical text, that is, for
    /// XML content. Under the complete transform, both hashes start with the oo header lines
    /// followed by Lq.r.
    /// </summary>
    public bool S (dk digest, bool useEncoded, dk canonicalDigest) {
      if (useEncoded) {
        // buildHeaders runs before h and oo, so the disposition derived from name and filename is
        // already in place when headers are hashed.
        this.buildHeaders();
      }
      dk canonicalText = new dk();
      fs stream = this.h(useEncoded, canonicalText);
      HashAlgorithm hash = null;
      HashAlgorithm canonicalHash = null;
      try {
        hash = OH.a(this.digestAlgorithm.h());
        if (canonicalText.Q() > 0) {
          canonicalHash = OH.a(this.digestAlgorithm.h());
        }
        if (this.signatureTransform.R("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform")) {
          dk headers = new dk();
          this.oo(headers);
          byte[] headerBytes = headers.Y();
          hash.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
          hash.TransformBlock(Lq.r, 0, Lq.r.Length, null, 0);
          if (canonicalHash != null) {
            canonicalHash.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
            canonicalHash.TransformBlock(Lq.r, 0, Lq.r.Length, null, 0);
          }
        }
      }
      catch (CryptographicException) {
        return false;
      }
      try {
        byte[] chunk = new byte[4096];
        for (;;) {
          int read = stream.Bp(chunk);
          if (read <= 0) {
            break;
          }
          hash.TransformBlock(chunk, 0, read, null, 0);
        }
        hash.TransformFinalBlock(new byte[0], 0, 0);
        if (canonicalHash != null) {
          byte[] canonicalBytes = canonicalText.Y();
          // The canonical hash gets the canonical text only as its final block, never the stream
          // bytes.
          canonicalHash.TransformFinalBlock(canonicalBytes, 0, canonicalBytes.Length);
        }
      }
      catch (Exception) {
        return false;
      }
      digest.M(OH.O(hash));
      // canonicalDigest is filled only when it was supplied and a canonical hash was computed.
      if (canonicalHash != null && canonicalDigest != null) {
        canonicalDigest.M(OH.O(canonicalHash));
      }
      return true;
    }
    public void oF (sk part) {
      this.contentType.d(part.I());
      this.contentId.d(part.w());
      this.contentDisposition.d(part.e());
      // Header names match exactly and case-sensitively. If a name repeats, the later entry
      // overwrites the earlier one.
      for (int i = 0; i < part.ahs.e(); i++) {
        ss header = (ss)part.ahs.d(i);
        if (header.R().Equals("Content-Location")) {
          this.contentLocation.d(header.d());
        }
        else if (header.R().Equals("Content-Description")) {
          this.contentDescription.d(header.d());
        }
      }
      this.transferEncodingName.d(part.R());
      this.transferEncoding = part.c();
      this.attachmentName.d(part.d());
      this.attachmentFileName.d(part.NO());
    }
    public void oC (dk target) {
      target.ee(this.transferEncodingName);
    }
    public void oG (int value) {
      this.transferEncoding = value;
    }
    /// <summary>
    /// The source is the attached input stream when present, otherwise the rewound decoded buffer.
    /// With encoding 2 the codec performs the whole conversion and the method returns; otherwise
    /// bytes are copied in 4096-byte chunks.
    /// </summary>
    private void encode () {
      fs source = this.t();
      if (source == null) {
        this.decodedBuffer.M();
        source = this.decodedBuffer.c();
      }
      fs target = this.encodedBuffer.R();
      this.encodedBuffer.n();
      As codec = new As(null, new object());
      codec.n(source);
      codec.h(target);
      switch (this.transferEncoding) {
      case 2 :
        codec.X(1);
        codec.L();
        return ;
        default :
        break;
      }
      byte[] chunk = new byte[4096];
      for (;;) {
        int read = source.Bp(chunk);
        if (read <= 0) {
          break;
        }
        target.T(chunk, 0, read);
      }
    }
    /// <summary>
    /// Mirror of encode, except the source is always the encoded buffer, never inputStream, and the
    /// codec uses c instead of L.
    /// </summary>
    private void decode () {
      this.encodedBuffer.M();
      fs source = this.encodedBuffer.c();
      fs target = this.decodedBuffer.R();
      this.decodedBuffer.n();
      As codec = new As(null, new object());
      codec.n(source);
      codec.h(target);
      switch (this.transferEncoding) {
      case 2 :
        codec.X(1);
        codec.c();
        return ;
        default :
        break;
      }
      byte[] chunk = new byte[4096];
      for (;;) {
        int read = source.Bp(chunk);
        if (read <= 0) {
          break;
        }
        target.T(chunk, 0, read);
      }
    }
    /// <summary>
    /// Runs only when a name or filename is set, and then replaces any existing disposition. For
    /// example, name "doc" and filename "d.pdf" give "attachment; name=doc; filename=d.pdf", with
    /// values left unquoted.
    /// </summary>
    private void buildDisposition () {
      if (this.attachmentName.Q() > 0 || this.attachmentFileName.Q() > 0) {
        this.contentDisposition.d("attachment");
        if (this.attachmentName.Q() > 0) {
          this.contentDisposition.P("; name=" + this.attachmentName.h());
        }
        if (this.attachmentFileName.Q() > 0) {
          this.contentDisposition.P("; filename=" + this.attachmentFileName.h());
        }
      }
    }
    private void buildHeaders () {
      // Built only while empty, so header fields changed after the first build never reach the
      // block.
      if (this.headerBlock.Q() == 0) {
        this.buildDisposition();
        this.oo(this.headerBlock);
        this.headerBlock.e(Mq.EJ("Content-Transfer-Encoding: "));
        switch (this.transferEncoding) {
        case 2 :
          this.headerBlock.e(Mq.EJ("BASE64"));
          break;
        default :
          this.headerBlock.e(Mq.EJ("binary"));
          break;
        }
        this.headerBlock.e(LC.uo);
        // The second terminator adds the blank line that separates the headers from the body.
        this.headerBlock.e(LC.uo);
      }
    }
    public void oQ (fs output) {
      this.buildHeaders();
      output.BZ(this.headerBlock.Y());
      byte[] chunk = new byte[4096];
      // Encodes only when encodedBuffer.I() is not positive; otherwise existing encoded bytes are
      // sent as they are.
      if (this.encodedBuffer.I() <= 0) {
        this.encode();
      }
      this.encodedBuffer.M();
      fs source = this.encodedBuffer.c();
      for (;;) {
        int read = source.Bp(chunk);
        if (read <= 0) {
          break;
        }
        output.T(chunk, 0, read);
      }
      this.encodedBuffer.e();
    }
    /// <summary>
    /// Yields the part one byte per call. With a 10-byte header block, calls 1–10 return header
    /// bytes; call 11 finds readPosition 10, encodes if needed, opens contentReader and returns its
    /// first byte. Later calls read through NJ, and -1 comes back while no reader is open.
    /// </summary>
    public int o () {
      int value;
      this.buildHeaders();
      if (this.readPosition >= 0 && this.readPosition < this.headerBlock.Q()) {
        value = this.headerBlock.Y()[(int)this.readPosition];
        this.readPosition++;
        return value;
      }
      if (this.readPosition == this.headerBlock.Q()) {
        if (this.encodedBuffer.I() <= 0) {
          this.encode();
        }
        this.encodedBuffer.M();
        this.contentReader = this.encodedBuffer.c();
      }
      this.readPosition++;
      if (this.contentReader != null) {
        return this.contentReader.NJ();
      }
      return -1;
    }
    public void t (dO key, string algorithm, dk canonical) {
      // Decrypts from freshly decoded content into a new temp buffer, then releases the old
      // decoded buffer.
      this.decode();
      OUb decrypted = new OUb(this.tempDirectory.h(), "");
      this.decodedBuffer.M();
      OUM.g(this.decodedBuffer.c(), decrypted.R(), algorithm, key);
      this.decodedBuffer.e();
      // Under complete-attachment encryption, the decrypted bytes carry their own headers. These
      // are parsed with OUA.X, and OUA.a processes the remaining content into this part. A failure
      // in either step raises Mz 1224. Whatever encodedBuffer then holds becomes the decoded
      // content, and a fresh encoded buffer replaces it.
      if (this.encryptionType.R("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete")) {
        decrypted.M();
        try {
          this.encodedBuffer.n();
          AW reader = new AW(decrypted.c(), LC.A);
          reader.h(false);
          reader.L(LC.A);
          byte[] headerBytes = reader.j();
          MC headers = new MC(false);
          if (headerBytes == null || !OUA.X(this, headerBytes, headers)) {
            throw new Mz(1224, "Can not parse the decrypted attachment heaaders.");
          }
          try {
            OUA.a(this, reader, canonical);
          }
          catch (IOException) {
            throw new Mz(1224, "Can not parse the decrypted attachment content.");
          }
        }
        finally {
          // The decrypted temp buffer is released whether or not parsing succeeds.
          decrypted.e();
        }
        this.decodedBuffer = this.encodedBuffer;
        this.encodedBuffer = new OUb(this.tempDirectory.h(), "");
      }
      else {
        // With the default content-only type, the decrypted bytes become the decoded content
        // directly.
        this.decodedBuffer = decrypted;
      }
    }
    public void Y (dO key, string algorithm) {
      fs source = null;
      // The previous encoded buffer becomes the plaintext source, with the old decoded buffer
      // released, and a fresh encoded buffer receives the ciphertext.
      if (this.useEncodedBuffer) {
        this.decodedBuffer.e();
        this.decodedBuffer = this.encodedBuffer;
        this.encodedBuffer = new OUb(this.tempDirectory.h(), "");
      }
      else {
        source = this.t();
      }
      // Also reached after the branch above, since source stays null there, so the swapped buffer
      // is read.
      if (source == null) {
        this.decodedBuffer.M();
        source = this.decodedBuffer.c();
      }
      fs target = this.encodedBuffer.R();
      OUM.v(source, target, algorithm, key);
      this.decodedBuffer.e();
    }
    public bool F () {
      return this.alreadyDecoded;
    }
    public void ov (bool value) {
      this.alreadyDecoded = value;
    }
    public bool v () {
      return this.available;
    }
    public void oH (bool value) {
      this.useEncodedBuffer = value;
    }
    public fs t () {
      return this.inputStream;
    }
    public void oI (fs stream) {
      this.inputStream = stream;
    }
    /// <summary>
    /// Errors while closing are ignored. Clearing the field makes M and encode fall back to the
    /// buffers afterwards.
    /// </summary>
    public void S () {
      if (!this.closeInputStream) {
        return;
      }
      if (this.inputStream != null) {
        try {
          this.inputStream.NG();
        }
        catch (IOException) {
        }
        this.inputStream = null;
      }
    }
    public override string ToString () {
      return this.contentId.h() + ":" + this.contentType.h();
    }
    /// <summary>
    /// Releases both buffers and the input stream, so j must have run.
    /// </summary>
    public void w () {
      this.encodedBuffer.e();
      this.decodedBuffer.e();
      this.S();
    }
    public void oT (dk target) {
      target.ee(this.attachmentName);
    }
    public void oM (string value) {
      this.attachmentName.d(value);
    }
    public void oy (dk target) {
      target.ee(this.attachmentFileName);
    }
    public void oa (string value) {
      this.attachmentFileName.d(value);
    }
    /// <summary>
    /// Decides whether h canonicalizes content: the type is compared by Mq.Wa against "text/xml"
    /// and "application/xml".
    /// </summary>
    public static bool os (string type) {
      return Mq.Wa(type, "text/xml") || Mq.Wa(type, "application/xml");
    }
    public void oW (bool value) {
      this.closeInputStream = value;
    }
  }
}
