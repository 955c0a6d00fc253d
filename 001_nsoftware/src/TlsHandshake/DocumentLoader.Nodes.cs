/*
 * Turns parser positions in a shared character buffer into text, element, attribute, namespace and
 * declaration events, and optionally into a node tree, then answers path queries against that
 * tree. The scanning routines mark ranges of InputBuffer with paired indices (nameStart/nameEnd2
 * for pending text, nameStart2/nameEnd for names, entityStart/entityEnd for entities). The
 * Process, Commit, Open and Close methods consume those ranges and advance discardCount so
 * CompactBuffer can drop consumed characters and shift every index. In buildTree mode,
 * CommitElementName pushes onto Elements, namespaceScope and namespaceFrames, and CloseElement
 * pops them, so start and end calls must pair in document order.
 */
using System;
using System.Text;
using Common;
using System.Collections;
using System.Collections.Generic;
namespace TlsHandshake{
	internal partial class DocumentLoader : LicenseChecker{
		
		public virtual void ResetParser() { 
    // When no text range is pending and depth is 8, 0 or ScriptTagLength, the range end is moved
    // to the current position so the characters from nameStart onward are flushed as text before
    // the state is cleared.
    if ( nameStart >= nameEnd2 ) { 
      if ( depth == 8 || depth == 0 
          || depth == ScriptTagLength ) { 
        nameEnd2 = position ; 
      } 
    } 
    FlushPending( 0 ) ; 
    ResetState() ; 
    
		// Clears the query cache and path so a SelectNode call after a reset cannot return a node
		// from the previous document.
		currentXPath = "" ; 
		
    lastText = "" ; 
    lastNode = null ; 
    SetSource( null ) ;
    inElement = false ; 
		
		isClosed = false ; 
  }

		internal void FinishDocument(bool e) { 
      // Same prelude as ResetParser, but FlushPending(2) then splits trailing characters off the
      // last text run instead of flushing it whole.
      markerPosition = position ; 
      if ( nameStart >= nameEnd2 ) { 
        if ( depth == 8 || depth == 0 
            || depth == ScriptTagLength ) { 
          nameEnd2 = position ; 
        } 
      } 
      FlushPending( 2 ) ; 
      // The checks run in this order, so an unclosed element is reported before a bad depth state;
      // e asks for a tree to exist when buildDom is set.
      if ( buildTree && Elements.Count > 0 ) { 
        throw new MailException( ErrorNamespaceMissing , "Document contains unbalanced elements." ) ;
      }
      if ( buildDom ) { 
        
        if ( e && CurrentNode == null ) { 
          throw new MailException( DomUnavailableErrorCode ,
                      "DOM tree unavailable: no XML markup was found in input text." ) ;
        } 
      } 
      
      if ( depth != 0 && depth != 8 ) { 
        throw new MailException( ErrorAttributeMissing , "Invalid end state for parser." ) ;
      }
      
			if ( buildTree && ! inElement ) { 
				throw new MailException( ErrorAttributeMissing , "no XML markup was found in input text." ) ;
			} 
      
      inElement = false ; 
    } 
		
		public string GetNodeRawValue() { 
			// The raw span runs from nodeIndex to lineStart; CloseElement sets lineStart to the
			// position reached when the element closes.
			if ( CurrentNode == null || ! collectText ) { 
				return "" ; 
			} 
			
			return SliceBuffer( CurrentNode . nodeIndex , CurrentNode . lineStart ) ; 
		} 
		
		public string GetNodeTailValue() { 
			if ( CurrentNode == null || ! collectText ) { 
				return "" ; 
			} 
			
			// For a self-closing element CloseElement sets lineEnd equal to nodeLevel, so this
			// returns an empty string for it.
			return SliceBuffer( CurrentNode . nodeLevel , CurrentNode . lineEnd ) ; 
		} 
		
		/// <summary>
		/// o is an exclusive end index into the current InputBuffer; o less than e makes
		/// StringBuilder.ToString throw.
		/// </summary>
		public string SliceBuffer(int e, int o) { 
			
			return InputBuffer.ToString(e,o-e);
		} 
		
		public string GetNodeName() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			// Returns GetQualifiedName of the current node; each accessor below returns "" (or 0)
			// when no node is selected.
			return CurrentNode .GetQualifiedName( ) ; 
		} 
		
		public string GetNodeValue() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetName5( ) ; 
		} 
		
		public string GetNodeQualifiedName() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetLocalName( ) ; 
		} 
		
		public string GetNodeLocalName() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetValue( ) ; 
		} 
		
		public string GetParentValue() { 
			if ( CurrentNode == null || CurrentNode .GetParent( ) == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetParent( ) .GetName5( ) ; 
		} 
		
		public int GetNodeDepth() { 
			if ( CurrentNode == null ) { 
				return 0 ; 
			} 
			
			// Returns the node's CountChildren result.
			return CurrentNode .CountChildren( ) ; 
		} 
		
		public string GetNodeNamespace() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetUri( ) ; 
		} 
		
		public string GetNodeInnerText() { 
			if ( CurrentNode == null ) { 
				return "" ; 
			} 
			
			return CurrentNode .GetContent( ) ; 
		} 
		
		public string GetCurrentXPath() { 
			return currentXPath ; 
		} 
		
		public bool HasXPathMatch(string e) { 
			// Null, empty and "." select nothing; with no tree this returns false, whereas
			// TrySelectXPath throws in that case.
			if ( e == null || e . Equals( "" ) || e . Equals( "." ) ) { 
				return false ; 
			} 
			if ( FindFirstElement( ) == null ) { 
				return false ; 
			} 
			return SelectNode( e ) != null ; 
		} 
		
		public XmlNode GetCurrentNode() { 
			return CurrentNode ; 
		} 
		
		public XmlNode SelectNode(string e) { 
			
			// Only absolute paths are cached, since a relative path's result depends on
			// CurrentNode; the key is the full text including the leading slash, so calling "/a/b"
			// twice evaluates it once.
			if ( e . Equals( lastText ) && lastText . StartsWith( "/" , StringComparison.Ordinal) ) { 
				return lastNode ; 
			} 
			
			lastText = e ; 
			
			bool o = false ; 
			
			// A leading slash makes the path absolute: it is stripped and evaluation starts at the
			// first element rather than the current node.
			if ( e . StartsWith( "/" , StringComparison.Ordinal) ) { 
				o = true ; 
				e = StringUtil.SubstringFrom( e , 1 ) ; 
			} 
			
			XmlNode @as = null ; 
			
			// A relative path with no current node also starts at the first element.
			if ( o || CurrentNode == null ) { 
				@as = FindFirstElement ( ) ; 
			} 
			else { 
				@as = CurrentNode ; 
			} 
			
			// Empty segments are skipped, so "a//b" yields the tokens "a" and "b"; a path of just
			// "/" has no tokens and returns the first element itself.
			DottedNameTokenizer by = new DottedNameTokenizer( e , "/" ) ; 
			by . SetSkipEmpty ( true ) ; 
			if ( by . HasMoreTokens ( ) && @as != null ) { 
				@as = @as . EvaluatePath ( by , o , namespaceAware , buildNodes , isSelfClosing ) ; 
			} 
			lastNode = @as ; 
			return @as ; 
		} 
		
		public virtual void ValidateXPath(string e) { 
			if ( e == null || e . Equals( "" ) || e . Equals( "." ) ) { 
				return ; 
			} 
			if ( ! TrySelectXPath( e ) ) { 
				throw new MailException( ErrorUnknownNamespace , "Invalid XPath." ) ; 
			} 
		} 
		
		public bool TrySelectXPath(string e) { 
			if ( e == null || e . Equals( "" ) || e . Equals( "." ) ) { 
				return false ; 
			} 
			if ( FindFirstElement() == null ) { 
				throw new MailException( DomUnavailableErrorCode , "DOM tree unavailable (set BuildDOM to " + 
						"true and reparse)." ) ;
			} 
			// On a miss CurrentNode, Attributes and currentXPath are left as they were and false
			// is returned.
			XmlNode o = SelectNode( e ) ; 
			if ( o != null ) { 
				CurrentNode = o ; 
				Attributes = CurrentNode . attributes ; 
				Attributes2 = CurrentNode . namespaces ; 
				// With expandEntities set, the recorded path is the node's own GetPath result
				// instead of the text the caller passed.
				if ( expandEntities ) { 
					e = o . GetPath( ) ; 
				} 
				currentXPath = e ; 
			} 
			return o != null ; 
		} 
		
		public void ReplaceNodeValue(string e) { 
			if ( CurrentNode != null ) { 
				CurrentNode . SetContent( e ) ; 
			} 
		} 
		
		public void TryEvaluateXPathInto(string e, string o, TextBuffer @as) { 
      try { 
        // The buffer is cleared first so it stays empty on a miss or on any exception, all of
        // which are swallowed.
        @as . Clear( ) ; 
        if ( HasXPathMatch( e ) ) { 
          // HasXPathMatch and ValidateXPath both call SelectNode; for an absolute path the second
          // call is served from the lastText cache.
          ValidateXPath( e ) ; 
          @as . Append( GetAttributeValueByName( o ) ) ; 
        } 
      } catch ( Exception ) { 
      } 
    } 
		
		public void TryWriteNodeInto(string e, TextBuffer o) { 
      try { 
        o . Clear( ) ; 
        if ( HasXPathMatch( e ) ) { 
          ValidateXPath( e ) ; 
          o . Append( GetNodeInnerText( ) ) ; 
        } 
      } catch ( Exception ) { 
      } 
    } 
		
		protected internal bool IsNameStartChar(char e) { 
			// The three bits 1, 2 and 4 are independent flags in one charTable entry indexed by
			// the character's code.
			return ( charTable[ e ] & 1 ) != 0 ; 
		} 
		
		protected internal bool IsWhitespaceChar(char e) { 
			return ( charTable[ e ] & 4 ) != 0 ; 
		} 
		
		protected internal bool IsSpecialChar(char e) { 
			return ( charTable[ e ] & 2 ) != 0 ; 
		} 
		
		private bool IsFragmentAllowed() { 
			// Fragments are allowed when tree checking is off or dangling text is explicitly
			// permitted.
			return ! buildTree || allowDanglingText ; 
		} 
		
		private void AppendText(string e) { 
			// Empty text is ignored; otherwise the pending text range is marked consumed by moving
			// nameStart to nameEnd2.
			if ( e . Length <= 0 ) { 
				return ; 
			} 
			TraceDeclaration( e ) ; 
			if ( buildDom && CurrentNode != null ) { 
				CurrentNode . AppendContent( e ) ; 
			} 
			discardCount = markerPosition ; 
			nameStart = nameEnd2 ; 
		} 
    
    private void FlushPending(int e) { 
      // An empty range flushes nothing; nameStart still moves to position unless markup is kept
      // and depth is 8.
      if ( nameStart >= nameEnd2 ) { 
        if ( ignoreMarkup || depth != 8 ) {
					nameStart = position;
				}
				return ;
			}
			string o ;
			int @as ;
			switch (e) {
			case 0:
				// Mode 0 sends the whole pending range as declaration text and appends it to the
				// current node.
				o = GetNameText( );
				TraceDeclaration(o);if (buildDom && CurrentNode!=null) {
					CurrentNode.AppendContent(o);
				}
				break;
			case 1:
				// Mode 1 sends the whole range to TraceText only.
				TraceText(GetNameText( ));
				break;
			case 2:
				// Mode 2 walks back over trailing characters whose charTable entry has bit 1 set
				// (skipped when ignoreMarkup is on); the part before goes out as node text and the
				// trailing run goes to TraceText.
				@as = nameEnd2;
				if ( !ignoreMarkup ) {
					for (;@as>nameStart && (charTable[InputBuffer[@as-1]] & 1)!=0;@as--) { 
						; 
					} 
				} 
				if ( @as > nameStart ) { 
					o = InputBuffer.ToString(nameStart,@as-nameStart); 
					TraceDeclaration( o ); 
					if ( buildDom && CurrentNode != null ) { 
						CurrentNode.AppendContent( o ); 
					} 
				} 
				if ( @as < nameEnd2 ) { 
					TraceText(InputBuffer.ToString(@as,nameEnd2-@as)); 
				} 
				break;
			case 3:
				// Mode 3 always trims the same trailing run but leaves it pending by setting
				// nameStart to the split point and returning, so discardCount only advances if
				// some text was emitted.
				@as = nameEnd2;
				for (;@as>nameStart && (charTable[InputBuffer[@as-1]] & 1)!=0;@as--) { 
					; 
				} 
				if ( @as > nameStart ) { 
					o = InputBuffer.ToString(nameStart,@as-nameStart); 
					TraceDeclaration( o ); 
					discardCount = markerPosition; 
					if ( buildDom && CurrentNode != null ) { 
						CurrentNode.AppendContent( o ); 
					} 
				} 
				nameStart = @as; 
				return; 
			} 
			// Modes 0 to 2 consume the whole range so the same characters are never emitted twice.
			discardCount = markerPosition; 
			nameStart = nameEnd2; 
		} 
		
		private void ResolveCharReference(StringBuilder e, int o, int @as, 
				TextBuilder by) { 
			// ce is the entity name length between o and @as; the five predefined XML entities are
			// matched by length and letters.
			int ce = @as-o; 
			if ( ce == 2 && e[o] == 'l' && e[o+1] == 't') { 
				by.AppendChar( '<' ); 
				return; 
			} 
			if ( ce == 2 && e[o] == 'g' && e[o+1] == 't') { 
				by.AppendChar( '>' ); 
				return; 
			} 
			if ( ce == 3 && e[o] == 'a' && e[o+1] == 'm' && e[o+2] == 'p') { 
				by.AppendChar( '&' ); 
				return; 
			} 
			if ( ce == 4 && e[o] == 'a' && e[o+1] == 'p' && e[o+2] == 'o' 
					&& e[o+3] == 's') { 
				by.AppendChar( '\'' ); 
				return; 
			} 
			if ( ce == 4 && e[o] == 'q' && e[o+1] == 'u' && e[o+2] == 'o' 
					&& e[o+3] == 't') { 
				by.AppendChar( '"' ); 
				return; 
			} 
			// Numeric references use hex after "#x" and decimal after "#"; a parse failure is
			// swallowed, leaving the builder empty so the caller keeps the reference literally.
			if ( ce > 0 && e[o] == '#') { 
				try { 
					if ( e[o+1] == 'x' ) { 
						by.AppendChar( (char)StringUtil.ParseHex( e . ToString( o+2 , 
								@as-(o+2) ) ) ); 
					} else { 
						by.AppendChar( (char)int.Parse(e.ToString(o+1,@as-(o+1)))); 
					} 
				} 
				
				catch (Exception ) { 
				} 
			} 
		} 
		
		private string ExpandEntityReference(char e) { 
			TextBuilder o = new TextBuilder( EntityBufferSize ) ; 
			
			// Resolution runs only when building a DOM or when entityMode is 1; otherwise the
			// reference is always kept literally.
			if ( buildDom || entityMode == 1 ) { 
				ResolveCharReference( InputBuffer , entityStart , entityEnd , o ) ; 
			} 
			
			// An unresolved name is rebuilt as "&" plus the name, with ";" only if the reference
			// ended with one; strict mode rejects names containing invalid characters first.
			if ( o . Length == 0 ) { 
				string @as = GetSubstring( entityStart , entityEnd ) ; 
				if ( ! IsFragmentAllowed( ) && StringUtil.HasInvalidNameChars( @as ) ) { 
					throw new MailException( ErrorAttributeExists , "Unescaped character " + 
							InputBuffer [ entityStart - 1 ] . ToString( ) + " in the XML" ) ; 
				} 
				o . AppendChar( '&' ) ; 
				o . AppendString( @as ) ; 
				
				if ( e == ';' ) { 
					o . AppendChar( e ) ; 
				} 
			} 
			
			// References inside CDATA are not reported to TraceEntityReference.
			if ( ! inCData ) { 
				string ce = GetSubstring( entityStart , entityEnd ) ; 
				TraceEntityReference( ce , o ) ; 
			} 
			
			return o . ToText( ) ; 
		} 
    
    private void CommitElementName( ) { 
			// The name is interned from nameStart2..nameEnd, and nameStart2 moves to position so
			// the next name scan starts after it.
			currentElementName = scanner . Intern ( InputBuffer , nameStart2 , nameEnd ) ; 
			nameStart2 = position ; 
			attributeName = "" ; 
			
			// Every push here is matched by a pop in CloseElement, and FinishDocument requires
			// Elements to be empty.
			if ( buildTree ) { 
				namespaceScope . PushScope( ) ; 
				Elements . Add( currentElementName ) ; 
			} 
		} 
		
		private void CaptureNameText( ) { 
			attributeName = scanner . Intern ( InputBuffer , nameStart2 , nameEnd ) ; 
			nameStart2 = position ; 
		} 
		
		private void CommitAttribute( ) { 
      // An xmlns attribute declares a namespace; the prefix is the text after the first colon, or
      // "" for a plain default declaration.
      if ( buildTree && namespaceAware && attributeName . StartsWith( XmlnsPrefix , 
          StringComparison.Ordinal) ) { 
        string e = "" ; 
        int o = attributeName . IndexOf( ":" , StringComparison.Ordinal ) ; 
        if ( o > 0 ) { 
          e = StringUtil . SubstringFrom( attributeName , o + 1 ) ; 
        } 
        string @as = GetTextRange( ) ; 
        XmlNamespace by = new XmlNamespace( @as , e ) ; 
        if ( addNamespaceDecl ) { 
          Attributes2 . Add( by ) ; 
        } 
        namespaceScope . Add2( by ) ; 
        // Attributes already collected in the same start tag with this prefix get their URI
        // updated, so a declaration written after the attribute that uses it still applies.
        for ( int ce = 0 ; ce < Attributes . Count ; ce++ ) { 
          AttributeEntry2 dn = ( AttributeEntry2 ) Attributes [ ce ] ; 
          if ( dn != null && e . Equals( dn . GetPrefix( ) ) ) { 
            dn . SetNamespaceUri( @as ) ; 
          } 
        } 
        TraceAttributeValue( e , @as ) ; 
      }
      else if ( captureDeclAttributes ) { 
        TraceXmlDeclaration( attributeName , GetTextContent( ) ) ; 
      } 
      else { 
        QualifiedName @do;
        // An unresolvable prefix raises MailException, which is caught so the attribute is kept
        // under its unsplit name.
        try {
          @do = namespaceAware ? ParseName( attributeName ) : new QualifiedName( attributeName );
        }
        catch(MailException) {
          @do = new QualifiedName( attributeName );
        }
        AddAttributeRaw( @do . LocalName , @do . NamespaceUri , @do . Prefix , GetTextContent( ) ) ; 
      } 
      
      // Clearing the name and moving nameStart2 readies the scanner for the next attribute in the
      // tag.
      attributeName = "" ; 
      nameStart2 = position ; 
      decodeEntities = false ; 
    } 
    
    private void CloseStartTag() { 
      // A self-closing tag is an open followed at once by a close that reuses currentElementName.
      OpenElement( true ); 
      CloseElement( true ); 
    } 
    
    private void OpenElement(bool e) { 
      // The length test is a cheap filter before the case-insensitive comparison with
      // ScriptElementName; hasRoot stays set until the matching close.
      if ( currentElementName . Length == 6 && StringUtil . EqualsIgnoreCase( ScriptElementName , currentElementName ) ) { 
        hasRoot = true ; 
      } 
      if ( buildDom || buildTree ) { 
        QualifiedName o ; 
        if ( buildTree ) { 
          o = GetElementInfo( currentElementName , true ) ; 
        } 
        else { 
          o = new QualifiedName( Trimming ? currentElementName : StripPrefix( currentElementName ) ) ; 
        } 
        TraceElementStart( o . NamespaceUri , o . LocalName , currentElementName , e ) ; 
        if ( buildDom ) {
          // The node records columnOffset and position as its buffer offsets and becomes the
          // current node, so later children attach beneath it.
          XmlNode @as = new XmlNode( CurrentNode , o , Attributes , Attributes2 , columnOffset , position ) ;
          AttachNode( @as ) ; 
          CurrentNode = @as ; 
          // A cached miss for a path is dropped once a new element exists, so the next query with
          // that path is evaluated again.
          if ( lastNode == null && lastText != null && lastText . Length > 0 ) { 
            lastText = "" ; 
          } 
        } 
      }else {
        TraceElementStart( "" , Trimming ? currentElementName : StripPrefix( currentElementName ) , currentElementName, e ) ; 
      } 
      discardCount = markerPosition ; 
      depth2 = 1 ; 
    } 
    
    private void CloseElement(bool e) { 
      FlushPending( 0 ) ; 
      // For an end tag the name comes from the buffer range nameStart2..nameEnd rather than the
      // open tag's name.
      string o = e ? currentElementName : scanner . Intern ( InputBuffer , nameStart2 , nameEnd ) ; 
      if ( hasRoot && StringUtil . EqualsIgnoreCase( o , ScriptElementName ) ) { 
        hasRoot = false ; 
      } 
      
      if ( buildDom || buildTree ) { 
        QualifiedName @as ; 
        if ( buildTree ) { 
          @as = GetElementInfo( o , false ) ; 
        } 
        else { 
          @as = new QualifiedName( Trimming ? o : StripPrefix( o ) ) ; 
        } 
        XmlNode by ; 
        
        if ( buildDom && CurrentNode != null ) { 
          CurrentNode . lineStart = position ; 
          if ( e ) { 
            CurrentNode . lineEnd = CurrentNode . nodeLevel ; 
          } 
          else { 
            CurrentNode . lineEnd = columnOffset ; 
          } 
          
          // With ignoreMarkup on, an element with no content whose inner span consists only of
          // bit-1 characters gets that raw span as its content.
          if ( ignoreMarkup && CurrentNode . GetContent( ) . Length == 0 
              && CurrentNode . lineEnd > CurrentNode . nodeLevel ) { 
            bool ce = true ; 
            for ( int @do = CurrentNode . nodeLevel ; ce && @do < CurrentNode . lineEnd ; @do++) { 
              if ( ( charTable[ InputBuffer [ @do ] ] & 1 ) == 0 ) { 
                ce = false ; 
              } 
            } 
            string dn = SliceBuffer( CurrentNode . nodeLevel , CurrentNode . lineEnd ) ; 
            if ( ce ) { 
              CurrentNode . SetContent( dn ) ; 
            } 
          } 
        } 
        
        by = CurrentNode == null ? null : CurrentNode . GetParent( ) ; 
        TraceElementEnd( @as . NamespaceUri , @as . LocalName , o , e ) ; 
        
        if ( buildDom && by != null ) { 
          CurrentNode = by ; 
        } 
        
        if ( buildDom && buildNodes && by == null ) { 
          CurrentNode = null ; 
        } 
        
        if ( buildTree ) { 
          // The end name must equal the most recently opened name, so "<a><b></a>" fails with
          // error 201 on "a".
          if ( Elements . Count == 0 || ! o . Equals( ArrayHelper.GetLastObject( Elements ) ) ) { 
            throw new MailException( 201 , UnbalancedTagMessage + o ) ; 
          } 
          Elements . RemoveAt( Elements . Count - 1 ) ; 
          IList<XmlNamespace> id = namespaceScope . GetCurrentList( ) ; 
          if ( id != null ) {
            XmlNamespace @if = null;
            // Each namespace declared in the closing element's scope is reported before the scope
            // is popped.
            for ( int @in = 0 ; @in < id . Count ; @in++ ) { 
              @if = id [ @in ] ; 
              TraceComment( @if . GetUri( ) ) ; 
            } 
          } 
          
          namespaceScope . PopScope( ) ; 
        }
      }
      else {
        TraceElementEnd( "" , Trimming ? o : StripPrefix( o ) , o , e ) ; 
      }
      nameStart2 = position ; 
      discardCount = markerPosition ; 
      depth2 = 2 ; 
    }
    
    private void AttachNode(XmlNode e) { 
      
      // Nodes go under the current node; otherwise the first top-level node becomes RootNode and
      // later ones are chained after the last sibling, found by walking the sibling list.
      if ( CurrentNode != null ) { 
        CurrentNode . AppendChild( e ) ; 
        return ; 
      } 
      
      if ( RootNode == null ) { 
        RootNode = e ; 
        return ; 
      } 
      XmlNode o = RootNode ; 
      for ( ; o . GetNextSibling( ) != null ; o = o . GetNextSibling( ) ) { 
        ; 
      } 

      o . InsertAfter( e ) ; 
    } 
    
    private void ProcessCommentNode( ) { 
			// Pending text is flushed first so it precedes the new node in both the event stream
			// and the tree.
			FlushPending( 0 ) ; 
			string e = GetTextRange( ) ; 
			TraceWhitespace( e ) ; 
			if ( buildNodes ) { 
				AttachNode( new NamespaceNode( CurrentNode , e , columnOffset , position ) ) ; 
			} 
			
			discardCount = markerPosition ; 
		} 
		
		private void ProcessXmlDeclaration() { 
			FlushPending(0); 
			string e; 
			// An empty or inverted name range yields an empty declaration text.
			if (nameStart2<nameEnd) { 
				e = GetSubstring( nameStart2 , nameEnd ); 
			} 
			else { 
				e = ""; 
			} 
			
			// Text up to the first space is skipped; attributePattern runs only on the rest,
			// taking group 1 as the name and group 3 as the value.
			int o = e . IndexOf( " " , StringComparison.Ordinal ) ; 
			if ( o > -1 ) { 
				string @as = StringUtil . SubstringFrom( e , o + 1 ) ; 
				MatchEnumerator by = attributePattern . Matches( @as ) ; 
				if ( by . HasMatch( ) ) { 
					do { 
						string ce = by . GetGroupValue( 1 ) ; 
						string dn = by . GetGroupValue( 3 ) ; 
						if ( StringUtil . EqualsIgnoreCase( ce , "encoding" ) ) { 
							declaredEncoding = dn ; 
						} 
						if ( captureDeclAttributes ) { 
							TraceXmlDeclaration( ce , dn ) ; 
						} 
						else { 
							Attributes . Add( new AttributeEntry2( ce , "" , "" , dn ) ) ; 
						} 
					} 
					while ( by . AdvanceMatch( ) ) ; 
				} 
			} 
			TraceCData( e ) ; 
			if ( buildNodes ) { 
				AttachNode( new AttributeNode( CurrentNode , e , columnOffset , position ) ) ; 
			} 
			
			// Pseudo-attributes gathered into Attributes are cleared afterwards so they do not
			// carry into the next element's attribute list.
			if ( ! captureDeclAttributes ) { 
				Attributes . Clear( ) ; 
			} 
			
			discardCount = markerPosition ; 
			nameStart2 = position ; 
		} 
    
    private void ProcessProcessingInstruction() { 
			FlushPending( 0 ) ; 
			TraceEntityEnd( GetTextRange( ) ) ; 
			discardCount = markerPosition ; 
		} 
		
		private void ProcessDoctype() { 
			string e = GetTextRange( ) ; 
			string o = "" ; 
			if ( nameEnd2 > nameStart ) { 
				o = GetNameText( ) ; 
			} 
			TraceProcessingInstruction( e . Trim( ) , o ) ; 
			// Pending text is appended to the node only when the untrimmed range text is exactly
			// "CDATA".
			if ( buildDom && e.Equals("CDATA") && CurrentNode!=null) { 
				CurrentNode . AppendContent( o ) ; 
			} 
			discardCount = markerPosition ; 
			// Both the text and name ranges restart at position so neither reports this construct
			// again.
			nameStart = position ; 
			nameStart2 = position ; 
		} 

    private QualifiedName GetElementInfo( string e , bool o ) { 
      QualifiedName @as = null ; 
      // A start tag pushes its split name; an end tag reuses the top frame only if its qualified
      // name matches, otherwise it is split again and the stack is left alone.
      if ( o ) { 
        @as = SplitQualifiedName( e ) ; 
        namespaceFrames . Push( @as ) ; 
      } 
      else { 
        try { 
          @as = namespaceFrames . Peek( ) ; 
        } 
        catch ( Exception ) { 
          throw new MailException( 201 , UnbalancedTagMessage + e ) ; 
        } 
        if ( @as . QualifiedName2 . Equals( e ) ) { 
          namespaceFrames . Pop( ) ; 
        } 
        else { 
          @as = SplitQualifiedName( e ) ; 
        } 
      } 
      return @as ; 
    } 
    
    private QualifiedName SplitQualifiedName( string e ) { 
      string o = e ; 
      
      // Only a colon after the first character splits the name: "p:x" gives prefix "p" and local
      // "x", while ":x" stays whole with an empty prefix.
      int @as = o.IndexOf(':'); 
      string by ;
      string ce ; 
      if ( @as > 0 ) { 
        by = StringUtil . SubstringFrom( o , @as + 1 ) ; 
        ce = StringUtil . SubstringRange( o , 0 , @as ) ; 
      } 
      else { 
        by = o ; 
        ce = "" ; 
      } 
      string dn = ResolveElementNamespace( ce ) ; 
      return new QualifiedName( ce , by , dn , e ) ; 
    } 
		
    private string ResolveElementNamespace( string e ) { 
      // The empty prefix is looked up too, so unprefixed elements pick up the default namespace in
      // scope.
      XmlNamespace o = namespaceScope . Find ( e ) ; 
      if ( o == null ) { 
        string @as = "Unknown element prefix (can't find namespace)." ; 
        // Throws error 202 unless the relaxed option is set; then the error goes to OnCharsRead
        // and the element gets an empty URI.
        if ( ! IsOptionRelaxed( ) ) { 
          throw new MailException( 202 , @as ) ; 
        } 
        else { 
          OnCharsRead( 202 , @as ) ; 
        } 
        return "" ; 
      } 
      return o . GetUri( ) ; 
    } 
		
		private string ResolveAttributeNamespace(string e) { 
      // An empty prefix returns "" without a lookup, so unprefixed attributes never take the
      // default namespace.
      if ( e == null || e.Length == 0 ) { 
        return "" ; 
      } 
      XmlNamespace o = namespaceScope.Find(e); 
      if (o==null) { 
        string @as = "Unknown attribute prefix (can't find namespace)." ; 
        // Throws unless IsOptionStrict returns true; then the error goes to OnCharsRead and the
        // URI is "".
        if ( ! IsOptionStrict( ) ) { 
          throw new MailException( AttributePrefixErrorCode , @as ) ; 
        } 
        else { 
          OnCharsRead( AttributePrefixErrorCode , @as ) ; 
        } 
        return "" ; 
      } 
      return o . GetUri( ) ; 
    } 
    
    private string StripPrefix( string e ) { 
			int o = e.IndexOf(':'); 
			if ( o>0 ) { 
				return StringUtil . SubstringFrom( e , o + 1 ) ; 
			} 
			return e; 
		} 
		
		private void CompactBuffer( ) { 
			// At depth 0 only the characters before nameStart are removed so pending text
			// survives, and discardCount is lowered to nameStart to match the shift below.
			if (depth==0 && nameStart<discardCount) { 
				InputBuffer.Remove(0,nameStart); 
				discardCount=nameStart; 
				discardedCharCount+=nameStart; 
			} 
			else if (discardCount>0) { 
				// Otherwise the consumed prefix is removed, clamped to the buffer length;
				// discardedCharCount accumulates everything removed.
				int e = (discardCount<InputBuffer.Length)?discardCount:InputBuffer.Length; 
				InputBuffer.Remove(0,e); 
				discardedCharCount+=e; 
			} 
			// All indices shift down by the removed count, clamping at zero: with discardCount
			// 100, position 130 becomes 30 and nameStart 40 becomes 0.
			if (discardCount>0) { 
				nameStart2=nameStart2 < discardCount?0:nameStart2-discardCount; 
				nameEnd=nameEnd < discardCount?0:nameEnd-discardCount; 
				nameStart=nameStart < discardCount?0:nameStart-discardCount; 
				nameEnd2=nameEnd2 < discardCount?0:nameEnd2-discardCount; 
				markerPosition=markerPosition < discardCount?0:markerPosition-discardCount; 
				position=position < discardCount?0:position-discardCount; 
				columnOffset=columnOffset < discardCount?0:columnOffset-discardCount; 
				entityStart=entityStart < discardCount?0:entityStart-discardCount; 
				entityEnd=entityEnd < discardCount?0:entityEnd-discardCount; 
				// Only a still-open node (lineEnd 0) has its nodeLevel shifted, since CloseElement
				// later slices from it when ignoreMarkup is on.
				if (ignoreMarkup && buildDom && CurrentNode!=null && CurrentNode.lineEnd==0 && CurrentNode.nodeLevel>=discardCount) { 
					CurrentNode.nodeLevel-=discardCount; 
				} 
				discardCount=0; 
			} 
		} 
    
    private QualifiedName ParseName( string e ) { 
      string o = e ; 
      string @as = "" ; 
      string by = "" ; 
      int ce = e . IndexOf( ':' ) ; 
      // The "xml" prefix is bound to its fixed namespace without a scope lookup; every other
      // prefix goes through ResolveAttributeNamespace.
      if ( ce > 0 ) { 
        by = StringUtil . SubstringRange( e , 0 , ce ) ; 
        if ( by . Equals( "xml" ) ) { 
          @as = "http://www.w3.org/XML/1998/namespace" ; 
        } 
        o = StringUtil . SubstringFrom( e , ce + 1 ) ; 
      } 
      if ( @as . Length == 0 ) { 
        @as = ResolveAttributeNamespace( by ) ; 
      } 
      return new QualifiedName( by , o , @as , e ) ; 
    } 
    
    private void AdvanceBuffer(int e) { 
      // Runs the state machine on e and then flushes output when flushEnabled is set.
      RunStateMachine( e ) ; 
      if ( flushEnabled ) { 
        FlushOutput( ) ; 
      } 
    } 
	}
}
