/*
 * Turns a character stream into segment objects with a three-state parser, and adds segment
 * metadata, path lookup through a tree of segments and loops, and the exception and event-argument
 * types of the FTPS part of the public API. EdiSegmentReader takes characters through ParseString
 * or ParseChar and collects text in a buffer that it creates on demand. On delimiter characters it
 * builds elements and components inside the current segment and passes each segment to its owner
 * through StartSegment and CompleteSegment. SetDelimiters must be called before any character is
 * parsed. EdiSegmentInfo resolves slash-separated paths by recursing one level per path part. The
 * event-argument classes expose public properties over internal fields that are assigned within
 * this assembly.
 */
using System;
using ibr90V;

namespace ibr90V {

/* character input handler for segment text */
internal sealed class EdiSegmentReader {

   /// <summary>
   /// Holds the text read since the last state change. Every SetState sets it to null and the next
   /// character creates a new one, so each tag, element and component starts from empty text.
   /// </summary>
   Be buffer = null;
   /// <summary>
   /// Parser state: 0 reads the segment tag, 1 reads an element, 2 reads a component of a composite
   /// element. Reset returns it to 0.
   /// </summary>
   int state = 0;
   Af currentSegment = null; /* current */
   /// <summary>
   /// Reset does not clear this, so GetLastSegment still returns the finished segment after the
   /// reader has moved on.
   /// </summary>
   Af lastSegment = null; /* complete */
   fm delimiters = null; /* set */
   /// <summary>
   /// Set when the escape character arrives, so the following character is stored as text. SetState
   /// also clears it.
   /// </summary>
   bool escaped = false;
   AA owner = null; /* component */
   /// <summary>
   /// Reset clears this, so it is attached only to the next segment opened and must be set again
   /// with SetParent for each later segment.
   /// </summary>
   hwu parentLoop = null; /* t reference */

   public
   EdiSegmentReader(AA owner) {
      this.owner = owner;
      // Reset leaves state 0 with no open segment, so the first non-whitespace text is read as a
      // segment tag.
      this.Reset();
   }

   /** Set the delimiters to use. */
   public void SetDelimiters(fm delimiters) {
      this.delimiters = delimiters;
   }
   
   public void SetParent(hwu parent) {
      this.parentLoop = parent;
   }

   /** Return the last completed segment. */
   public Af GetLastSegment() {
      return this.lastSegment;
   }

   /** Reinitialize the input. */
   public void Reset() {
      // SetState(0) also drops the buffer and the escape flag, so partial text from an unfinished
      // segment is discarded.
      this.SetState(0);
      this.currentSegment = null;
      this.parentLoop = null;
   }

   /** Finish any current segment. */
   public void Flush() {
      // Has no effect when no segment is open, for example after a segment end or a second call.
      if (this.currentSegment != null) {
         this.CompleteSegment(this.currentSegment);
         this.Reset();
      }
   }

   /** Parse an entire string and push the results through. */
   public void ParseString(String text) {
      
      // text must not be null. Each character goes through ParseChar in turn, so a segment still
      // open at the end stays pending until more input arrives or Flush is called.
      for (int i = 0; i < text.Length; i++) {
         this.ParseChar(text[i]);
      }
   }

   /** Consume the next char in the input stream. */
   public void ParseChar(char c) {
      // The buffer is created here on demand because SetState sets it to null after every
      // transition.
      if (this.buffer == null) 
         this.CreateBuffer();
      // An escaped character is appended as it is and skips every delimiter check below, so a
      // delimiter can appear as data.
      if (this.escaped) {
         this.buffer.Xe(c);
         escaped = false;
         return;
      }
      // delimiters must be set by now. The escape character itself is never stored.
      if (c == this.delimiters.pX()) {
         this.escaped = true;
         return;
      }

      // The state handler runs before the checks below, so a segment opened by this same character
      // is already current when they run.
      switch (this.state) {
      case 0:
         this.ReadSegmentTag(c);
         break;
      case 1:
         this.ReadElement(c);
         break;
      case 2:
         this.ReadComponent(c);
         break;
      }
      
      // These checks run for every unescaped character in any state, but only act while a segment
      // is open.
      if (c == this.delimiters.pp() && this.currentSegment != null)
         this.currentSegment.pc(new Ar());

      if (c == this.delimiters.pg() && this.currentSegment != null)
         this.currentSegment.pk();

      // Completes any open segment and resets to state 0, so the next character begins a new tag.
      // With no segment open it still resets and discards the buffered text.
      if (c == this.delimiters.pV()) { /* Got end of segment */
         if (this.currentSegment != null)
            this.CompleteSegment(this.currentSegment);
         this.Reset();
      }
   }

   /** Starting a new segment. */
   private void ReadSegmentTag(char c) {
      // Whitespace is skipped only while a tag is being read, so blanks inside elements are kept.
      if (IsWhiteSpace(c)) return; /* Ignore whitespace between segments */
      
      // The buffered text becomes the tag and is reported through StartSegment before the parent
      // loop is attached.
      if (this.delimiters.pV(c)) {
         this.currentSegment = new Af();

         this.currentSegment.pg(this.buffer.Xc());
         StartSegment(this.currentSegment.pV());
                  
         // Attached only if SetParent was called after the last Reset.
         if (this.parentLoop != null)
            this.currentSegment.pX(this.parentLoop);
         
         // SetState(1) clears the buffer, so the first element's text starts empty.
         this.SetState(1);
      } else {
         this.buffer.Xe(c);
      }
   }

   /** Reading a new element. */
   private void ReadElement(char c) {
      // Reads the item at the last index (count minus one) to learn whether the element being
      // finished continues a composite. With no such item, composite stays false.
      Au last = this.currentSegment.pV(this.currentSegment.pc() - 1);
      bool composite = false;
      
      if (last != null) {
         composite = last.mD();
      }
      
      // Either kind of delimiter closes the element: a new one is created and linked to the
      // previous item through mo.
      if (this.delimiters.pe(c) || this.delimiters.pV(c)) {
         if (this.delimiters.pe(c))
            composite = true;
         
         Ar element = this.currentSegment.pr();
         element.mo(last);

         // Setting the state directly instead of calling SetState keeps the buffered text. Handing
         // the same character on to ReadComponent then turns that text into the first component.
         if (composite) {
            this.state = 2;
            this.ReadComponent(c);
         } else {
            // Simple element: the buffer text becomes its value, and SetState(1) clears the buffer
            // for the next element.
            element.mi(this.buffer.Xc());
            this.SetState(1);
         }
      } else {
         this.buffer.Xe(c);
      }
   }

   /** Reading a new component. */
   private void ReadComponent(char c) {
      // Each delimiter accepted by pc(c) closes one component, which holds the buffered text.
      if (this.delimiters.pc(c)) {
         AV component = new AV();
         component.ms(this.buffer.Xc());
         
         this.currentSegment.pe(component);
         
         // When pV(c) holds, the composite ends: pr is given the delimiters and the state returns
         // to 1. Any other closing delimiter keeps state 2 for the next component.
         if (this.delimiters.pV(c)) {
            this.currentSegment.pr(this.delimiters);
            SetState(1);
         } else {
            this.SetState(2);
         }
      } else {
         this.buffer.Xe(c);
      }
   }

   /// <summary>
   /// Every transition clears the escape flag and the buffer together, so no text and no pending
   /// escape carries across a boundary.
   /// </summary>
   private void SetState(int newState) {
      this.state = newState;
      this.escaped = false;
      this.ClearBuffer();
   }
   
   /// <summary>
   /// The segment is recorded before the owner is notified, so GetLastSegment already returns it
   /// inside the owner's calls. The owner receives pu, then pw. Without an owner the segment is
   /// only recorded.
   /// </summary>
   public void CompleteSegment(Af segment) {
      this.lastSegment = segment;
      
      if (this.owner != null) {
         this.owner.pu(segment);
         this.owner.pw(segment);
      }
   }
   
   /// <summary>
   /// Does nothing when the reader has no owner.
   /// </summary>
   public void StartSegment(String tag) {
      if (this.owner != null)
         this.owner.ph(tag);
   }
   
   private void CreateBuffer() {
      this.buffer = new Be();
   }
   private void ClearBuffer() {
      this.buffer = null;
   }
   
   /// <summary>
   /// Char.IsWhiteSpace covers all Unicode whitespace, including tabs and line breaks.
   /// </summary>
   private bool IsWhiteSpace(char c) {
      return Char.IsWhiteSpace(c);
   }
}

/**
  Class with available EDI base methods, instantiated internally.
*/
internal sealed class EdiSegmentInfo : ZL {
   /// <summary>
   /// All three fields start as null, and the getters return them exactly as stored.
   /// </summary>
   private String segmentName = null;
   private String segmentType = null;
   private String segmentId = null;

   public EdiSegmentInfo() : base(0) {
   }

   /** Return a string identifier that is currently useful for uniquely identifying segments */
   public String GetKey()
   {
      // Joins type and id with a hyphen: type "X" with id "1" gives "X-1". A null part adds
      // nothing, so if both are null the key is "-".
      return this.segmentType + "-" + this.segmentId;
   }

   public String GetId() {
      return(this.segmentId);
   }

   public void SetId(String id) {
      this.segmentId = id;
   }
   
   public String GetName() {
      return(this.segmentName);
   }

   public void SetName(String name)
   {
      this.segmentName = name;
   }
   
   public String GetSegmentType() {
      return(this.segmentType);
   }
   
   public void SetSegmentType(String type) {
      this.segmentType = type;
   }

   /// <summary>
   /// The result is cast, so a path that ends on an item that is not an hwu throws
   /// InvalidCastException, while a path that matches nothing returns null.
   /// </summary>
   public hwu FindLoop(String path) {
      return((hwu)EdiSegmentInfo.Find(this, path));    
   }
  
   public static Object Find(ZL parent, String path) {
      Object item;
      String head;
      int slash;
      int i;
      ZX segment;
      hwu loop;

      /* Strip the leading "/" from the path if it exists. */
      path = StripLeadingSlash(path);

      // path must not be null, because StripLeadingSlash calls StartsWith on it.
      head = path;
      slash = head.IndexOf('/');
      // Only a slash after the first character splits the path. With no slash, or one at index 0,
      // the whole text is the head and path becomes null, which marks the last level. For "A/B"
      // the slash is at index 1, so the head is matched at this level and the remainder from index
      // 2 is searched one level down.
      if (slash > 0) {
         head = pZ.D(path, 0, slash);
         path = pZ.hy(path, slash + 1);
      } else {
         path = null;
      }

      item = null;
      // Children are scanned in index order and the first whose name equals head wins. ZX items
      // compare through pi(). Every other item is cast to hwu, so a child of another type throws
      // InvalidCastException.
      for (i = 0; i < parent.pZ(); i++) {
         item = parent.VV(i);
         if (item is ZX) {
            segment = (ZX) item;
            
            if (segment.pi().Equals(head))
               break;
         } else {
            loop = (hwu) item;
            
            if (head.Equals(((ZL) loop).pi()))
               break;
         }
         
         // Reset after each miss, so item is null after the loop exactly when nothing matched.
         item = null;
      }
      
      if (item == null) {
         return(null);
      }

      // No remainder means this level is the target. Otherwise the matched item is treated as a ZL
      // and searched for the rest of the path.
      if (path == null) {
         return(item);
      }

      return(EdiSegmentInfo.Find((ZL) item, path)); /* Peel off the next level. */
   }

   /** Provide base representation of segment to applicable dialect. */
   public ch CreateDialectSegment() {
      // The new ch gets XD(true), and its atk field takes the value built by pN.
      ch qAS = new ch(null, new Object());
      qAS.XD(true);
      qAS.atk = this.pN();

      return qAS;
   }

   /** Provide base representation of segment. */
   public override cg pN() {
      // Collects four entries under yp keys: the base pi() value, then id, name and segment type.
      // It wraps them through yp.hN and passes the result to Vk before returning it.
      gr qAS = new gr();

      qAS.Add((Object) yp.uL(yp.L, base.pi())); 
      qAS.Add((Object) yp.uL(yp.X, this.GetId())); 
      qAS.Add((Object) yp.uL(yp.g, this.GetName())); 
      qAS.Add((Object) yp.uL(yp.m, this.GetSegmentType())); 
      
      cg qAm = yp.hN(yp.u, qAS, "");

      this.Vk(qAm);
      return qAm;
   }
   private static String StripLeadingSlash(String path) {
      // Removes only one leading slash, so "//A" leaves "/A".
      if (path.StartsWith("/"))
         return pZ.hy(path, 1);
      else
         return path;
   }
}

internal sealed class EdiLoopEntry : hwp {
   /// <summary>
   /// Both fields start at zero and are public, so callers read and write them directly.
   /// </summary>
   public int Position;
   public int Count;

   public EdiLoopEntry() : base() {} 
}

}

namespace nsoftware.InEDI {
	using System;
	using ibr90V;

/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/class/*' />
[Serializable]
public class InEDIFtpsException : InEDIException
{
/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/InEDIFtpsException/*' />
	public InEDIFtpsException() : base() { }
/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/InEDIFtpsException/*' />
	public InEDIFtpsException(string msg) : base(msg) { }
/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/InEDIFtpsException/*' />
	public InEDIFtpsException(string msg, System.Exception e) : base(msg, e) { }
/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/InEDIFtpsException/*' />
	protected InEDIFtpsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

/// <include file='include/cwINEDIdll.xml' path='doc/InEDIFtpsException/GetObjectData/*' />
	[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
	override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	{
		// Adds nothing to the base serialization. The override exists to carry the
		// SerializationFormatter permission demand.
		base.GetObjectData(info, context);
	}

	/// <summary>
	/// Builds the exception from a Vh through the base constructor. Because it is internal, only
	/// code in this assembly can call it.
	/// </summary>
	internal InEDIFtpsException(Vh e) : base(e) { }
}
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsConnectionStatusEventArgs/class/*' />
public class FtpsConnectionStatusEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsConnectionStatusEventArgs/ConnectionEvent/*' />
	public string ConnectionEvent
	{
		get {
			return _ConnectionEvent;
		}
	}
	/// <summary>
	/// The backing fields are internal, so outside code gets read-only values while code in this
	/// assembly sets them before handing over the arguments.
	/// </summary>
	internal string _ConnectionEvent = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsConnectionStatusEventArgs/StatusCode/*' />
	public int StatusCode
	{
		get {
			return _StatusCode;
		}
	}
	/// <summary>
	/// Stays 0 until it is assigned.
	/// </summary>
	internal int _StatusCode = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsConnectionStatusEventArgs/Description/*' />
	public string Description
	{
		get {
			return _Description;
		}
	}
	internal string _Description = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsConnectionStatusEventArgs/FtpsConnectionStatusEventArgs/*' />
public FtpsConnectionStatusEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/class/*' />
public class FtpsDirListEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/DirEntry/*' />
	public string DirEntry
	{
		get {
			return _DirEntry;
		}
	}
	internal string _DirEntry = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/FileName/*' />
	public string FileName
	{
		get {
			return _FileName;
		}
	}
	internal string _FileName = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/IsDir/*' />
	public bool IsDir
	{
		get {
			return _IsDir;
		}
	}
	/// <summary>
	/// IsDir reads false and FileSize reads 0 unless they are assigned.
	/// </summary>
	internal bool _IsDir = false;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/FileSize/*' />
	public long FileSize
	{
		get {
			return _FileSize;
		}
	}
	internal long _FileSize = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/FileTime/*' />
	public string FileTime
	{
		get {
			return _FileTime;
		}
	}
	internal string _FileTime = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsDirListEventArgs/FtpsDirListEventArgs/*' />
public FtpsDirListEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsEndTransferEventArgs/class/*' />
public class FtpsEndTransferEventArgs : EventArgs
{
	internal string Charset = null;

	
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsEndTransferEventArgs/Direction/*' />
	public int Direction
	{
		get {
			return _Direction;
		}
	}
	internal int _Direction = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsEndTransferEventArgs/FtpsEndTransferEventArgs/*' />
public FtpsEndTransferEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsErrorEventArgs/class/*' />
public class FtpsErrorEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsErrorEventArgs/ErrorCode/*' />
	public int ErrorCode
	{
		get {
			return _ErrorCode;
		}
	}
	internal int _ErrorCode = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsErrorEventArgs/Description/*' />
	public string Description
	{
		get {
			return _Description;
		}
	}
	internal string _Description = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsErrorEventArgs/FtpsErrorEventArgs/*' />
public FtpsErrorEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsPITrailEventArgs/class/*' />
public class FtpsPITrailEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsPITrailEventArgs/Direction/*' />
	public int Direction
	{
		get {
			return _Direction;
		}
	}
	internal int _Direction = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsPITrailEventArgs/Message/*' />
	public string Message
	{
		get {
			return _Message;
		}
	}
	internal string _Message = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsPITrailEventArgs/FtpsPITrailEventArgs/*' />
public FtpsPITrailEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/class/*' />
public class FtpsSSLServerAuthenticationEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/CertEncodedB/*' />
	public byte[] CertEncodedB
	{
		get {
			return _CertEncodedB;
		}
	}
	/// <summary>
	/// Raw certificate bytes. CertEncoded builds its string from these each time it is read.
	/// </summary>
	internal byte[] _CertEncodedB = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/CertEncoded/*' />
	public string CertEncoded
	{
		get {
			// Computed by Bc.hs from CertEncodedB and Charset on every access, with nothing
			// cached, so a different Charset gives a different result.
			return Bc.hs(CertEncodedB, Charset);
		}
	}
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/CertSubject/*' />
	public string CertSubject
	{
		get {
			return _CertSubject;
		}
	}
	internal string _CertSubject = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/CertIssuer/*' />
	public string CertIssuer
	{
		get {
			return _CertIssuer;
		}
	}
	internal string _CertIssuer = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/Status/*' />
	public string Status
	{
		get {
			return _Status;
		}
	}
	internal string _Status = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/Accept/*' />
	public bool Accept
	{
		get {
			return _Accept;
		}
		// Accept is the only property with a setter among these event arguments, so a handler can
		// write a decision back that the caller reads after the event.
		set {
			_Accept = value;
		}
	}
	/// <summary>
	/// Defaults to false, so a handler that leaves it alone reports false.
	/// </summary>
	internal bool _Accept = false;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLServerAuthenticationEventArgs/FtpsSSLServerAuthenticationEventArgs/*' />
public FtpsSSLServerAuthenticationEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLStatusEventArgs/class/*' />
public class FtpsSSLStatusEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLStatusEventArgs/Message/*' />
	public string Message
	{
		get {
			return _Message;
		}
	}
	internal string _Message = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsSSLStatusEventArgs/FtpsSSLStatusEventArgs/*' />
public FtpsSSLStatusEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsStartTransferEventArgs/class/*' />
public class FtpsStartTransferEventArgs : EventArgs
{
	internal string Charset = null;

	
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsStartTransferEventArgs/Direction/*' />
	public int Direction
	{
		get {
			return _Direction;
		}
	}
	internal int _Direction = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsStartTransferEventArgs/FtpsStartTransferEventArgs/*' />
public FtpsStartTransferEventArgs() {}

}

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/class/*' />
public class FtpsTransferEventArgs : EventArgs
{
	internal string Charset = null;

/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/Direction/*' />
	public int Direction
	{
		get {
			return _Direction;
		}
	}
	internal int _Direction = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/BytesTransferred/*' />
	public long BytesTransferred
	{
		get {
			return _BytesTransferred;
		}
	}
	/// <summary>
	/// The byte count is a long, while PercentDone is an int.
	/// </summary>
	internal long _BytesTransferred = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/PercentDone/*' />
	public int PercentDone
	{
		get {
			return _PercentDone;
		}
	}
	internal int _PercentDone = 0;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/TextB/*' />
	public byte[] TextB
	{
		get {
			return _TextB;
		}
	}
	internal byte[] _TextB = null;
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/Text/*' />
	public string Text
	{
		get {
			// Converted on demand in the same way as CertEncoded, here from TextB and Charset.
			return Bc.hs(TextB, Charset);
		}
	}
/// <include file='include/cwINEDIdll.xml' path='doc/FtpsTransferEventArgs/FtpsTransferEventArgs/*' />
public FtpsTransferEventArgs() {}

}
}
