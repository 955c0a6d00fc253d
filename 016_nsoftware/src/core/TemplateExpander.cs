using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class TemplateExpander
	{
		/// <summary>
		/// Placeholders take the form ~n~, where n is an index into the values array.
		/// </summary>
		private char escapeChar = '~';
		private TextBuffer template = new TextBuffer();


		public TemplateExpander()
		{ }
		
		public char GetEscapeChar()
		{ char result = escapeChar; return result; }
		
		public void SetEscapeChar( char value )  {  escapeChar = value;  }
		
		
		public ibq42d GetTemplate()
		{ ibq42d result = template.GetText(); return result; }
		
		
		public int SetTemplate( ibq42d value )
		{ int result = template.Set( value ); return result; }
		

		public int AppendTemplate( ibq42d value ) 
		{ int result = template.Append( value ); return result; }

		

		//there is no checking of the argument validity
		//it's assumed all of the function calls that use this function
		//are also doing the appropriate checking
		public void Expand( TextBuffer output, ibq42d[] values, int valueCount, bool clear )
		{
			int pos = 0;  
 
			if( clear )
			{
				output.Clear();
			}
			
			TextBuffer name = new TextBuffer();
			while( pos < template.GetLength() )
			{
				char current = template.CharAt( pos++ );
				
				if( current == escapeChar )
				{
					// Reading one past the end gives the null character, so a lone trailing escape
					// is dropped without output.
					if( template.CharAt( pos ) == escapeChar )
					{
						output.Append( template.CharAt( pos++ ) );//a doubled escape character
					} else {                                     // is appended literally.
						name.Clear();// reset the tmp string.
						
						bool closed = false;
						while( pos < template.GetLength() && !closed ) //collect the index between the escape characters
						{
							char next = template.CharAt( pos++ );
							if( next == escapeChar )
							{
								closed = true;
							} else {
								name.Append( next );
							}
						}
						
						// An unterminated placeholder is written without its opening escape.
						if( !closed ) //then there was no closing escape character
						{
							output.Append( name.GetText() );//append it to the output as is;
						} else {
							// Text that does not parse as a number becomes 0, so ~abc~ expands to
							// values[0]; an index outside the array throws.
							int index = name.ToInt(); //convert it back to a number
							output.Append( values[index] );//append the corresponding array element to the output.

						}
					}
				} else {
					output.Append( current );
				}
			}
		}



		//there is no checking of the argument validity
		//it's assumed all of the function calls that use this function
		//are also doing the appropriate checking
		public static void Expand( TextBuffer output, TextBuffer source, char escape, ibq42d[] values, int valueCount, bool clear )
		{
			int pos = 0;  
 
 
			if( clear )
			{
				output.Clear();
			}
			
			TextBuffer name = new TextBuffer();
			while( pos < source.GetLength() )
			{
				char current = source.CharAt( pos++ );
				
				if( current == escape )
				{
					if( source.CharAt( pos ) == escape )
					{
						output.Append( source.CharAt( pos++ ) );//a doubled escape character
					} else {                                   // is appended literally.
						name.Clear();// reset the tmp string.
						
						bool closed = false;
						while( pos < source.GetLength() && !closed ) //collect the index between the escape characters
						{
							char next = source.CharAt( pos++ );
							if( next == escape )
							{
								closed = true;
							} else {
								name.Append( next );
							}
						}
						
						if( !closed ) //then there was no closing escape character
						{
							output.Append( name.GetText() );//append it to the output as is;
						} else {
							int index = name.ToInt(); //convert it back to a number
							output.Append( values[index] );//append the corresponding array element to the output.

						}
					}
				} else {
					output.Append( current );
				}
			}
		}
		
		
	}
}
