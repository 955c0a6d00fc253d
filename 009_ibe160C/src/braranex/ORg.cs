/*
 * Turns character input into a stream of interchange, functional group, transaction, loop and
 * segment events. Each event is forwarded to an optional owner, and an optional node tree can be
 * built from the same events. Input comes from a stream, a file or a string, and each character is
 * handed to the parser object. The handler methods set and clear a bit set of open envelopes
 * (openFlags) and move a cursor (buildNode) down and up the tree. Once a file or stream has been
 * parsed with a tree, path selection sets currentNode, and the query methods read from it. When no
 * tree is built, they fall back to the last segment seen.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Text;

namespace braranex {
	/// <summary>
	/// Shared state is guarded by a busy flag, so a second parse cannot start while one is running.
	/// Every event forwarder silently does nothing when no owner was supplied.
	/// </summary>
	internal sealed class ORg : ORs, ORE {

		//declarations
		private int buildMode;
		/// <summary>
		/// Only ResetState clears this count, so repeated calls to n keep adding to the total.
		/// </summary>
		private long charCount;
		/// <summary>
		/// Bit set of open envelopes: 1 interchange, 2 functional group, 4 transaction set. Start
		/// handlers set a bit and end handlers clear it. Na reports any bit still set, and the
		/// delimiter setters require bit 1.
		/// </summary>
		private int openFlags;
		/// <summary>
		/// When true, SelectXPath stores the resolved path from node.j() instead of the path
		/// exactly as the caller gave it.
		/// </summary>
		private bool resolveXPathOnSet;

		/// <summary>
		/// Set for the duration of n, P and z; CheckNotBusy throws 1100 while it is set.
		/// </summary>
		private bool	busy;
		private ONs   	parser;
		/// <summary>
		/// Last segment passed to any handler; query methods use it only when buildMode is 3 and no
		/// tree exists.
		/// </summary>
		private OWN  	currentSegment;
		/// <summary>
		/// Created lazily by the first interchange start, as a node of kind 6; while it is null,
		/// path selection throws 1013.
		/// </summary>
		private ORy   	domRoot;
		/// <summary>
		/// Node chosen by the last successful SelectXPath; when set, it has priority over
		/// currentSegment in every query.
		/// </summary>
		private ORy   	currentNode;
		/// <summary>
		/// Insertion cursor for tree building: start handlers move it down to the new node, and end
		/// handlers climb back up through Q().
		/// </summary>
		private ORy   	buildNode;

		/// <summary>
		/// Copied onto every returned element by Ng before the list is handed out.
		/// </summary>
		private bool useSchemaId;

		private dk encoding = new dk();
		private dk inputData = new dk();
		private dk inputFile = new dk();
		private dk xPath = new dk();
		/// <summary>
		/// Reused by Nh, so each call overwrites the text the previous call wrote.
		/// </summary>
		private dk buffer = new dk();

		private OWU nodeFactory = new OWU();

		private fs	inputStream = null;

		private ONL owner;

		/// <summary>
		/// Static list shared by all instances, returned by Ng when there is no segment to read.
		/// </summary>
		private static fL emptyElements = new fL();

		/// <summary>
		/// Only an ONL instance becomes the owner; a null or any other object leaves owner null, so
		/// all events are dropped.
		/// </summary>
		public ORg( object events, object parent ) : base( parent ) {
			if( !( events == null ) && events is ONL ) {
				owner = ( ONL )events;
			}

			parser = new ONs( this );
			parser.t( this );

			// ResetAll must run after the parser exists, because ResetState calls parser.Q().
			ResetAll();
			// Goes through the override below, so the parser receives the current c() value from
			// the start.
			this.iH( 0 );
		}

		private void ResetAll() {
			buildMode = 0;
			useSchemaId = false;
			inputStream = null;

			inputData.w();
			inputFile.w();

			encoding.d( "ASCII" );

			ResetState();
		}

		private void ResetState() {
			charCount = 0;
			resolveXPathOnSet = false;

			this.busy = false;
			openFlags = 0;
			currentSegment = null;
			currentNode = null;
			domRoot = null;
			this.buildNode = null;

			parser.Q();

			xPath.w();
		}

		/// <summary>
		/// Keeps the parser in step with the base class: every iH call passes the new c() result to
		/// parser.d.
		/// </summary>
		public override void iH( int value ) {
			base.iH( value );
			parser.d( c() );
		}

		public string F() {
			return encoding.h();
		}

		public void M( string value ) {
			encoding.d( value );
		}

		public int b() {
			return buildMode;
		}

		/// <summary>
		/// Out-of-range values fall back to 3. For example, Y(7) or Y(-1) both store 3, which turns
		/// off tree building.
		/// </summary>
		public void Y( int value ) {
			buildMode = value;
			if( !( buildMode >= 0 && buildMode <= 3 ) ) {
				buildMode = 3;
			}
		}

		public long d() {
			return charCount;
		}

		public string X() {
			return inputData.h();
		}

		public void b( string value ) {
			inputData.d( value );
		}

		public string j() {
			return inputFile.h();
		}

		public void k( string value ) {
			inputFile.d( value );
		}

		private bool GetResolveXPathOnSet() {
			return resolveXPathOnSet;
		}

		public void I( bool value ) {
			resolveXPathOnSet = value;
		}

		public string a() {
			return parser.X();
		}

		/// <summary>
		/// Climbs from currentNode through Q() to the nearest node of kind 5, the transaction node
		/// made in lB. The schema then writes that node's code into buffer. Returns "" when nothing
		/// is selected or no ancestor matches.
		/// </summary>
		public string Nh() {
			ORy node;
			OUx schema;

			if( currentNode != null ) {
				node = currentNode;
				schema = c();

				while( node != null ) {
					if( node.lx() == 5 ) {
						buffer.w();
						schema.NN( node.lO(), buffer );
						return buffer.h();
					}
					node = node.Q();
				}
			}

			return "";
		}

		/// <summary>
		/// Same priority order as NF, Nb and NX. With a tree being built but nothing selected, it
		/// returns the empty value rather than currentSegment.
		/// </summary>
		public string NY() {
			if( currentNode != null ) {
				return currentNode.lV();
			} else if( !IsBuildingDom() && currentSegment != null ) {
				return currentSegment.R();
			}

			return "";
		}

		public int NF() {
			OWN segment;

			if( currentNode != null ) {
				segment = currentNode.lO();
				if( segment != null ) {
					return segment.b();
				}
			} else if( !IsBuildingDom() && currentSegment != null ) {
				return currentSegment.b();
			}

			return 0;
		}

		public string Nb() {
			if( currentNode != null ) {
				return currentNode.ly();
			} else if( !IsBuildingDom() && currentSegment != null ) {
				return currentSegment.w();
			}

			return "";
		}

		/// <summary>
		/// Has no segment fallback, so it returns 0 unless a tree node is selected.
		/// </summary>
		public int Nd() {
			if( currentNode != null ) {
				return currentNode.ls();
			}

			return 0;
		}

		public int NX() {
			if( currentNode != null ) {
				return GetNodeType( currentNode );
			} else if( !IsBuildingDom() && currentSegment != null ) {
				return GetSegmentType( currentSegment );
			}

			return 0;
		}

		public string Nj() {
			return xPath.h();
		}

		/// <summary>
		/// Null, "" and "." leave the selection unchanged. Any other path that matches no node
		/// throws 1012, and a missing tree throws 1013 from SelectXPath.
		/// </summary>
		public void a( string path ) {
			if( path == null || path == "" || path == "." ) {
			} else {
				if( !( this.SelectXPath( path ) ) ) {
					throw new Mz( 1012, "Invalid XPath." );
				}
			}
		}

		/// <summary>
		/// The elements come from the selected node's segment, or from currentSegment when no tree
		/// is built. The shared empty list is used when neither exists.
		/// </summary>
		public fL Ng() {
			fL elements = null;
			int i;

			if( VW() != null ) {
				elements = VW().d();
			} else if( !IsBuildingDom() && currentSegment != null ) {
				elements = currentSegment.d();
			}

			if( elements == null ) {
				elements = emptyElements;
			}

			for( i = 0; i < elements.e(); i++ ) {
				( ( ORJ )elements.g( i ) ).e( useSchemaId );
			}

			return elements;
		}

		/// <summary>
		/// Leftover parser text, after trimming, fails first with 1014. Open envelopes are then
		/// reported innermost first. For example, openFlags 3 (interchange and group open) reports
		/// the open functional group.
		/// </summary>
		public void Na() {
			CheckNotBusy();
			dk pending = new dk();
			pending.d( parser.X().Trim() );

			if( pending.Q() > 0 ) {
				throw new Mz( 1014, "Document contains incomplete segments." );
			}

			if( ( openFlags & 4 ) != 0 ) {
				throw new Mz( 1015, "Document contains an open transaction set." );
			}

			if( ( openFlags & 2 ) != 0 ) {
				throw new Mz( 1015, "Document contains an open functional group." );
			}

			if( ( openFlags & 1 ) != 0 ) {
				throw new Mz( 1015, "Document contains an open interchange." );
			}
		}

		public void g( fs stream ) {
			inputStream = stream;
		}

		/// <summary>
		/// Source priority is a stream set through g, then a non-empty file name, then the
		/// inputData string. Only the file and stream paths reset state first.
		/// </summary>
		public void Vm() {
			if( inputStream != null ) {
				z( inputStream );
			} else if( inputFile.Q() > 0 ) {
				P( inputFile.h() );
			} else {
				n( inputData.h() );
			}
		}

		public void VN() {
			ResetAll();
		}

		/// <summary>
		/// Unlike a, this returns false instead of throwing when the path is empty, the tree is
		/// missing or nothing matches.
		/// </summary>
		public bool v( string path ) {
			if( path == null || path == "" || path == "." ) {
				return false;
			}

			if( domRoot == null ) {
				return false;
			}

			return this.SelectXPath( path );
		}

		public bool R( string path ) {
			return this.HasXPath( path );
		}

		/// <summary>
		/// Prints each top-level child of domRoot and its following siblings, reached through h().
		/// Returns empty text when there is no tree.
		/// </summary>
		public string VV() {
			ORy node;

			ceo.w();
			if( domRoot != null ) {
				node = domRoot.lC();
				while( node != null ) {
					PrintNode( node, ceo, 0 );
					node = node.h();
				}
			}
			return ceo.h();
		}

		/// <summary>
		/// When o() is true, the option is read and its current value is returned as text.
		/// Otherwise the value is written and "" is returned. ConvertToXML and HasXPath return
		/// results on the write path, and any unknown name is passed to the base class.
		/// </summary>
		protected internal override string BA( My option ) {
			if( option.k( "Encoding" ) ) {
				if( option.o() ) {
					return F();
				} else {
					M( option.g() );
				}
			} else if( option.k( "CrossFieldValidationEnabled" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetCrossFieldValidation() );
				} else {
					this.EO( option.e() );
				}
			} else if( option.k( "ResolveXPathOnSet" ) ) {
				if( option.o() ) {
					return ( string.Empty + this.GetResolveXPathOnSet() );
				} else {
					I( option.e() );
				}
			} else if( option.k( "ElementDelimiter" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetElementDelimiter() );
				} else {
					// Each delimiter setter throws 1100 unless an interchange is currently open.
					this.SetElementDelimiter( Cl( option ) );
				}
			} else if( option.k( "SegmentDelimiter" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetSegmentDelimiter() );
				} else {
					this.SetSegmentDelimiter( Cl( option ) );
				}
			} else if( option.k( "ComponentDelimiter" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetComponentDelimiter() );
				} else {
					this.SetComponentDelimiter( Cl( option ) );
				}
			} else if( option.k( "ReleaseChar" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetReleaseChar() );
				} else {
					this.SetReleaseChar( Cl( option ) );
				}
			} else if( option.k( "ConvertToXML" ) ) {
				if( option.o() ) {
					return "";
				}else {
					return this.ConvertToXml( option.v() );
				}
			} else if( option.k( "HasXPath" ) && !option.o() ) {
				return ( string.Empty + this.HasXPath( option.g() ) );
			} else if( ( option.k( "PrintXElements" ) || option.k( "PrintXML" ) ) && option.o() ) {
				return VV();
			} else if( option.k( "AllowShortISA" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetAllowShortIsa() );
				} else {
					EY( option.e() );
				}
			} else if( option.k( "AllowTrailingSeparator" ) ) {
				if( option.o() ) {
					return ( string.Empty + GetAllowTrailingSeparator() );
				} else {
					this.EU( option.e() );
				}
			} else if( option.k( "UseSchemaId" ) ) {
				if( option.o() ) {
					return ( string.Empty + useSchemaId );
				} else {
					useSchemaId = option.e();
				}
			} else {
				return base.BA( option );
			}

			return "";
		}

		/// <summary>
		/// Does not reset state, does not call parser.v() and does not select "/". The data is
		/// appended to whatever the parser already holds.
		/// </summary>
		protected internal void n( string data ) {
			CheckNotBusy();
			this.busy = true;
			try {
				for( int length = data.Length, i = 0; i < length; i++ ) {
					parser.M( data[ i ] );
					charCount++;
				}
			} finally {
				this.busy = false;
			}
		}

		/// <summary>
		/// Reads the file in 10000-character chunks and calls Qs() after each chunk. After the last
		/// chunk, parser.v() runs, and when a tree is built the root path "/" is selected.
		/// </summary>
		protected internal void P( string fileName ) {
			fs stream = null;
			TextReader reader = null;
			char[] chars;
			int count;
			int i;

			chars = new char[10000];
			CheckNotBusy();
			ResetState();
			this.busy = true;

			try {
				try {
					stream = new xf( fileName );
					reader = At.j( stream, encoding.h() );
					while( ( count = reader.Read( chars, 0, 10000 ) ) > 0 ) {

						for( i = 0; i < count; i++ ) {
							charCount++;
							parser.M( chars[ i ] );
						}

						Qs();
					}
					parser.v();

					if( IsBuildingDom() ) {
						// If no interchange start created domRoot, this selection throws 1013. It
						// is not caught here, because only IOException is caught.
						a( "/" );
					}
				} catch( IOException ioe ) {
					// Only IOException is wrapped, as code 303; other exceptions propagate
					// unchanged.
					throw new Mz( ioe, 303, ( "Could not parse EDI file: " + Mz.M( ioe ) ) );
				}
			} finally {
				this.busy = false;

				if( reader != null ) {
					// Any failure while closing the reader is ignored, so it cannot hide an
					// exception raised during parsing.
					try {
						reader.Close();
					} catch( IOException ) {
					}
				}
			}
		}

		/// <summary>
		/// Same flow as P, but the caller's stream is decoded using the encoding field, which
		/// defaults to "ASCII". The reader is not closed here.
		/// </summary>
		public void z( fs stream ) {
			StreamReader reader = null;
			char[] chars;
			int count;
			int i;

			CheckNotBusy();
			ResetState();
			this.busy = true;

			try {
				try {
					// An unknown encoding name throws ArgumentException from Encoding.GetEncoding,
					// which the IOException handler does not wrap.
					reader = new StreamReader( stream, Encoding.GetEncoding( encoding.h() ) );
					chars = new char[10000];
					while( ( count = reader.Read( chars, 0, chars.Length ) ) > 0 ) {
						for( i = 0; i < count; i++ ) {
							charCount++;
							parser.M( chars[ i ] );
						}
						Qs();
					}
					parser.v();

					if( IsBuildingDom() ) {
						a( "/" );
					}
				} catch( IOException ioe ) {
					throw new Mz( ioe, 303, Mz.M( ioe ) );
				}
			} finally {
				this.busy = false;
			}
		}

		/// <summary>
		/// Every delimiter getter fills a fresh OUg through v(delimiters) and reads one field from
		/// it.
		/// </summary>
		private char GetComponentDelimiter() {
			OUg delimiters = new OUg();
			this.v( delimiters );
			return delimiters.b();
		}

		/// <summary>
		/// Reads the full delimiter set, changes one field, then writes the whole set back through
		/// S.
		/// </summary>
		private void SetComponentDelimiter( char value ) {
			if( ( openFlags & 1 ) == 0 ) throw new Mz( 1100, "Cannot change delimiter before the 'StartInterchange' event is fired." );
			OUg delimiters = new OUg();
			this.v( delimiters );
			delimiters.X( value );
			S( delimiters );
		}

		private char GetElementDelimiter() {
			OUg delimiters = new OUg();
			this.v( delimiters );
			return delimiters.k();
		}

		private void SetElementDelimiter( char value ) {
			if( ( openFlags & 1 ) == 0 ) throw new Mz( 1100, "Cannot change delimiter before the 'StartInterchange' event is fired." );
			OUg delimiters = new OUg();
			this.v( delimiters );
			delimiters.Y( value );
			S( delimiters );
		}

		private char GetSegmentDelimiter() {
			OUg delimiters = new OUg();
			this.v( delimiters );
			return delimiters.I();
		}

		private void SetSegmentDelimiter( char value ) {
			if( ( openFlags & 1 ) == 0 ) throw new Mz( 1100, "Cannot change delimiter before the 'StartInterchange' event is fired." );
			OUg delimiters = new OUg();
			this.v( delimiters );
			delimiters.R( value );
			S( delimiters );
		}

		private char GetReleaseChar() {
			OUg delimiters = new OUg();
			this.v( delimiters );
			return delimiters.M();
		}

		private void SetReleaseChar( char value ) {
			if( ( openFlags & 1 ) == 0 ) throw new Mz( 1100, "Cannot change delimiter before the 'StartInterchange' event is fired." );
			OUg delimiters = new OUg();
			this.v( delimiters );
			delimiters.v( value );
			S( delimiters );
		}

		/// <summary>
		/// Tree node first; currentSegment is used only in buildMode 3; otherwise null.
		/// </summary>
		protected internal OWN VW() {
			if( currentNode != null ) {
				return currentNode.lO();
			} else if( !IsBuildingDom() && currentSegment != null ) {
				return currentSegment;
			}

			return null;
		}

		private bool GetCrossFieldValidation() {
			return parser.o();
		}

		protected internal void EO( bool value ) {
			parser.v( value );
		}

		private bool GetAllowTrailingSeparator() {
			return parser.k();
		}

		protected internal void EU( bool value ) {
			parser.Q( value );
		}

		private bool GetAllowShortIsa() {
			return parser.n();
		}

		protected internal void EY( bool value ) {
			parser.o( value );
		}

		/// <summary>
		/// On a match, this sets currentNode, calls I() on the node's segment and records the path.
		/// When nothing matches, the selection and xPath are left unchanged.
		/// </summary>
		private bool SelectXPath( string path ) {
			ORy node;
			OWN segment;

			if( OUy.d( path ) || path.Equals( "." ) ) {
				return false;
			} else if( domRoot == null ) {
				throw new Mz( 1013, "DOM tree unavailable (set BuildDOM and reparse)." );
			}

			node = this.FindNode( path );
			if( node != null ) {
				currentNode = node;
				segment = currentNode.lO();
				if( segment != null ) {
					segment.I();
				}

				xPath.d( path );
				if( resolveXPathOnSet ) {
					xPath.d( node.j() );
				}
			}

			return node != null;
		}

		private bool HasXPath( string path ) {
			if( path == null || path.Length == 0 || path.Equals( "." ) ) {
				return false;
			} else if( domRoot == null ) {
				throw new Mz( 1013, "DOM tree unavailable (set BuildDOM and reparse)." );
			}

			return ( this.FindNode( path ) != null );
		}

		/// <summary>
		/// Insert mode for group and transaction nodes: buildMode 2 gives 1; modes 0, 1 and 3 give
		/// 0.
		/// </summary>
		private int GroupInsertMode() {
			switch( b() ) {
				case 0:
				case 1: {
						return 0;
					}
				case 2: {
						return 1;
					}
				default: {
						return 0;
					}
			}
		}

		/// <summary>
		/// Insert mode for interchange nodes: modes 1 and 2 give 1. For example, mode 1 inserts
		/// interchanges with 1 but groups with 0.
		/// </summary>
		private int InterchangeInsertMode() {
			switch( b() ) {
				case 0: {
						return 0;
					}
				case 1:
				case 2: {
						return 1;
					}
				default: {
						return 0;
					}
			}
		}

		private bool IsBuildingDom() {
			return ( b() != 3 );
		}

		/// <summary>
		/// Climbs from buildNode until it reaches a node of kind 3. If none is found, buildNode
		/// ends up null. This also passes any unclosed loop nodes on the way up.
		/// </summary>
		private void SeekInterchangeNode() {
			while( this.buildNode != null ) {
				if( this.buildNode.lx() == 3 ) {
					return;
				}
				this.buildNode = this.buildNode.Q();
			}
		}

		private void SeekTransactionNode() {
			while( this.buildNode != null ) {
				if( this.buildNode.lx() == 5 ) {
					return;
				}
				this.buildNode = this.buildNode.Q();
			}
		}

		private void SeekGroupNode() {
			while( this.buildNode != null ) {
				if( this.buildNode.lx() == 4 ) {
					return;
				}
				this.buildNode = this.buildNode.Q();
			}
		}

		/// <summary>
		/// Reads the trailer's first element to produce the count passed to the end-of-group and
		/// end-of-transaction events.
		/// </summary>
		private int GetControlCount( OWN segment ) {
			ORJ element;

			element = segment.u( 0 );
			return OUy.k( element.Q() );
		}

		/// <summary>
		/// A leading "/" makes the path absolute and prefixes it with "root". For example, "/a/b"
		/// becomes "root/a/b" and the search starts at domRoot. A relative "a/b" starts at
		/// currentNode, or at domRoot when nothing is selected.
		/// </summary>
		private ORy FindNode( string path ) {
			bool absolute = false;
			dk rooted;
			ORy node;
			dN steps;

			dk fullPath = new dk();
			fullPath.d( path );
			
			if( fullPath.S( "/" ) ) {
				absolute = true;

				rooted = new dk();
				rooted.d( "root" );
				rooted.P( fullPath.h() );
				fullPath.ee( rooted );
			}

			node = null;
			if( absolute || currentNode == null ) {
				node = domRoot;
			} else {
				node = currentNode;
			}

			steps = new dN( fullPath.h(), "/" );
			if( steps.I() && node != null ) {
				node = node.g( steps, absolute );
			}

			return node;
		}

		private void CheckNotBusy() {
			if( this.busy ) {
				throw new Mz( 1100, "Component is busy." );
			}
		}

		/// <summary>
		/// Maps the node kinds used by the handlers to query types: segment 1 to 7, interchange 3
		/// to 1, group 4 to 2, transaction 5 to 3, loop 2 to 8. The root (6) and any other kind
		/// give 0.
		/// </summary>
		private int GetNodeType( ORy node ) {
			if( node.lx() == 1 ) {
				return 7;
			} else if( node.lx() == 3 ) {
				return 1;
			} else if( node.lx() == 4 ) {
				return 2;
			} else if( node.lx() == 5 ) {
				return 3;
			} else if( node.lx() == 2 ) {
				return 8;
			}

			return 0;
		}

		/// <summary>
		/// Used only when no tree is built. The schema tests are tried in order and the first match
		/// wins; no schema or no match gives 7.
		/// </summary>
		private int GetSegmentType( OWN segment ) {
			string tag;
			OUx schema;

			tag = segment.w();
			schema = c();

			if( schema == null ) return 7;
			if( schema.b( tag ) ) {
				return 4;
			} else if( schema.d( tag ) ) {
				return 11;
			} else if( schema.d( tag ) ) {
				return 5;
			} else if( schema.v( tag ) ) {
				return 10;
			} else if( schema.j( tag ) ) {
				return 6;
			} else if( schema.I( tag ) ) {
				return 9;
			}

			return 7;
		}

		/// <summary>
		/// Uses a separate ORi built from base.d() and the given data. base.a() values 0 and 1 set
		/// its n and g flags before P() runs; other values leave them as they are.
		/// </summary>
		private string ConvertToXml( string data ) {
			ORi converter;

			converter = new ORi(null, new Object());
			converter.iD( base.d() );
			converter.S(data);

			if( base.a() == 0 ) {
				converter.n( 1 );
				converter.g( 0 );
			} else if( base.a() == 1 ) {
				converter.n( 0 );
				converter.g( 0 );
			}

			converter.P();

			return converter.h();
		}

		/// <summary>
		/// Indents two spaces per depth level, writes a tag attribute only when ly() is non-empty,
		/// and writes one name="value" pair per element. Nodes with no children close themselves;
		/// every line ends in CRLF.
		/// </summary>
		private void PrintNode( ORy node, dk output, int depth ) {
			OWN segment;
			ORJ element;
			ORy child;
			dk indent = new dk();
			int i;

			for( i = 0; i < depth; i++ ) {
				indent.P( "  " );
			}
			output.P( indent.h() );
			output.P( "<" );
			output.P( node.lV() );
			if( !OUy.d( node.ly() ) ) {
				output.P( " tag=\x22" );
				output.P( node.ly() );
				output.P( "\x22" );
			}

			segment = node.lO();
			if( segment != null ) {
				for( i = 0; i < segment.X(); i++ ) {
					element = segment.u( i );
					output.P( " " );
					output.P( element.a() );
					output.P( "=\x22" );
					output.P( element.n() );
					output.P( "\x22" );
				}
			}
			child = node.lC();
			if( child == null ) {
				output.P( "/>\r\n" );

			} else {
				output.P( ">\r\n" );
				while( child != null ) {
					PrintNode( child, output, depth + 1 );
					child = child.h();
				}
				output.P( indent.h() );
				output.P( "</" );
				output.P( node.lV() );
				output.P( ">\r\n" );
			}
		}

		/// <summary>
		/// Each interchange node is inserted under the single root with InterchangeInsertMode and
		/// becomes the cursor. Any exception while reading the control number is ignored, and the
		/// event still fires.
		/// </summary>
		public void @if( OWN segment ) {
			OUx schema;
			dk controlNumber;

			currentSegment = segment;
			openFlags |= 1;

			if( IsBuildingDom() ) {
				this.buildNode = nodeFactory.L( 3, segment );
				if( domRoot == null ) {
					domRoot = nodeFactory.d( 6 );
				}
				domRoot.NB( this.buildNode, InterchangeInsertMode() );
			}

			controlNumber = new dk();
			schema = c();
			try {
				schema.Nq( segment, controlNumber );
			} catch( Exception ) {
			}

			R( segment.w(), controlNumber.h(), parser.X() );
		}

		/// <summary>
		/// Climbs to the interchange node, then moves one level above it, back to the root.
		/// </summary>
		public void ip( OWN segment ) {
			OUx schema;

			currentSegment = segment;
			openFlags &= ~1;

			if( IsBuildingDom() ) {
				SeekInterchangeNode();
				this.buildNode = this.buildNode.Q();
			}

			schema = c();
			v( segment.w(), schema.lW( segment ), parser.X() );
		}

		/// <summary>
		/// The group node is added under the cursor and becomes the new cursor.
		/// </summary>
		public void iZ( OWN segment ) {
			OUx schema;
			dk controlNumber;
			ORy groupNode = null;

			currentSegment = segment;
			openFlags |= 2;

			if( IsBuildingDom() ) {
				groupNode = nodeFactory.L( 4, segment );
				this.buildNode.NB( groupNode, GroupInsertMode() );
				this.buildNode = groupNode;
			}


			controlNumber = new dk();
			schema = c();

			try {
				schema.Nm( segment, controlNumber );
			} catch( Mz ex ) {
				// A code 1011 failure is reported as a warning, with field position segment.X() +
				// 1, and parsing continues. Any other code is rethrown.
				if( ex.h() == 1011 ) {
					this.A( 10, Mz.M( ex ), segment.b(), segment.w(), "024", "8", "1", segment.X() + 1 );
				} else {
					throw ex;
				}
			}

			a( segment.w(), controlNumber.h(), parser.X() );
		}

		public void lA( OWN segment ) {
			OUx schema;

			currentSegment = segment;
			openFlags &= ~2;

			if( IsBuildingDom() ) {
				SeekGroupNode();
				this.buildNode = this.buildNode.Q();
			}

			schema = c();
			c( segment.w(), schema.lW( segment ), GetControlCount( segment ), parser.X() );
		}

		/// <summary>
		/// Unlike the interchange and group handlers, exceptions from NT and NN are not caught
		/// here.
		/// </summary>
		public void lB( OWN segment ) {
			OUx schema;
			dk controlNumber;
			dk code;

			ORy transactionNode = null;

			currentSegment = segment;
			openFlags |= 4;

			if( IsBuildingDom() ) {
				transactionNode = nodeFactory.L( 5, segment );
				this.buildNode.NB( transactionNode, GroupInsertMode() );
				this.buildNode = transactionNode;
			}

			controlNumber = new dk();
			code = new dk();
			schema = c();
			schema.NT( segment, controlNumber );
			schema.NN( segment, code );

			j( segment.w(), controlNumber.h(), code.h(), parser.X() );
		}

		public void lN( OWN segment ) {
			OUx schema;

			currentSegment = segment;
			openFlags &= ~4;

			if( IsBuildingDom() ) {
				SeekTransactionNode();
				this.buildNode = this.buildNode.Q();
			}

			schema = c();
			e( segment.w(), schema.lW( segment ), GetControlCount( segment ), parser.X() );
		}

		/// <summary>
		/// Every loop start must be matched by one lJ() call, because each one moves the cursor
		/// down exactly one level.
		/// </summary>
		public void lq( string loopName ) {
			if( IsBuildingDom() ) {
				ORy loopNode = null;
				loopNode = nodeFactory.b( 2, loopName );
				this.buildNode.lJ( loopNode );
				this.buildNode = loopNode;
			}

			El( loopName );
		}

		public void lJ() {
			if( IsBuildingDom() ) {
				this.buildNode = this.buildNode.Q();
			}

			VX();
		}

		/// <summary>
		/// Segment nodes are added as leaves, so the cursor stays on the enclosing loop,
		/// transaction or group.
		/// </summary>
		public void lm( OWN segment ) {
			currentSegment = segment;

			if( IsBuildingDom() ) {
				ORy segmentNode = null;
				segmentNode = nodeFactory.L( 1, segment );
				this.buildNode.lJ( segmentNode );
			}

			P( segment.w(), segment.R(), segment.Q(), parser.X() );
		}

		public void lT( string value ) {
		}

		public void li( OWN segment ) {
		}

		/// <summary>
		/// When no definition is found, the owner is asked to resolve the schema with base.F(), and
		/// the lookup is repeated. The second result is passed to the parser as it is.
		/// </summary>
		public void NA( OUx schema, string name ) {
			OdU definition;
			
			definition = F(name);
			if( definition == null ) {
				NA( name, base.F() );
				definition = F( name );
			}

			parser.S( definition );
		}

		override public void FireError( int code, string description ) {
			if( owner != null ) {
				owner.FireError( code, description );
			}
		}

		public void NA( string name, string version ) {
			if( owner != null ) {
				owner.FireResolveSchema( name, version );
			}
		}

		/// <summary>
		/// Forwards warnings unchanged, including A's call from iZ.
		/// </summary>
		override public void B( int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string fieldErrorCode, int fieldPosition ) {
			if( owner != null ) {
				owner.FireWarning( code, message, segmentNumber, segmentTag, technicalErrorCode, segmentErrorCode, fieldErrorCode, fieldPosition );
			}
		}

		public void R( string tag, string controlNumber, string fullSegment ) {
			if( owner != null ) {
				owner.FireStartInterchange( tag, controlNumber, fullSegment );
			}
		}

		public void a( string tag, string controlNumber, string fullSegment ) {
			if( owner != null ) {
				owner.FireStartFunctionalGroup( tag, controlNumber, fullSegment );
			}
		}

		public void j( string tag, string controlNumber, string code, string fullSegment ) {
			if( owner != null ) {
				owner.FireStartTransaction( tag, controlNumber, code, fullSegment );
			}
		}

		public void El( string loopName ) {
			if( owner != null ) {
				owner.FireStartLoop( loopName );
			}
		}

		public void VX() {
			if( owner != null ) {
				owner.FireEndLoop();
			}
		}

		public void e( string tag, string controlNumber, int count, string fullSegment ) {
			if( owner != null ) {
				owner.FireEndTransaction( tag, controlNumber, count, fullSegment );
			}
		}

		public void c( string tag, string controlNumber, int count, string fullSegment ) {
			if( owner != null ) {
				owner.FireEndFunctionalGroup( tag, controlNumber, count, fullSegment );
			}
		}

		public void v( string tag, string controlNumber, string fullSegment ) {
			if( owner != null ) {
				owner.FireEndInterchange( tag, controlNumber, fullSegment );
			}
		}

		public void P( string tag, string name, string path, string fullSegment ) {
			if( owner != null ) {
				owner.FireSegment( tag, name, path, fullSegment );
			}
		}

	}


}
