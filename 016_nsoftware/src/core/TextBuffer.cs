/*
 * Holds its content as bytes in the single data field and offers string-style editing over it.
 * Text methods either append converted bytes or rebuild the whole content from GetText, so each
 * such call converts the full buffer again. Byte overloads work on data without going through
 * text. Most methods return 0 whatever happens, so callers get no status from them.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
//Text buffer backed by a byte buffer.
internal class TextBuffer
{
	
	public int Append( ibq42d text )  
	{ 
		// A null text is ignored rather than raising, and the content stays unchanged.
		if( text != null )
		{
			data.e( text.d() );
		}
		
		int m = 0;
		return m;
	}
	
	public int Append( ibq42d text, int length )
	{ 
		// A length of zero or less appends nothing.
		if( length > 0 )
		{
			data.e( ibq42bt.b( ibq42d.a( text.a( 0, length ) ) ) );
		}
		int m = 0;
		return m;
	}
	
	public int Append( byte[] bytes ) 
	{ 
		if( bytes != null )
		{
			data.e( bytes );
		}
		int m = 0;
		return m;
	} 
	
	public int Append( byte[] bytes, int length )
	{
		if( length > 0 )
		{
			data.a( bytes, 0, length );
		}
		int m = 0;
		return m;
	}
	
	public int AppendNumber( int value )
	{
		data.e( ibq42bt.b( ibq42d.a( "" + value ) ) ); 

		int m = 0;
		return m;
	}
	
	public int AppendHex( int value )
	{
		// The text is prefixed with 0x before the converted value is appended.
		int m = Append( ibq42d.a( ibq42d.a( "0x" ), ibq42bt.a( value ) ) );
		return m;

	}
	
	public int AppendNumber( long value )
	{
		data.e( ibq42bt.b( ibq42d.a( "" + value ) ) ); 

		int m = 0;
		return m;
	}
	
	public int Set( ibq42d text ) 
	{
		// Null is treated as empty text instead of raising.
		if( text == null )
		{
			text = ibq42d.a( ( "" ) );
		}
		
		data.a( ibq42bt.b( text ) );
		
		int m = 0;
		return m;
	}
	
	public int Set( ibq42d text, int length ) 
	{
		if( text == null )
		{
			text = ibq42d.a( ( "" ) );
		}
		// A negative length leaves the content untouched.
		if( length >= 0 )
		{
			data.a( ibq42bt.b( ibq42d.a( text.a( 0, length ) ) ) );
		}
		
		int m = 0;
		return m;
	}
	
	public int Set( byte[] bytes ) 
	{ 
		int m;
		// A null array clears the buffer through Clear instead of raising.
		if( bytes == null )
		{
			m = Clear();
		} else {
			data.a( bytes );
			m = 0;
		}
		return m;
	}
	
	public int Set( byte[] bytes, int length ) 
	{ 
		int m;
		if( bytes == null )
		{
			m = Clear();
		} else {
			if( length >= 0 )
			{
				data.a( bytes, length );
			}
			m = 0;
		}
		return m;
	}
	
	public int Append( char value ) 
	{ 
		// Only the low 8 bits of the char are kept: 'A' (0x41) stays 0x41, and a char such as
		// 0x141 is also stored as 0x41.
		data.e( ( byte ) value );

		int m = 0;
		return m;
	}
	
	public int Append( byte value )
	{ 
		data.e( value ); 

		int m = 0;
		return m;
	}
	
	public int Slice( int start, int end )
	{ 
		data.a( data.b( start, end ) ); 

		int m = 0;
		return m;
	}
	
	public int SliceFrom( int start )
	{ 
		data.a( data.d( start ) ); 

		int m = 0;
		return m;
	} 
	
	public bool EqualsText( ibq42d text )
	{ 
		if( text == null ) 
		{
			text = ibq42d.a( ( "" ) );
		}

		bool m = GetText().c( ibq42d.a( text ) ); 
		return m;
	}
	
	public bool EqualsTextIgnoreCase( ibq42d text )
	{ 
		if( text == null ) 
		{
			text = ibq42d.a( ( "" ) );
		}

		bool m = GetText().e( ibq42d.a( text ) ); 
		return m;
	}
	
	public bool StartsWith( ibq42d text )
	{
		if( text == null ) 
		{
			text = ibq42d.a( ( "" ) );
		}

		bool m = GetText().b( ibq42d.a( text ) ); 
		return m;
	}
	
	public bool EndsWith( ibq42d text )
	{
		if( text == null ) 
		{
			text = ibq42d.a( ( "" ) );
		}

		bool m = GetText().g( ibq42d.a( text ) ); 
		return m;
	}
	
	public bool EqualsBytes( byte[] bytes )
	{
		bool m;			
		// A null array matches an empty buffer; a null array against a non-empty buffer is left to
		// the comparison below.
		if( bytes == null && GetLength() == 0 ) 
		{
			m = true;
		} else {
			m = ibq42ap.a( data.f(), bytes );
		}
		return m;
	}
	
	public int IndexOf( ibq42d text ) 
	{ 
		int m = GetText().f( ibq42d.a( text ) );
		return m;
	}
	
	
	
	public int IndexOf( ibq42d text, int start ) 
	{ 
		int m = GetText().b( ibq42d.a( text ), start ); 
		return m;
	}
	
	public int IndexOf( char value ) 
	{ 
		int m = GetText().b( value ); 
		return m;
	}
	
	public int IndexOf( char value, int start ) 
	{ 
		int m = GetText().b( value, start ); 
		return m;
	}

	public int IndexOf( byte value )
	{ 
		int m = data.d( new byte[]{ value } );  
		return m;
	}
	
	public int IndexOf( byte value, int start )
	{ 
		int m = data.c( new byte[] { value }, start );
		return m;
	}
	
	
	
	public int LastIndexOf( ibq42d text ) 
	{ 
		int m = GetText().d( ibq42d.a( text ) ); 
		return m;
	}
	
	public int LastIndexOf( ibq42d text, int start ) 
	{ 
		int m = GetText().a( ibq42d.a( text ), start ); 
		return m;
	}
	
	public int LastIndexOf( char value ) 
	{ 
		int m = GetText().a( value ); 
		return m;
	}
	
	public int LastIndexOf( char value, int start ) 
	{ 
		int m = GetText().a( value, start ); 
		return m;
	}

	public int LastIndexOf( byte value )
	{ 
		int m = data.b( new byte[] { value } ); 
		return m;
	}

	public int LastIndexOf( byte value, int start )
	{ 
		int m = data.b( new byte[] { value }, start ); 
		return m;
	}

	public int Set( TextBuffer other ) 
	{ 
		// Copies only the first GetLength() bytes of the other buffer's content.
		int m = Set( other.GetBytes(), other.GetLength() ); 
		return m;
	} 
	
	public ibq42d GetText()
	{ 
		ibq42d m = ibq42bt.c( data.f() ); 
		return m;
	}
	
	public byte[] GetBytes()
	{ 
		byte[] m = data.f();
		return m;
	}
	
	public int Clear() 
	{ 
		data.c(); 
		
		int m = 0;
		return m;
	}
	
	
	public int GetLength() 
	{ 
		int m = data.b();
		return m;
	}
	
	public int Trim()
	{ 
		Set( GetText().a() ); 

		int m = 0;
		return m;
	}
	
	public int TrimEnds()
	{
		int m = Trim();
		return m;
	}
	
	public int ToUpper()
	{ 
		// Case conversion rebuilds the full content from GetText and writes it back with Set.
		Set( ibq42d.a( GetText().e() ) ); 

		int m = 0;
		return m;
	}
	
	
	public int ToLower()
	{ 
		Set( ibq42d.a( GetText().c() ) ); 
		
		int m = 0;
		return m;
	}
	
	public int ToInt()
	{
		try 
		{
			// Any failure to parse, including empty or non-numeric content, returns 0, so
			// TemplateExpander.Expand maps a non-numeric placeholder to values[0].
			return int.Parse( ibq42d.a( GetText() ) );
		} catch ( System.Exception )
		{
			return 0;
		}
	}
	
	
	public ibq42d GetTextFrom( int start )
	{ 
		ibq42d m;
		// A start below 0, or at or past the end, yields empty text; GetBytesFrom uses the same
		// test but returns null instead.
		if( start < 0 || start >= GetLength() )     
		{  
			m = ibq42d.a( ( "" ) );        
		} else { 
			m = ibq42bt.c( data.d( start ) );
		}
		return m;
	}
	
	public byte[] GetBytesFrom( int start )
	{ 
		byte[] m;
		if( start < 0 || start >= GetLength() )     
		{ 
			m = null;  
		} else {
			m = data.d( start );
		}
		return m;
	}  
	
	public char CharAt( int index ) 
	{ 
		char m; 
		// Reading past the end returns char 0 instead of raising, and Expand relies on this when
		// it peeks at the character after an escape in the last position.
		if( index >= data.b() ) 
		{ 
			m = ( char )0;  //Null character past the end
		} else { 
			m = ( char ) data.c( index ); 
		}
		return m;
	} 
	
	public int SetLength( int length )
	{ 
		int m;
		int n;
		// An equal length changes nothing, a longer buffer is cut with Slice(0, length), and a
		// shorter one is padded with spaces; for example, "ab" with length 4 becomes "ab  ".
		if( data.b() == length )
		{
			n = 0;
		} else if( data.b() > length ) 
		{
			n = Slice( 0, length );
		} else {  //append spaces when old length is less than new length
			for( m = data.b(); m < length; m++ )
			{
				Append( ' ' );
			}
			n = 0;
		}
		return n;
	}
	
	public int RemoveFirst( int count )
	{ 
		// The count is capped at the current length, so a count of 10 on a 4-byte buffer is
		// treated as 4.
		if( count > data.b() )  
		{ 
			count = data.b(); 
		} 
		data.a( data.d( count ) );
		
		int m = 0;
		return m;
	}
	
	public int PadRight( int length, char padding )
	{ 
		int m;
		// Appends padding until the length is reached; a buffer that is already that long or
		// longer is left unchanged.
		for ( m = GetLength(); m < length; m++ ) 
		{
			Append( padding ); 
		}
		
		int n = 0;
		return n;
	}
	
	public int PadRight( int length, byte padding )
	{ 
		// The byte is cast to char here and back to byte in Append(char), so every byte value from
		// 0 to 255 is appended unchanged.
		int m = PadRight( length, ( char )padding ); 
		return m;
	} 
	
	public int TransformAll()
	{ 
		data.a( ibq42bt.i( data.f() ) ); 
		
		int m = 0;
		return m;
	}
	
	public int AppendTransformed( ibq42d text, int length )
	{ 
		data.e( ibq42bt.g( ibq42bt.b( text ), 0, length ) ); 
		
		int m = 0;
		return m;
	}
	
	public int AppendTransformed( byte[] bytes,  int length )
	{ 
		data.e( ibq42bt.g( bytes, 0, length ) ); 
		
		int m = 0;
		return m;
	}
	
	public int AppendEncoded( ibq42d text )
	{ 
		data.e( ibq42bt.b( ibq42bt.a( 3, text ) ) ); 
		
		int m = 0;
		return m;
	}
	
	public int AppendEncoded( byte[] bytes )
	{ 
		data.e( ibq42bt.a( 3, bytes ) );
		
		int m = 0;
		return m;
	}
	
	public int Decode()
	{ 
		data.a( ibq42bt.b( 3, GetBytes() ) ); 
		
		int r = 0;
		return r;
	}
	
	public int ToHex() 
	{ 
		byte high, low, current;
		TextBuffer hex = new TextBuffer();
		int index;
		// Each byte becomes two uppercase hex digits, high nibble first, so the length doubles;
		// for example, 0xAF gives high 10+48=58, which exceeds 57 and becomes 65 'A', and low
		// 15+48=63, plus 7 gives 70 'F'.
		for ( index = 0; index < GetLength(); index++ )
		{
			current = ( byte ) CharAt( index );
			high = ( byte ) ( ( ( current & 0xF0 ) >> 4 ) + 48 );
			low = ( byte ) ( ( current & 0x0F ) + 48 );
			if ( high > 57 )
			{
				high += 7;
			}
			if ( low > 57 )
			{
				low += 7;
			}
			hex.Append( high );
			hex.Append( low );
		}
		
		int r = Set( hex.GetText(), hex.GetLength() );
		return r;
	}
	
	public override bool Equals( object o ) 
	{
		bool m;
		// A text value is compared by content through EqualsText; anything else falls back to the
		// reference equality inherited from object.
		if( o is ibq42d )
		{
			m = EqualsText( ( ibq42d ) o );
		} else {
			m = base.Equals( o );
		}
		return m;
	}

	private ibq42ap	data = new ibq42ap();
	
	public TextBuffer()
	{ }
}
}
