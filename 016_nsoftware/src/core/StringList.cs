/*
 * Keeps an ordered list of text entries in the items field, and stores integer arguments as their
 * decimal text so GetInt can read them back. Get, GetInt and GetLength never fail on a bad index
 * and return empty text, 0 or 0 instead. Add, Set, SetCount and RemoveLast return 0 in every case.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
internal class StringList
{ 
	
	public ibq42d Get( int index )
	{
		ibq42d m;
		// An index below 0, or at Count() or beyond, yields empty text instead of an error, and so
		// does a null entry.
		if( index < 0 || index >= items.d() )
		{
			m = ibq42d.a( "" );
		} else if( items.b( index ) == null )
		{
			m = ibq42d.a( "" );
		} else {
			m = ibq42d.a( items.b( index ).ToString() ); 
		}
		return m;
	}
	
	public int Add( int value ) 
	{ 
		items.f( "" + value ); 

		int m = 0;
		return m;
	}
	
	public int Add( ibq42d value ) 
	{ 
		items.f( value ); 
		
		int m = 0;
		return m;
	}
	
	public int Add( ibq42d value, int length )
	{ 
		if( length > value.b() )
		{ 
			length = value.b();
		}
		items.f( value.a( 0, length ) ); 
		
		int m = 0;
		return m;
	}
	
	public int SetCount( int count )
	{ 
		items.c( count ); 
		
		int m = 0;
		return m;
	}
	
	public int Set( int index, ibq42d value ) 
	{ 
		items.a( value, index ); 
		
		int m = 0;
		return m;
	}
	
	public int Set( int index, int value )
	{ 
		items.a( ( "" + value ), index ); 
		
		int m = 0;
		return m;
	}
	
	public int Count()
	{
		int m = items.d();
		return m;
	} 
	
	public void Clear()
	{
		items.c( 0 );
	}
	
	public int GetInt( int index )
	{ 
		int value;
		// Any parse failure yields 0, so an out-of-range index, an empty entry and non-numeric
		// text all read as 0; for example, an entry "12a" gives 0.
		try {
			value = int.Parse( ibq42d.a( Get( index ) ) ); 
		} catch ( System.Exception )    {
			value = 0;
		}
		return value; 
	}
	
	public int GetLength( int index )
	{ 
		int m = Get( index ).b();
		return m;
	} 
	
	public int RemoveLast() 
	{ 
		int m;
		if( Count() > 0 )
		{
			m = SetCount( Count() - 1 ); //This "Deletes" the last element.
		} else {
			m = 0;
		}
		return m;
	}
	
	public int IndexOf( ibq42d value ) 
	{ 
		int m = items.b( value );
		
		return m;
	}
	
	public int IndexOf( ibq42d value, int start ) 
	{ 
		int m = items.c( value, start );
		return m;
	}
	
	
	
	private ibq42v items = new ibq42v();
	
	public StringList()
	{ }
}
}
