using System;
using System.Collections;
using System.IO;
using nsoftware.core.j2cs;

// This class models a MIME message and its parts.
namespace nsoftware.core
{
	internal class ipw50ak : ipw50al
	{
		// Actions that load, save or reset the message
		internal const int ActionNone = 0;
		
		internal const int ActionLoadFile = 1;
		
		internal const int ActionLoadText = 2;
		
		internal const int ActionSaveFile = 3;
		
		internal const int ActionSaveText = 4;
		
		internal const int ActionReset = 5;
		
		// Valid transfer encodings
		internal const int Encoding7Bit = 0;
		
		internal const int EncodingQuotedPrintable = 1;
		
		internal const int EncodingBase64 = 2;
		
		internal const int Encoding8Bit = 3;
		
		internal const int EncodingBinary = 4;
		
		// Fields stored for the message and for each part
		private const int FieldHeaders = 0;
		
		private const int FieldContentType = 1;
		
		private const int FieldContentTypeAttributes = 2;
		
		private const int FieldContentId = 3;
		
		private const int FieldDisposition = 4;
		
		private const int FieldDispositionAttributes = 5;
		
		private const int FieldEncoding = 6;
		
		private const int FieldFilename = 7;
		
		private const int FieldName = 8;
		
		private const int FieldFile = 9;
		
		private const int FieldCount = 10;
		
		// Index that holds the message itself
		private const int MessageIndex = 100;
		
		private const int MaxLineLength = 76;
		
		private const int SourceFile = 1;
		
		private const int SourceText = 2;
		
		private const int TargetFile = 1;
		
		private const int TargetText = 2;

		// Position within the header text while parsing
		private int parsePosition;

		private ipw50v headerText;

		private ipw50v headerName;

		private ipw50v headerValue;

		private byte[] savedMessage;

		private long totalSize;

		private int progress;

		// a map of file extensions to content types 
		private static Hashtable CreateExtensionTypes()
		{
			Hashtable table = new Hashtable();
			
			ipw50v[] htmType;
			ipw50v[] txtType;
			ipw50v[] jpgType;
			ipw50v[] gifType;
			ipw50v[] bmpType;
			ipw50v[] exeType;
			
			Hashtable result;
			
			ipw50v[] tempHtm = new ipw50v[2];
			tempHtm[0] = ipw50v.a("plain/text");
			tempHtm[1] = encodingNames[EncodingQuotedPrintable];
			htmType = tempHtm;
			
			ipw50v[] tempTxt = new ipw50v[2];
			tempTxt[0] = ipw50v.a("plain/text");
			tempTxt[1] = encodingNames[EncodingQuotedPrintable];
			txtType = tempTxt;
			
			ipw50v[] tempJpg = new ipw50v[2];
			tempJpg[0] = ipw50v.a("image/jpg");
			tempJpg[1] = encodingNames[EncodingBase64];
			jpgType = tempJpg;
			
			ipw50v[] tempGif = new ipw50v[2];
			tempGif[0] = ipw50v.a("image/gif");
			tempGif[1] = encodingNames[EncodingQuotedPrintable];
			gifType = tempGif;
			
			ipw50v[] tempBmp = new ipw50v[2];
			tempBmp[0] = ipw50v.a("image/bmp");
			tempBmp[1] = encodingNames[EncodingQuotedPrintable];
			bmpType = tempBmp;
			
			ipw50v[] tempExe = new ipw50v[2];
			tempExe[0] = ipw50v.a("application/stream");
			tempExe[1] = encodingNames[EncodingBase64];
			exeType = tempExe;
			
			table.Add((Object) ipw50v.a("htm"), (Object) htmType);
			table.Add((Object) ipw50v.a("txt"), (Object) txtType);
			table.Add((Object) ipw50v.a("jpg"), (Object) jpgType);
			table.Add((Object) ipw50v.a("gif"), (Object) gifType);
			table.Add((Object) ipw50v.a("bmp"), (Object) bmpType);
			table.Add((Object) ipw50v.a("exe"), (Object) exeType);
			result = table;
			
			return result;
		}
		
		private static ipw50v[][] CreateJaggedArray(int rows, int columns)
		{
			// can't use new T[n][m] because it must be [][]
			ipw50v[][] array = new ipw50v[rows][];
			int row;
			for (row = 0; (row < rows); row = row + 1)
			{
				array[row] = new ipw50v[columns];
			}
			ipw50v[][] result = array;
			
			return result;
		}
		
		public ipw50ak(Object listener, Object owner) : base(owner)
		{
			random = null;
			
			encoder = new ipw50b2(null, new Object());
			
			currentAction = 0;
			
			lastAction = 0;
			
			boundary = ipw50v.a("");
			
			boundaryPrefix = ipw50v.a("boundary");
			
			partCount = 0;
			
			bodyOffsets = new long [101];
			
			bodyLengths = new long [101];
			
			bodyData = new byte [101][];
			
			fields = CreateJaggedArray(101, 10);
			
			aw = null;
			
			if (listener is ipw50n)
			{
				aw = (ipw50n) listener;
			}
			
			ResetFields();
		}

		private System.Random random;

		private ipw50b2 encoder;

		private int currentAction;

		private int lastAction;

		private ipw50v boundary;

		private ipw50v boundaryPrefix;

		private int partCount;

		private long[] bodyOffsets;

		private long[] bodyLengths;

		private byte[][] bodyData;

		private ipw50v[][] fields;

		internal ipw50n aw;
		
		private void ResetFields()
		{
			for (int part = 0; (part <= 100); part = part + 1)
			{
				for (int field = 0; (field < 10); field = field + 1)
				{
					fields[part][field] = ipw50v.a("");
				}
			}
			for (int index = 0; (index <= 100); index = index + 1)
			{
				bodyData[index] = ipw50q.j;
				bodyOffsets[index] = bodyLengths[index] = (long) 0;
				fields[index][FieldEncoding] = ipw50v.a("");
			}
			fields[100][FieldEncoding] = ipw50v.a("");
		}

		/// <summary>Loads the message from the file path supplied in the MessageFile property. </summary>
		public void o()
		{
			this.t(1);
		}
		
		/// <summary>Loads the message from the variant supplied in the MessageText property. </summary>
		public void n()
		{
			this.t(2);
		}
		
		/// <summary>Saves the message to the file path supplied in the MessageFile property. </summary>
		public void q()
		{
			this.t(3);
		}
		
		/// <summary>Saves the message to the variant MessageText. </summary>
		public void e()
		{
			this.t(4);
		}
		
		/// <summary>Resets the MimeParser component to its initial state. </summary>
		public void m()
		{
			this.t(5);
		}
		
		/// <summary>Returns the action currently in progress. </summary>
		public int l()
		{
			int action = currentAction;
			return action;
		}
		
		/// <summary>Gets/sets the boundary. </summary>
		public ipw50v h()
		{
			ipw50v value = boundary;
			return value;
		}
		
		public void g(ipw50v value)
		{
			// A non-empty boundary rebuilds the message headers so that the Content-Type header
			// carries it.
			boundary = (value != null) ? value : ipw50q.l;
			if (boundary.d() > 0)
			{
				this.BuildHeaders(100);
			}
		}
		
		/// <summary>Gets/sets the content type of the message body (before the MIME is assembled). </summary>
		public ipw50v j()
		{
			ipw50v value = fields[100][FieldContentType];
			return value;
		}
		
		public void f(ipw50v value)
		{
			fields[100][FieldContentType] = (value != null) ? value : ipw50q.l;
			this.BuildHeaders(100);
		}
		
		/// <summary>Gets/sets a semi-colon delimited list of attributes (attribute = value). Possible values are charset, name, etc. </summary>
		public ipw50v p()
		{
			ipw50v value = fields[100][FieldContentTypeAttributes];
			return value;
		}
		
		public void c(ipw50v value)
		{
			fields[100][FieldContentTypeAttributes] = (value != null) ? value : ipw50q.l;
			this.BuildHeaders(100);
		}
		
		/// <summary>Gets/sets the body data of the part. </summary>
		public byte[] g()
		{
			byte[] result;
			// After a load, the message body is decoded on demand from the source; in any other
			// state the stored bytes are returned.
			if ((lastAction != ActionLoadText) && (lastAction != ActionLoadFile))
			{
				result = bodyData[100];
			}
			else
			{
				try
				{
					byte[] source = bodyData[100];
					this.DecodePart(100, false);
					result = bodyData[100];
					bodyData[100] = source;
				}
				catch (ipw50ax)
				{
					result = ipw50q.j;
				}
			}
			return result;
		}
		
		public void a(byte[] data, int offset, int length)
		{
			// Copies the given range so that later changes to the caller's array do not change the
			// stored body.
			byte[] copy = new byte[length];
			Array.Copy((Array) data, offset, (Array) copy, 0, length);
			
			this.a(copy);
		}
		
		public void a(byte[] data)
		{
			bodyData[100] = (data != null) ? data : ipw50q.j;
		}
		
		public void a(int index, byte[] data, int offset, int length)
		{
			byte[] copy = new byte[length];
			Array.Copy((Array) data, offset, (Array) copy, 0, length);
			
			this.a(index, copy);
		}
		
		/// <summary>Gets/sets the headers of the MIME part. </summary>
		public ipw50v k()
		{
			ipw50v value = fields[100][FieldHeaders];
			return value;
		}
		
		public void e(ipw50v value)
		{
			fields[100][FieldHeaders] = (value != null) ? NormalizeHeaders(value) : ipw50q.l;
		}
		
		private bool IsValidIndex(int index)
		{
			bool valid = (index >= 0) && (index < partCount);
			return valid;
		}
		
		private void CheckIndex(int index)
		{
			if (!IsValidIndex(index))
			{
				throw new ipw50ax(280);
			}
		}
		
		/// <summary>Contains a unique string that identifies a MIME body part within a MIME message. </summary>
		public ipw50v x(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldContentId] : ipw50q.l;
			return value;
		}
		
		public void d(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldContentId] = (value != null) ? value : ipw50q.l;
			
			this.BuildHeaders(index);
		}
		
		/// <summary>Contains the content type of the part. </summary>
		public ipw50v o(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldContentType] : ipw50q.l;
			return value;
		}
		
		public void e(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldContentType] = (value != null) ? value : ipw50q.l;
			
			this.BuildHeaders(index);
		}
		
		/// <summary>Provides a semi-colon delimited list of content attributes (attribute=value). Possible attributes values are charset, name, etc. </summary>
		public ipw50v r(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldContentTypeAttributes] : ipw50q.l;
			return value;
		}
		
		public void g(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldContentTypeAttributes] = (value != null) ? value : ipw50q.l;
			
			this.BuildHeaders(index);
		}
		
		/// <summary>Contains the content disposition of the body part. Possible values are attachment, inline and form-data. </summary>
		public ipw50v q(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldDisposition] : ipw50q.l;
			return value;
		}
		
		public void a(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldDisposition] = (value != null) ? value : ipw50q.l;
			
			this.BuildHeaders(index);
		}
		
		/// <summary>Returns the semi-colon delimited list of attributes about the content disposition (attribute=value). Possible attributes include filename, name, size, etc. </summary>
		public ipw50v p(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldDispositionAttributes] : ipw50q.l;
			return value;
		}
		
		public void f(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldDispositionAttributes] = (value != null) ? value : ipw50q.l;
			
			this.BuildHeaders(index);
		}
		
		private static int FindEncoding(ipw50v name)
		{
			int encoding;
			for (encoding = 0; (encoding < 5); encoding = encoding + 1)
			{
				if (encodingNames[encoding].e(ipw50v.a(name)))
				{
					return encoding;
				}
			}
			return 0;
		}
		
		public int w(int index)
		{
			int encoding = (IsValidIndex(index)) ? ipw50ak.FindEncoding(fields[index][FieldEncoding]) : -1;
			return encoding;
		}
		
		public void b(int index, int encoding)
		{
			CheckIndex(index);
			
			if ((encoding < 0) || (encoding > 4))
			{
				encoding = 0;
			}
			fields[index][FieldEncoding] = encodingNames[encoding];
			
			this.BuildHeaders(index);
		}
		
		/// <summary>
		/// Decodes a part between its recorded offset and length. The source is reopened from the
		/// saved MessageFile path or MessageText bytes. When toFile is true the result goes to a
		/// temporary file whose path is stored with the part; otherwise it goes to memory.
		/// </summary>
		private void DecodePart(int index, bool toFile)
		{
			j2cs.ipw50n source = null;
			try
			{
				switch (lastAction)
				{
					case ActionLoadFile:
						try
						{
							source = new ipw50f(ipw50v.a(ipw50bm.c(bodyData[100])));
						}
						catch (FileNotFoundException)
						{
							throw new ipw50ax(4);
						}
						break;
					
					case ActionLoadText:
						source = new ipw50c(bodyData[100]);
						break;
				}
				
				encoder.aby = new ipw50az(source, bodyOffsets[index], bodyLengths[index]);
				ipw50t tempFile = null;
				if (toFile)
				{
					try
					{
						tempFile = ipw50t.a("ipw", "tmp");
						encoder.abz = new ipw50l(tempFile);
					}
					catch (IOException)
					{
						throw new ipw50ax(3);
					}
				}
				else
				{
					encoder.abz = new ipw50k();
				}
				
				try
				{
					switch (w(index))
					{
						case EncodingQuotedPrintable:
							encoder.i();
							break;
						
						case EncodingBase64:
							encoder.h();
							break;
						
						default:
							int count;
							byte[] buffer = new byte[20000];
							while ((count = encoder.aby.a(buffer)) > 0)
							{
								encoder.abz.b(buffer, 0, count);
							}
							break;
					}
				}
				catch (IOException)
				{
					throw new ipw50ax(6);
				}
				
				if (toFile)
				{
					fields[index][FieldFile] = ipw50v.a(tempFile.f());
				}
				else
				{
					bodyData[index] = (((ipw50k) encoder.abz).c());
				}
			}
			finally
			{
				if (encoder.aby != null)
				{
					try
					{
						encoder.aby.a();
					}
					catch (IOException)
					{
					}
				}
				if (encoder.abz != null)
				{
					try
					{
						encoder.abz.a();
					}
					catch (IOException)
					{
					}
				}
				encoder.aby = null;
				encoder.abz = null;
			}
		}
		
		/// <summary>Returns the path of the file holding the part's data, decoding it to a temporary file when needed. </summary>
		public ipw50v v(int index)
		{
			ipw50v path;
			ipw50v result;
			if (!IsValidIndex(index))
			{
				result = ipw50v.a("");
			}
			else
			{
				path = fields[index][FieldFile];
				if (path.d() > 0)
				{
					result = path;
				}
				else if ((lastAction != ActionLoadText) && (lastAction != ActionLoadFile))
				{
					result = ipw50v.a("");
				}
				else
				{
					this.DecodePart(index, true);
					result = fields[index][FieldFile];
				}
			}
			return result;
		}

		public void c(int index, ipw50v path)
		{
			CheckIndex(index);
			
			fields[index][FieldFile] = (path != null) ? path : ipw50q.l;
			
			// set the content type as best we can
			if (fields[index][FieldEncoding].d() == 0 && fields[index][FieldContentType].d() == 0)
			{
				ipw50v fileName = new ipw50t(ipw50v.a(path)).d();
				this.b(index, EncodingBase64);
				e(index, ipw50v.a("application/octet-stream"));
				try
				{
					// The extension lookup takes the text after the last dot. A name with no dot
					// may throw or miss, and the octet-stream/base64 defaults set above then
					// remain.
					ipw50v extension = ipw50v.a(fileName.a(fileName.a('.') + 1));
					
					ipw50v[] types;
					if ((types = (ipw50v[]) ipw50ak.extensionTypes[(Object) extension]) != null)
					{
						fields[index][FieldContentType] = types[0];
						fields[index][FieldEncoding] = types[1];
					}
				}
				catch (Exception)
				{
				}
				
				h(index, fileName);
				this.a(index, ipw50v.a("attachment"));
				i(index, fileName);
			}
		}
		
		/// <summary>Returns the body data of the part. </summary>
		public byte[] aa(int index)
		{
			byte[] result;
			if (!IsValidIndex(index))
			{
				result = ipw50q.j;
			}
			else if ((lastAction != ActionLoadText) && (lastAction != ActionLoadFile))
			{
				result = bodyData[index];
			}
			else
			{
				this.DecodePart(index, false);
				result = bodyData[index];
			}
			return result;
		}
		
		public void a(int index, byte[] data)
		{
			CheckIndex(index);
			
			bodyData[index] = (data != null) ? data : ipw50q.j;
			
			// set the content type as best we can
			if (fields[index][FieldEncoding].d() == 0 && fields[index][FieldContentType].d() == 0)
			{
				byte[] content = bodyData[index];
				bool eightBit = false; // indicates the content *may* be 8bit
				bool binary = false;
				// Scanning stops at the first control byte other than CR, LF or TAB. Such a byte
				// makes the data binary, and any byte above '~' marks it as possibly 8-bit.
				for (int position = content.Length - 1; (position >= 0) && !binary; position--)
				{
					char current = (char) content[position];
					if ((current < ' ') && (current != '\r') && (current != '\n') && (current != '\t'))
					{
						binary = true;
					}
					else if (current > '~')
					{
						eightBit = true;
					}
				}
				
				if (binary)
				{
					fields[index][FieldEncoding] = encodingNames[EncodingBase64];
					fields[index][FieldContentType] = ipw50v.a("application/octet-stream");
				}
				else
				{
					fields[index][FieldEncoding] = (eightBit ? encodingNames[EncodingQuotedPrintable] : encodingNames[EncodingBase64]);
					fields[index][FieldContentType] = ipw50v.a("text/plain");
				}
			}
		}
		
		/// <summary>Returns the filename of the part. </summary>
		public ipw50v k(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldFilename] : ipw50q.l;
			return value;
		}
		
		/// <summary>Sets the filename of the part. </summary>
		public void i(int index, ipw50v value)
		{
			CheckIndex(index);
			fields[index][FieldFilename] = (value != null) ? value : ipw50q.l;
			BuildDispositionAttributes(index);
			this.BuildHeaders(index);
		}
		
		/// <summary>Returns the name of the part. </summary>
		public ipw50v y(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldName] : ipw50q.l;
			return value;
		}
		
		public void h(int index, ipw50v value)
		{
			CheckIndex(index);
			
			fields[index][FieldName] = (value != null) ? value : ipw50q.l;
			this.SetNameAttribute(index);
			this.BuildHeaders(index);
		}
		
		/// <summary>Returns the headers of the part. </summary>
		public ipw50v l(int index)
		{
			ipw50v value = (IsValidIndex(index)) ? fields[index][FieldHeaders] : ipw50q.l;
			return value;
		}
		
		private static ipw50v NormalizeHeaders(ipw50v headers)
		{
			if (headers.d() == 0)
			{
				return ipw50q.l;
			}
			// The header block always ends in exactly one blank line. Text ending in a line break
			// gets one more, other text gets two, and everything after the first blank line is
			// cut.
			ipw50v terminated = headers.b(ipw50v.a(ipw50q.m)) ? ipw50v.a(ipw50v.a(headers, ipw50q.n), ipw50q.o) : ipw50v.a(ipw50v.a(headers, ipw50q.o), ipw50q.o);
			
			int end = terminated.f(ipw50v.a(ipw50v.a(ipw50q.o, ipw50q.o)));
			return ipw50v.a(terminated.a(0, end + 2));
		}
		
		public void b(int index, ipw50v headers)
		{
			CheckIndex(index);
			
			fields[index][FieldHeaders] = (headers != null) ? ipw50ak.NormalizeHeaders(headers) : ipw50q.l;
		}
		
		public int m(int index)
		{
			int size;
			if (!IsValidIndex(index))
			{
				size = 0;
			}
			else if (lastAction == ActionLoadFile || lastAction == ActionLoadText)
			{
				switch (w(index))
				{
					case EncodingBase64:
						// Estimated decoded size of base64 data; 400 encoded bytes give 300. Line
						// breaks in the encoded data are counted, so the figure can run a little
						// high.
						size = (int) (System.Math.Floor((double) ((bodyLengths[index] * 3) / 4)));
						break;
					
					default:
						size = (int) (bodyLengths[index]);
						break;
				}
			}
			else
			{
				ipw50v path = fields[index][FieldFile];
				if (path.d() == 0)
				{
					size = bodyData[index].Length;
				}
				else
				{
					try
					{
						size = (int) new ipw50t(ipw50v.a(path)).l();
					}
					catch (Exception)
					{
						size = 0;
					}
				}
			}
			return size;
		}
		
		public int i()
		{
			int count = partCount;
			return count;
		}
		
		public void u(int count)
		{
			// Only 0 to 99 parts are allowed, since index 100 is the message slot.
			if (count >= 0 && count < 100)
			{
				partCount = count;
			}
			else
			{
				throw new ipw50ax(280);
			}
			
			// Message headers are rebuilt only when the part count becomes zero, which makes the
			// default content type change from multipart/mixed to text/plain.
			if (count == 0 || partCount == 0)
			{
				this.BuildHeaders(100);
			}
		}
		
		private bool ReadHeaderName()
		{
			if (parsePosition == headerText.d())
			{
				return false;
			}
			// The name runs from the current position to the next colon; with no colon left the
			// header scan ends.
			int colon = headerText.b(':', parsePosition); // go to the end of that line
			if (colon == -1)
			{
				return false;
			}
			headerName = ipw50v.a(headerText.a(parsePosition, colon));
			parsePosition = colon + 1;
			return true;
		}
		
		private void ReadHeaderValue()
		{
			int end;
			int length = headerText.d();
			ipw50g builder = new ipw50g();
			
			for (; ; )
			{
				end = headerText.b(ipw50v.a(ipw50q.o), parsePosition);
				builder.a(headerText.a(parsePosition, end));
				// A CRLF that ends exactly at the end of the text is the final line, so no
				// continuation check reads past it.
				if (end + 2 == length)
				{
					break; // we have hit the end of the headers it contains a lone \r\n
				}
				
				char next = headerText.b(end + 2);
				if (next != ' ' && next != '\t')
				{
					break; // we are done with our multi line header
				}
				
				// A continuation line starting with a space or tab is folded into the value, and
				// one leading whitespace char is dropped.
				parsePosition = end + 3; // start right after the whitespace
				builder.a(' '); // so it acts like an actual value
			}
			
			parsePosition = end + 2;
			headerValue = builder.h().b();
		}
		
		private static ipw50v FindParameter(ipw50v text, ipw50v parameter)
		{
			// Case-sensitive search first, then a second search over another form of the text from
			// e(). A match may sit inside a longer name, for example "filename=" when searching
			// for "name=".
			int start = text.f(ipw50v.a(parameter));
			if (start == -1)
			{
				start = text.e().IndexOf(ipw50v.a(parameter));
			}
			if (start == -1)
			{
				return null;
			}
			try
			{
				start = start + parameter.d();
				
				for (; text.b(start) == ' ' || text.b(start) == '\t'; start++)
				{
					;
				}
				
				if (text.b(start) == '"')
				{
					int quote = start + 1;
					// Quotes preceded by a backslash are skipped; a quoted value with no closing
					// quote raises error 289.
					while ((quote = text.b('"', quote)) != -1)
					{
						if (text.b(quote - 1) != '\\')
						{
							return ipw50v.a(text.a(start + 1, quote));
						}
						quote = quote + 1;
					}
					throw new ipw50ax(289);
				}
				
				int position = start;
				for (; position < text.d(); position++)
				{
					char current = text.b(position);
					if (current == ';' || current == ' ' || current == '\t')
					{
						return ipw50v.a(text.a(start, position));
					}
					if (current == '\\')
					{
						position++;
					}
				}
				return ipw50v.a(text.a(start));
			}
			catch (Exception)
			{
				throw new ipw50ax(289);
			}
		}
		
		private void ParseContentTypeAttributes(int index)
		{
			// Try to find boundary in a Content-Type header
			ipw50v attributes = fields[index][FieldContentTypeAttributes];
			if (index == MessageIndex)
			{
				ipw50v value = ipw50ak.FindParameter(attributes, ipw50v.a("boundary="));
				if (value != null)
				{
					boundary = value;
				}
			}
			else
			{
				ipw50v value = ipw50ak.FindParameter(attributes, ipw50v.a("name="));
				if (value != null)
				{
					fields[index][FieldName] = value;
				}
			}
		}
		
		private void ParseContentType(int index)
		{
			int separator = headerValue.b(';'); // get everything to the left of the ;
			if (separator == -1)
			{
				fields[index][FieldContentType] = headerValue;
			}
			else
			{
				fields[index][FieldContentType] = ipw50v.a(headerValue.a(0, separator));
				ipw50v attributes = ipw50v.a(headerValue.a(separator + 1).Trim()); // get everything past the ;
				fields[index][FieldContentTypeAttributes] = attributes;
				
				ParseContentTypeAttributes(index);
			}
		}
		
		private void ParseDispositionAttributes(int index)
		{
			// ContentDisposition: name=\"form-element-name\"; filename=\"file-name.gif\"
			ipw50v attributes = fields[index][FieldDispositionAttributes];
			if (index != MessageIndex)
			{
				ipw50v value = ipw50ak.FindParameter(attributes, ipw50v.a("name="));
				if (value != null)
				{
					fields[index][FieldName] = value;
				}
				
				value = ipw50ak.FindParameter(attributes, ipw50v.a("filename="));
				if (value != null)
				{
					fields[index][FieldFilename] = value;
				}
			}
		}
		
		private void ParseDisposition(int index)
		{
			int separator = headerValue.b(';'); // get everything to the left of the ;
			if (separator == -1)
			{
				fields[index][FieldDisposition] = headerValue;
			}
			else
			{
				fields[index][FieldDisposition] = ipw50v.a(headerValue.a(0, separator));
				ipw50v attributes = ipw50v.a(headerValue.a(separator + 1).Trim()); // get everything past the ;
				fields[index][FieldDispositionAttributes] = attributes;
				
				ParseDispositionAttributes(index);
			}
		}
		
		internal void n(int index)
		{
			// Keeps track of the offset with in the array for parsing.
			parsePosition = 0;
			
			fields[index][FieldHeaders] = headerText;
			while (this.ReadHeaderName())
			{
				this.ReadHeaderValue();
				if (headerName.e("MIME-Version"))
				{
					// the message itself must carry version 1.0
					if (index == MessageIndex && !headerValue.g("1.0"))
					{
						throw new ipw50ax(281);
					}
				}
				else if (headerName.e("Content-Id"))
				{
					fields[index][FieldContentId] = headerValue;
				}
				else if (headerName.e("Content-Type"))
				{
					ParseContentType(index);
				}
				else if (headerName.e("Content-Disposition"))
				{
					ParseDisposition(index);
				}
				else if (headerName.e("Content-Transfer-Encoding"))
				{
					fields[index][FieldEncoding] = headerValue;
				}
			}
		}
		
		// Parses the message headers and locates the body of each part.
		internal void a(j2cs.ipw50n source, long length)
		{
			ipw50ah progressStream = new ipw50ah(source, length, 0, MessageIndex, this, ho);
			ipw50a reader = new ipw50a(progressStream, ipw50q.s);
			
			// Headers preset before loading are used as they stand; only when none are set are
			// they read from the input up to the blank line.
			if (headerText.d() == 0)
			{
				headerText = ipw50v.a(reader.g(), ipw50q.o);
			}
			
			fields[MessageIndex][FieldHeaders] = headerText;
			
			this.n(MessageIndex);
			
			bodyOffsets[MessageIndex] = reader.f();
			// With no boundary the message is treated as one part whose body runs from the end of
			// the headers to the end of the input.
			if (boundary.d() == 0)
			{
				// length contains the proper length in this case
				bodyLengths[MessageIndex] = length - bodyOffsets[MessageIndex];
				
				partCount = 1;
				// Part 0 shares the message headers and length so that a single-part message can
				// be read through the same per-part accessors.
				fields[0][FieldHeaders] = fields[MessageIndex][FieldHeaders];
				bodyLengths[0] = bodyLengths[MessageIndex];
			}
			else
			{
				reader.b(ipw50bm.b(ipw50v.a(ipw50v.a("--"), boundary)));
				
				// The body doesn't include the initial boundary, so the boundary and the
				// two leading dashes are subtracted to get an approximate body size.
				reader.g();
				
				// Example: body starting at offset 200 with the reader at 260 after a 20-char
				// boundary gives a length of 260 - 200 - 22 = 38.
				bodyLengths[MessageIndex] = reader.f() - bodyOffsets[MessageIndex] - (boundary.d() + 2);
				
				ipw50v delimiter = ipw50v.a(ipw50v.a("--"), boundary);
				int delimiterLength = delimiter.d() + 2; // allows us to avoid recalculation in each iteration of the loop
				
				partCount = 0;
				// At most 100 parts are read, because slot 100 holds the message itself; any later
				// parts are left unparsed.
				while (partCount < MessageIndex)
				{
					reader.b(ipw50q.s);
					ipw50v line = reader.g();
					
					// A line that begins with "--" right after a delimiter marks the closing
					// boundary, so parsing stops there.
					if (line.g("--"))
					{
						break;
					}
					
					// We are guaranteed to have \r\n followed by our part starting at the second byte
					headerText = (line.g(ipw50v.a(ipw50q.o)) ? ipw50v.a(ipw50v.a(line.a(2)), ipw50q.o) : ipw50q.l);
					this.n(partCount);
					bodyOffsets[partCount] = reader.f(); // we know we are pointing at the front of the body since we just processed the header
					
					reader.b(ipw50bm.b(delimiter));
					// If the delimiter is never found, the part has no end, and the load fails
					// with error 282 instead of guessing a length.
					if (!reader.e())
					{
						throw new ipw50ax(282);
					}
					
					// we know we are pointing at the \r\n in front of our boundary string, so take off 2
					bodyLengths[partCount] = reader.f() - bodyOffsets[partCount] - delimiterLength;
					
					partCount = partCount + 1;
				}
			}
		}
		
		internal void d(ipw50v prefix)
		{
			boundaryPrefix = prefix;
		}
		
		/// <summary>
		/// Creates a boundary only when none is set. It is the prefix plus an encoded form of 5
		/// random bytes, so a boundary set by the caller is never replaced.
		/// </summary>
		internal void f()
		{
			// first generate a random MIME boundary
			if (boundary.d() == 0)
			{
				if (random == null)
				{
					random = new System.Random();
				}
				
				byte[] seed = new byte[5];
				random.NextBytes(seed);
				
				encoder.a(seed);
				encoder.g(1);
				
				try
				{
					encoder.f(4);
				}
				catch (ipw50ax)
				{
				}
				
				boundary = ipw50v.a(boundaryPrefix, ipw50bm.b(encoder.w()));
			}
		}
		
		private void SetNameAttribute(int index)
		{
			ipw50v name = fields[index][FieldName];
			fields[index][FieldContentTypeAttributes] = (name.d() > 0) ? ipw50v.a(ipw50v.a(ipw50v.a("name=\""), name), ipw50v.a("\"")) : ipw50q.l;
		}
		
		private void BuildDispositionAttributes(int index)
		{
			ipw50v name = fields[index][FieldName];
			ipw50v filename = fields[index][FieldFilename];
			
			// name and filename are separated by a semicolon
			ipw50g builder = new ipw50g();
			if (name.d() > 0)
			{
				builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("name=\""), name), ipw50v.a("\""))));
			}
			if (filename.d() > 0)
			{
				builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("; filename=\""), filename), ipw50v.a("\""))));
			}
			fields[index][FieldDispositionAttributes] = builder.h();
		}
		
		private void BuildHeaders(int index)
		{
			// First we need to construct the headers that will precede this body.
			ipw50g builder = new ipw50g();
			
			// First return the mime identifier
			if (index == MessageIndex)
			{
				builder.a(ipw50v.a(ipw50v.a(ipw50v.a("MIME-Version: 1.0 (produced by the IP*Works! MIME Component)"), ipw50q.o)));
			}
			
			// Now return the content id
			ipw50v contentId = fields[index][FieldContentId];
			if (contentId.d() > 0)
			{
				builder.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("Content-Id: "), contentId), 70))).a(ipw50v.a(ipw50q.o));
			}
			
			// Now we have to write out the content type
			ipw50v contentType = fields[index][FieldContentType];
			if (contentType.d() == 0)
			{
				// Without an explicit type the message becomes multipart/mixed when it has parts,
				// and everything else becomes text/plain.
				contentType = ipw50v.a(index == MessageIndex && partCount > 0 ? "multipart/mixed" : "text/plain");
			}
			
			ipw50v attributes = fields[index][FieldContentTypeAttributes];
			if (attributes.d() == 0)
			{
				// A multipart message with no attributes is given a boundary attribute, generating
				// the boundary first if needed.
				if (index == MessageIndex && partCount > 0)
				{
					f();
					attributes = ipw50v.a(ipw50v.a(ipw50v.a("boundary=\""), boundary), ipw50v.a("\""));
				}
				else
				{
					attributes = ipw50v.a("charset=\"iso-8859-1\"");
				}
			}
			// Header lines pass through base.y with a width of 70 before being added.
			builder.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Type: "), contentType), ipw50v.a(";\r\n\t")), attributes), 70)));
			builder.a(ipw50v.a(ipw50q.o));
			
			// Now create the content disposition
			ipw50v disposition = fields[index][FieldDisposition];
			if (disposition.d() > 0)
			{
				ipw50v dispositionAttributes = fields[index][FieldDispositionAttributes];
				if (dispositionAttributes.d() > 0)
				{
					disposition = ipw50v.a(ipw50v.a(disposition, ipw50v.a("; ")), dispositionAttributes);
				}
				builder.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("Content-Disposition: "), disposition), 70)));
				builder.a(ipw50v.a(ipw50q.o));
			}
			
			// Include the content-transfer-encoding
			ipw50v encoding = fields[index][FieldEncoding];
			if (encoding.d() > 0)
			{
				builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Transfer-Encoding: "), encoding), ipw50q.o)));
			}
			
			fields[index][FieldHeaders] = builder.h();
		}
		
		private void WritePart(j2cs.ipw50n output, int index)
		{
			// The output receives the encoded body data of the specified part
			encoder.abz = output;
			
			try
			{
				// Create the stream to read in the data
				j2cs.ipw50n input;
				if (fields[index][FieldFile].d() > 0)
				{
					try
					{
						input = new ipw50f(ipw50v.a(fields[index][FieldFile]));
					}
					catch (FileNotFoundException)
					{
						throw new ipw50ax(4);
					}
				}
				else
				{
					input = new ipw50c(bodyData[index]);
				}
				int size = m(index);
				// Share of the progress range for this part. totalSize starts at 1, which keeps
				// the division off zero when every part is empty.
				int share = ((int) ((size * 100) / totalSize));
				
				encoder.aby = new ipw50ah(input, size, progress, progress + share, this, ho);
				progress = progress + share;
				
				try
				{
					switch (w(index))
					{
						case EncodingQuotedPrintable:
							encoder.y();
							break;
						
						case EncodingBase64:
							encoder.d();
							break;
						
						default:
							int count;
							byte[] buffer = new byte[20000];
							while ((count = encoder.aby.a(buffer)) > 0)
							{
								encoder.abz.b(buffer, 0, count);
							}
							break;
					}
				}
				catch (IOException)
				{
					throw new ipw50ax(6);
				}
			}
			finally
			{
				// Make sure that we close the input
				if (encoder.aby != null)
				{
					try
					{
						encoder.aby.a();
					}
					catch (IOException)
					{
					}
				}
				encoder.aby = null;
				encoder.abz = null;
			}
		}
		
		private void WriteMessage(j2cs.ipw50n output)
		{
			// Writes every part of the message, separated by boundaries, to the output.
			this.BuildHeaders(MessageIndex);
			try
			{
				if (partCount > 0)
				{
					// First set up the first boundary followed by a CrLf and the headers
					byte[] delimiter = ipw50bm.b(ipw50v.a(ipw50v.a(ipw50q.o, ipw50v.a("--")), boundary));
					output.c(delimiter);
					
					// This is used internally for estimating how much of the data
					// has been processed.
					progress = 0;
					
					// Now write all the others
					totalSize = 1; // this is an estimate and a estimate alone.
					for (int part = 0; (part < partCount); part = part + 1)
					{
						totalSize = totalSize + m(part);
					}
					
					for (int part = 0; (part < partCount); part = part + 1)
					{
						// First the new line and the body part
						output.c(ipw50q.r); // the new line
						output.c(ipw50bm.b(fields[part][FieldHeaders])); // the headers
						output.c(ipw50q.r); // the new line
						
						this.WritePart(output, part);
						
						output.c(delimiter);
					}
					
					// After the last boundary the closing dashes and a line break follow
					output.c(ipw50bm.b(ipw50v.a(ipw50v.a("--"), ipw50q.o)));
				}
			}
			catch (IOException)
			{
				throw new ipw50ax(6);
			}
		}

		/// <summary>Loads/Saves the message to/from the source given by "int parseKind" which is an enumerated type. </summary>
		public void t(int action)
		{
			this.RunAction(action);
		}
		
		private void RunAction(int action)
		{
			// Actions are not reentrant; starting one while another runs fails with error 284.
			if (currentAction != ActionNone)
			{
				throw new ipw50ax(284);
			}
			
			j2cs.ipw50n input = null;
			j2cs.ipw50n output = null;
			
			try
			{
				currentAction = action;
				
				switch (action)
				{
					case ActionLoadFile:
						// The MessageFile or MessageText value lives in bodyData[100] and the
						// preset headers live in the message header field. Both are saved before
						// ResetFields clears them, and the source value is put back afterwards.
						savedMessage = bodyData[100];
						headerText = fields[100][FieldHeaders];
						ipw50v fileName = ipw50bm.c(savedMessage);
						
						input = new ipw50f(ipw50v.a(fileName));
						
						this.ResetFields();
						bodyData[100] = savedMessage;
						
						this.a(input, new ipw50t(ipw50v.a(fileName)).l());
						break;
					
					case ActionLoadText:
						savedMessage = bodyData[100];
						headerText = fields[100][FieldHeaders];
						
						input = new ipw50c(bodyData[100]);
						
						this.ResetFields();
						bodyData[100] = savedMessage;
						
						this.a(input, (long) savedMessage.Length);
						break;
					
					case ActionSaveFile:
						output = new ipw50l(ipw50v.a(ipw50bm.c(bodyData[100])));
						this.WriteMessage(output);
						break;
					
					case ActionSaveText:
						output = new ipw50k();
						
						this.WriteMessage(output);
						
						bodyData[100] = ((ipw50k) output).c();
						break;
					
					case ActionReset:
						this.ResetFields();
						break;
				}
			}
			catch (IOException)
			{
				throw new ipw50ax(4);
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.a();
					}
					catch (IOException)
					{
					}
				}
				if (output != null)
				{
					try
					{
						output.a();
					}
					catch (IOException)
					{
					}
				}
				// lastAction is set even when the action fails. The body getters use it to decide
				// whether to decode from the loaded source or to return stored data.
				lastAction = action;
				currentAction = ActionNone;
			}
		}
		
		public virtual void z(int value)
		{
			if (aw != null)
			{
				aw.a(value);
			}
		}

		private static ipw50v[] encodingNames = new ipw50v[]{ipw50v.a("7bit"), ipw50v.a("quoted-printable"), ipw50v.a("base64"), ipw50v.a("8bit"), ipw50v.a("binary")};

		private static Hashtable extensionTypes = ipw50ak.CreateExtensionTypes();
	}
}
