/*
 * Models one parsed EDI segment: a tag, an optional segment schema, an ordered list of element
 * objects, a position, a reference string and caller-owned user data. Parsing code appends
 * elements and components through the "last element" methods, while callers set values by index
 * through GetOrCreateElement, which pads any gap with new elements. Write serializes the tag,
 * elements, repetitions and terminator using an EdiDelimiters instance. The validation methods
 * check elements against a schema and report problems through an Ivw validator with numeric codes.
 * The file also holds a small factory, a schema-data class bound to "edi.dat" and a name/value
 * holder.
 */
using System;

namespace ibe160C {
internal sealed partial class EdiSegment : Ivh {

    /// <summary>
    /// Only Reset and SetPosition change this; every validator report from this segment passes it
    /// along so a problem can be located.
    /// </summary>
    private int position;
    /// <summary>
    /// Reset fills this from the schema; GetName falls back to it when there is no schema, and
    /// Write emits it before any element.
    /// </summary>
    private string tag;
    private EdifactSegment schema;
    private string reference;
    private Object userData;
    /// <summary>
    /// Created once and only cleared by Reset, never replaced, so a list returned by GetElements
    /// stays attached to this segment across a Reset.
    /// </summary>
    private EngineArrayList elements = new EngineArrayList();
    
    /// <summary>
    /// Tag and reference stay null until Reset or their setters run.
    /// </summary>
    public EdiSegment() {
        schema = null;
        userData = null;
        position = 0;
    }
    
    /// <summary>
    /// Lets one instance be reused for a new segment: elements, reference and user data are
    /// dropped, position returns to 0, and the tag comes from the new schema or becomes null.
    /// </summary>
    public void Reset( EdifactSegment newSchema ) {
        schema = newSchema;
        position = 0;
        if( schema != null ) {
            tag = schema.ps();
        }
        else {
            tag = null;
        }
        elements.Clear();
        reference = null;
        userData = null;
    }
    
    public EngineArrayList GetElements() {
        return elements;
    }
    
    public int GetPosition() {
        return position;
    }
    
    public void SetPosition( int value ) {
        position = value;
    }
    
    public EdifactSegment GetSchema() {
        return schema;
    }
    
    /// <summary>
    /// Unlike Reset, this keeps the current elements and pushes the per-index schema entry into
    /// each one, stopping at the shorter of the two counts; with 5 schema entries and 3 elements,
    /// only indices 0 to 2 are updated.
    /// </summary>
    public void SetSchema( EdifactSegment newSchema ) {
        schema = newSchema;
        if( schema == null ) {
            return;
        }
        if( GetElementCount() > 0 ) {
            for( int index = 0;index < schema.j();
                 index++ ) {
                if( index >= GetElementCount() ) {
                    break;
                }
                GetElement( index ).y( schema.G( index ) );
            }
        }
    }
    
    /// <summary>
    /// Gives the parent's name only when the parent exists and its T() returns 2; every other case,
    /// including no schema, yields an empty string.
    /// </summary>
    public string GetParentName() {
        IlP parent;
        if( schema == null ) {
            return "";
        }
        parent = schema.F();
        if( parent != null && parent.T() == 2 ) {
            return parent.o();
        }
        return "";
    }
    
    /// <summary>
    /// ToString and all exception messages use this name, so segments without a schema are reported
    /// by their tag.
    /// </summary>
    public string GetName() {
        if( schema != null ) {
            return ((IlP)(schema)).o();
        }
        return GetTag();
    }
    
    public string GetTag() {
        return tag;
    }
    
    public void SetTag( string value ) {
        tag = value;
    }
    
    public string GetReference() {
        return reference;
    }
    
    public void SetReference( string value ) {
        reference = value;
    }
    
    public Object GetUserData() {
        return userData;
    }
    
    public void SetUserData( Object value ) {
        userData = value;
    }
    
    /// <summary>
    /// Linear scan that compares the name against both e() and r() of each element; the first match
    /// wins, and null means nothing matched.
    /// </summary>
    public Ivm FindElement( string name ) {
        for( int index = 0;index < elements.j();
             index++ ) {
            Ivm element = (Ivm)(elements.T( index ));
            if( Iul.U( name, element.e() ) || Iul.U( name, element.r() ) ) {
                return element;
            }
        }
        return null;
    }
    
    public Ivm GetElement( int index ) {
        return ((Ivm)(elements.T( index )));
    }
    
    public int GetElementCount() {
        return elements.j();
    }
    
    /// <summary>
    /// Walks back from the end and drops null elements and those where QC() is true and QW() is not
    /// positive, stopping at the first element that is kept. With 4 elements whose last two match,
    /// the result is 2. Write uses this count when not writing in full.
    /// </summary>
    public int GetUsedElementCount() {
        int count;
        Ivm element;
        for( count = GetElementCount(); count > 0; count-- ) {
            element = GetElement( count - 1 );
            if( element != null && !( element.QC() && !(( element.QW() > 0 ))) ) {
                break;
            }
        }
        return count;
    }
    
    /// <summary>
    /// Out-of-range indices return false here, while GetElementValue throws for the same indices.
    /// </summary>
    public bool HasElementValue( int index ) {
        if( index < 0 || index >= GetElementCount() ) {
            return false;
        }
        return !(Iul.w( GetElement( index ).i() ));
    }
    
    public string GetElementValue( int index ) {
        if( index < 0 || index >= GetElementCount() ) {
            throw Iul.K( this.GetName(), index );
        }
        return GetElement( index ).i();
    }
    
    public Ivm GetLastElement() {
        if( elements.j() > 0 ) {
            return ((Ivm)(elements.T( elements.j() - 1 ))
            );
        }
        return null;
    }
    
    /// <summary>
    /// Converts the number by string concatenation, so 42 is stored as "42".
    /// </summary>
    public void SetElementValue( int index, int value ) {
        SetElementValue( index, "" + value );
    }
    
    /// <summary>
    /// May grow the element list through GetOrCreateElement before setting the value; an element
    /// whose Qe() is true is rejected with an exception rather than written.
    /// </summary>
    public void SetElementValue( int index, string value ) {
        Ivm element = GetOrCreateElement( index );
        if( element == null ) {
            throw Iul.K( this.GetName(), index );
        }
        if( !element.Qe() ) {
            element.T( value );
        }
        else {
            throw Iul.m( this.GetName(), index );
        }
    }

    /// <summary>
    /// Creates or pads to the element first; throws when the element's v() is set and Qe() is
    /// false, otherwise the value is stored at the component index.
    /// </summary>
    public void SetComponentValue( int index, int componentIndex, string value ) {
        Ivm element = GetOrCreateElement( index );
        if( element != null ) {
            if( element.v() != null && !element.Qe() ) {
                throw Iul.F( this.GetName(), index );
            }
            element.K( componentIndex, value );
        }
        else {
            throw Iul.K( this.GetName(), index );
        }
    }
    
    /// <summary>
    /// Same creation and check as SetComponentValue, but the value goes one level deeper, at a
    /// component and sub-component index.
    /// </summary>
    public void SetSubComponentValue( int index, int componentIndex, int subComponentIndex, string value ) {
        Ivm element = GetOrCreateElement( index );
        if( element != null ) {
            if( element.v() != null && !element.Qe() ) {
                throw Iul.F( this.GetName(), index );
            }
            element.F( componentIndex, subComponentIndex, value );
        }
        else {
            throw Iul.K( this.GetName(), index );
        }
    }

    public IvA GetElementSchema( int index ) {
        if( schema == null ) {
            return null;
        } else {
            return schema.G( index );
        }
    }
    
    /// <summary>
    /// An element with no name gets one built from the segment tag and its 1-based position,
    /// counted before it is added; the third element added gets position 3.
    /// </summary>
    public void AddElement( Ivm element ) {
        if( Iul.w( element.e() ) ) {
            element.S( Iul.C( GetTag(), GetElementCount() + 1 ) );
        }
        elements.Add( element );
    }
    
    /// <summary>
    /// Does nothing when no element exists yet, so a component that arrives before any element is
    /// dropped.
    /// </summary>
    public void AddComponentToLastElement( Ivg component ) {
        if( elements.j() > 0 ) {
            Ivm last = ((Ivm)(elements.T( elements.j() - 1 )));
            last.d( component );
        }
    }
    
    /// <summary>
    /// Needs both an element and at least one component on it; otherwise the sub-component is
    /// dropped.
    /// </summary>
    public void AddSubComponentToLastComponent( Ivg subComponent ) {
        if( elements.j() > 0 ) {
            Ivm last = ((Ivm)(elements.T( elements.j() - 1 )));
            IvP components = last.C();
            if( components != null && components.e() > 0 ) {
                Ivg lastComponent = components.q( components.e() - 1 );
                lastComponent.m( subComponent );
            }
        }
    }
    
    public void FinishLastElement() {
        if( elements.j() > 0 ) {
            Ivm last = ((Ivm)(elements.T( elements.j() - 1 ))
            );
            last.gC();
        }
    }
    
    /// <summary>
    /// Serializes the last element in full into a fresh builder and stores that text back as the
    /// element's value.
    /// </summary>
    public void RebuildLastElementValue( EdiDelimiters delimiters ) {
        if( elements.j() > 0 ) {
            Ivm last = ((Ivm)(elements.T( elements.j() - 1 ))
            );
            TextBuilder output = new TextBuilder();
            last.l( delimiters, true, output );
            last.T( output.H() );
        }
    }
    
    /// <summary>
    /// Same rebuild as RebuildLastElementValue, applied to the last component of the last element.
    /// </summary>
    public void RebuildLastComponentValue( EdiDelimiters delimiters ) {
        if( elements.j() > 0 ) {
            Ivm last = ((Ivm)(elements.T( elements.j() - 1 ))
            );
            IvP components = last.C();
            if( components != null && components.e() > 0 ) {
                Ivg lastComponent = components.q( components.e() - 1 );
                TextBuilder output = new TextBuilder();
                lastComponent.A( delimiters, true, output );
                lastComponent.K( output.H() );
            }
        }
    }

    /// <summary>
    /// Write calls o() with each repetition index and leaves repeated elements at their last one;
    /// this sets every element back to 0.
    /// </summary>
    public void ResetRepetitions() {
        for( int index = 0;index < GetElementCount();
             index++ ) {
            GetElement( index ).o( 0 );
        }
    }
    
    /// <summary>
    /// Forces the slot at index, and any gap before it, to exist; throws if none could be obtained.
    /// </summary>
    public void EnsureElement( int index ) {
        if( GetOrCreateElement( index ) == null ) {
            throw Iul.K( this.GetName(), index );
        }
    }
    
    /// <summary>
    /// Only the first element whose e() matches is consulted; its QA() result is negated, and no
    /// match gives false.
    /// </summary>
    public override bool kz( string c ) {
        for( int index = 0;index < elements.j();
             index++ ) {
            Ivm element = ((Ivm)(elements.T( index ))
            );
            if( Iul.U( c, element.e() ) ) {
                return !(element.QA());
            }
        }
        return false;
    }

    public override string ToString() {
        return this.GetName();
    }

    /// <summary>
    /// The caller can skip leading elements with start, and full chooses between every element and
    /// the trimmed count. The first written element is preceded by delimiters.H() when that is
    /// nonzero, and any other element by i() unless i() is '\0'. With start 0 and H() equal to 0,
    /// every element is preceded by i(). Repetitions are joined with S(), and m() ends the segment
    /// unless it is '\0'.
    /// </summary>
    public void Write( EdiDelimiters delimiters, int start, bool full, TextBuilder output ) {
        output.hg( GetTag() );
        int end;
        if( full ) {
            end = GetElementCount();
        }
        else {
            end = GetUsedElementCount();
        }
 
        for( int index = start;index < end;
	     index++ ) {
            if( index != start || delimiters.H() == 0 ) {
                if( delimiters.i() != '\0' ) {
                    output.hg( delimiters.i() );
                }
            }
            else {
                output.hg( delimiters.H() );
            }
            Ivm element = GetElement( index );
            if( element != null ) {
                int repeatCount;
                if( full ) {
                    repeatCount = element.QM();
                }
                else {
                    repeatCount = element.QW();
                }
                // With a repeat count of zero, the element is written once without selecting a
                // repetition index.
                if( repeatCount > 0 ) {
                    for( int repeat = 0;repeat < repeatCount;
                         repeat++ ) {
                        element.o( repeat );
                        element.l( delimiters, full, output );
                        if( repeat < repeatCount - 1 ) {
                            output.hg( delimiters.S() );
                        }
                    }
                }
                else {
                    element.l( delimiters, full, output );
                }
            }
        }
        char terminator = delimiters.m();
        if( terminator != '\0' ) {
            output.hg( terminator );
        }
    }

    /// <summary>
    /// Needs both a schema and a validator, otherwise nothing is checked. Each element checks
    /// itself with its 1-based position.
    /// </summary>
    public void Validate( Ivw validator, bool ignoreTrailing ) {
        if( schema == null || validator == null ) {
            return;
        }
        int count = GetElementCount();
        for( int index = 0;index < count;
             index++ ) {
            Ivm element = GetElement( index );
            element.S( this, index + 1, validator );
            // The trailing-delimiter check applies only to the last element, and is skipped when
            // ignoreTrailing is set.
            if( !ignoreTrailing && index + 1 == count ) {
                if( element.QA() && element.QC() ) {
                    string message = "Segment has trailing delimiter.";
                    validator.s( 14, message, GetPosition(), GetTag(), "000", "8", "6", count );
                }
            }
        }
        // Only the first schema entry past the last element is checked for being required; with 6
        // entries and 4 elements, only the entry at index 4, reported as position 5, is checked.
        if( schema.j() > GetElementCount() ) {
		IvA missing = schema.G( GetElementCount() );
		if( !missing.m() ) {
			string message = "Data Element " + missing.K() + 
			       " is required, but it's missing.";
			validator.s( 10, message, GetPosition(), GetTag(), "000", "8", "1", 
			     GetElementCount() + 1 );
		}
        }
    }
    
    /// <summary>
    /// Checks against the passed schema instead of the segment's own. Missing entries and surplus
    /// elements are handled in separate branches, so one call reports at most one of the two kinds.
    /// </summary>
    public void ValidateAgainstSchema( EdifactSegment segmentSchema, Ivw validator ) {
        if( segmentSchema == null || validator == null ) {
            return;
        }
        for( int index = 0;index < GetElementCount();
             index++ ) {
            Ivm element = GetElement( index );
            element.b( segmentSchema.G( index ), index + 1, this, validator );
        }
        if( segmentSchema.j() > GetElementCount() ) {
		IvA missing = segmentSchema.G( GetElementCount() );
		{
		    if( !missing.m() ) {
			    string message = "Data Element " + missing.K() + 
			            " is required, but it's missing.";
			    validator.s( 10, message, GetPosition(), GetTag(), "000", "8",
                                          "1", GetElementCount() + 1 );
			}
        }
        }
        else {
            // Each surplus element is reported on its own; with 3 schema entries and 5 elements,
            // positions 4 and 5 get code 14.
            if( segmentSchema.j() < GetElementCount() ) {
                for( int index = segmentSchema.j();
                     index < GetElementCount();
                     index++ ) {
                    Ivm element = GetElement( index );
                    string message = "Element " + element.e() + 
                              " is not defined in the schema, but is present.";
                    validator.s( 14, message, GetPosition(), GetTag(), "000", "8", "13", index + 1 );
                }
            }
        }
    }
    
    /// <summary>
    /// A segment-level check through the schema with component position 0 runs first, then each
    /// element gets its rule check with its 1-based position.
    /// </summary>
    public void ValidateRules( Ivw validator ) {
        if( schema == null || validator == null ) {
            return;
        }
        schema.F( this, GetPosition(), GetTag(), 0, validator );
        for( int index = 0;index < GetElementCount();
             index++ ) {
            GetElement( index ).A( GetPosition(), GetTag(), index + 1, validator );
        }
    }
    
    /// <summary>
    /// Recursive check of one composite's components. Returns at once when the composite schema's
    /// H() is false, and skips everything when m() is true and the first component's H() is true.
    /// </summary>
    public static void ValidateComposite( EdiSegment segment, Ivw validator, Ivf compositeSchema, int elementPosition,
                          IvP components ) {
        if( compositeSchema == null || validator == null || components == null ||
                                   compositeSchema.H() == false ) {
            return;
        }
        Ivg component = null;
        if( compositeSchema.m() ) {
            if( components.e() <= 0 ) {
                return;
            }
            component = components.q( 0 );
            if( component.H() ) {
                return;
            }
        }
        // Entries whose H() is true are treated as nested composites and checked recursively, with
        // index + 1 as their element position; the others are checked as simple values.
        for( int index = 0;index < components.e();
             index++ ) {
            component = components.q( index );
            IvA componentSchema = compositeSchema.w( index );
            if( componentSchema != null ) {
                if( componentSchema.H() == false ) {
                    ValidateElementValue( segment, validator, ((IJO)(componentSchema)), component.l(), elementPosition,
                                        index + 1 );
                }
                else {
                    ValidateComposite( segment, validator, ((Ivf)(componentSchema)), index + 1, component );
                }
            }
            else {
                string message = "Component at " + index + 
                           " is not required, but is present.";
                validator.s( 0, message, segment.GetPosition(), segment.GetTag(), "000", "8",
                                       "13", elementPosition );
            }
        }
        // As with elements, only the first missing component is checked for being required, with
        // code 13.
        if( compositeSchema.b() > components.e() ) {
		IvA missing = compositeSchema.w( components.e() );
		if( !missing.m() ) {
			string message = "Component " + missing.K() + 
		                " is required, but it's missing.";
			validator.s( 13, message, segment.GetPosition(), segment.GetTag(), "000", "8",
                                       "1", elementPosition );
        	}
        }
    }
    
    /// <summary>
    /// The length and enumeration checks run independently, so one value can produce two reports.
    /// </summary>
    public static void ValidateElementValue( EdiSegment segment, Ivw validator, IJO elementSchema, string value,
                           int elementPosition, int componentPosition ) {
        if( validator == null || elementSchema == null ) {
            return;
        }   
        if( !IsLengthValid( value, elementSchema.b(), elementSchema.Qt(), elementSchema.m() ) ) {
            int length = (value == null) ? 0 : value.Length;
            string message = "Value for field " + elementSchema.K() + " has length (" + length +
                                               ") outside of range [" + elementSchema.b() + "," + elementSchema.Qt() + "].";
            // Code "4" means the value is too short and "5" means too long. A null value
            // counts as length zero here.
            validator.s( 11, message, segment.GetPosition(), segment.GetTag(), "000", "8",
                                    (length < elementSchema.b()) ? "4" : "5",
                                    elementPosition );
        }
        // Values not accepted by e() are reported with code 12 and reason "7".
        if( !elementSchema.e( value ) ) {
       	    string message = "Value for field " + elementSchema.K() + " has value (" + value +
                                ") not included in enumeration.";
            validator.s( 12, message, segment.GetPosition(), segment.GetTag(), "000", "8",
                                    "7", elementPosition );
        }
    }
    
    /// <summary>
    /// A null value is valid only when optional, and an empty value is valid when optional even if
    /// below minLength. A maxLength of 0 or less means no upper limit. With min 2 and max 5, "ABC"
    /// passes, "A" fails as too short and "ABCDEF" fails as too long.
    /// </summary>
    private static bool IsLengthValid( string value, int minLength, int maxLength, bool optional ) {
        if( value == null ) {
            return optional;
        }
        if( value.Length <= 0 && optional ) {
            return true;
        }
        if( value.Length < minLength ) {
            return false;
        }
        if( maxLength > 0 && value.Length > maxLength ) {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// An existing non-null element is returned as is. A null slot inside the list is replaced at
    /// its index. An index past the end is padded with new elements, each given the schema for its
    /// own index. With 2 elements and index 4, fillers go in at 2 and 3 and the new element at 4.
    /// </summary>
    private Ivm GetOrCreateElement( int index ) {
        int count = elements.j();
        Ivm element = null;
        if( index < count ) {
            element = ((Ivm)(elements.T( index )));
        }
        if( element == null ) {
            Ivm created = new Ivm();
            ApplyElementSchema( index, created );
            if( index < count ) {
                elements.x( created, index );
            }
            else {
                if( index >= count ) {
                    for( int fill = count;fill < index;
                         fill++ ) {
                        Ivm filler = new Ivm();
                        ApplyElementSchema( fill, filler );
                        elements.Add( filler );
                    }
                    elements.Add( created );
                }
            }
            element = ((Ivm)(elements.T( index )));
        }
        return element;
    }
    
    /// <summary>
    /// With no schema, the new element keeps whatever defaults it was built with.
    /// </summary>
    private void ApplyElementSchema( int index, Ivm element ) {
        if( schema != null ) {
            IvA elementSchema = schema.G( index );
            element.b( elementSchema );
        }
    }

}


internal sealed partial class IlC : uK {

    /// <summary>
    /// Each call returns a fresh segment with no schema or tag; Reset is what makes it usable.
    /// </summary>
    public EdiSegment Create() {
        return new EdiSegment();
    }

}


/// <summary>
/// All three constructors pass "edi.dat" as the base's third argument; the parameterless one also
/// supplies an empty string and "X12".
/// </summary>
internal sealed class EdiSchemaData : Ivx {

    public EdiSchemaData() : base( "", "X12",
                           "edi.dat" ) {
    }
    
    public EdiSchemaData( byte[] data, string name ) : base( data, name, "edi.dat" ) {
    }

    public EdiSchemaData( string path, string name ) : base( path, name, "edi.dat" ) {
    }

}


/// <summary>
/// Both fields start as empty strings rather than null, though the two-argument constructor and the
/// setters can still store null.
/// </summary>
internal sealed class NameValuePair : uK {

    private string name = "";
    private string value = "";
    
    public NameValuePair() {
    }
    
    public NameValuePair( string name, string value ) {
        this.name = name;
        this.value = value;
    }

    public string GetName() {
        return name;
    }
    
    public string GetValue() {
        return value;
    }
    
    public void SetName( string newName ) {
        name = newName;
    }
    
    public void SetValue( string newValue ) {
        value = newValue;
    }

}
}
