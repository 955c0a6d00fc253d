using TlsHandshake;

namespace TlsHandshake {
   /// <summary>
   /// A single labelled message whose content is held in a UTF-8 buffer.
   /// </summary>
   internal class TextMessage: CancellableBase {
   
   	private string _label;
   	private string _tag;
   	
   	// Default constructor. 
   	public TextMessage() : this("", "", "") { }
   	
   	/// <summary>
   	/// Creates a new message with the given label and text and an empty tag.
   	/// </summary>
   	public TextMessage(string label, string text) : this(label, text, "") {}
   	
   	// The buffer holding the message content.
   	private ByteBuffer _buffer = new ByteBuffer();
   	
   	// Create a new TextMessage. 
   	public TextMessage(string label, string text, string tag) {
   		_label = label;
   		// The encoding is set before any content is stored.
   		_buffer.WithEncoding("UTF-8");
   		_buffer.SetText(text);
   		_tag = tag;
   	}
   	
   	// Create a new TextMessage. 
   	public TextMessage(string label, byte[] b, int arrayLength) {
   		// This constructor never assigns the tag, so GetTag returns null here, while the other
   		// constructors give an empty string.
   		_label = label;
   		_buffer.WithEncoding("UTF-8");
   		_buffer.SetContentBytes(b, arrayLength);
   	}
   	
   	/// <summary>
   	/// The label of the message.
   	/// </summary>
   	public string GetLabel() {
   		return _label;
   	}
   	
   	/// <summary>
   	/// The content decoded as text.
   	/// </summary>
   	public string GetText() {
   		return _buffer.ToStringWithEncoding();
   	}
   	
   	/// <summary>
   	/// A section of the content.
   	/// 
   	/// <i>Remarks:</i>
   	/// Returns <paramref name="count"/> bytes of the content starting at <paramref name="startIndex"/>.
   	/// </summary>
   	public byte[] GetBytes(int startIndex, int count) {
   		// The second argument is an end position, not a count. Reading 4 bytes from index 10
   		// passes 10 and 14.
   		return _buffer.GetRange(startIndex, startIndex + count);
   	}
   	
   	/// <summary>
   	/// The size of the content.
   	/// </summary>
   	public int GetSize() {
   		return _buffer.GetLength();
   	}
   	
   	/// <summary>
   	/// The tag of the message.
   	/// </summary>
   	public string GetTag() {
   		return _tag;
   	}
   	
   	public void SetLabel(string v) {
   		_label = v;
   	}
   	
   	public void SetText(string v) {
   		_buffer.SetText(v);
   	}
   	
   	public void SetBytes(byte[] v) {
   		_buffer.SetAllContent(v);
   	}
   	
   	public void SetTag(string v) {
   		_tag = v;
   	}
   	
   	// Clone, a copy method. 
   	public override object Clone() {
   		// MemberwiseClone copies only references, so the clone is given its own ByteBuffer holding
   		// a copy of this message's content.
   		TextMessage copy = (TextMessage)this.MemberwiseClone();
   		copy._buffer = new ByteBuffer();
   		copy._buffer.WithEncoding("UTF-8");
   		copy._buffer.SetAllContent(GetBytes(0, GetSize()));
   		return copy;
   	}
   	
   }
   
}
