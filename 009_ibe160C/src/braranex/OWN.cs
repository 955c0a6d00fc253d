namespace braranex
{
    #region Imports


    #endregion

    #region OWN

    /// <summary>
    ///  This represents a single X12 transaction between a Start
    ///  statement (ST) and an end statement (SE).
    /// </summary>
    internal sealed class OWN : ORt
    {
        #region Attributes

        /// <summary>
        /// The index of the Transaction
        /// </summary>
        private int index;

        /// <summary>
        /// The transaction schema.
        /// </summary>
        private OdO schema;

        /// <summary>
        /// The Transaction ID.
        /// </summary>
        private dk transactionId;

        /// <summary>
        /// Segments.
        /// </summary>
        private fL segments;

        /// <summary>
        /// Transaction purpose.
        /// </summary>
        private dk purpose;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Creates a new <see cref="OWN"/> instance.
        /// </summary>
        public OWN()
        {
            transactionId = new dk();
            segments = new fL();
            purpose = new dk();

            schema = null;
            index = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the transaction.
        /// </summary>
        /// <param name="transactionSchema">The transaction schema.</param>
        public void Q(OdO transactionSchema)
        {
            schema = transactionSchema;
            index = 0;
            if (schema != null)
            {
                transactionId.d(schema.JN());
            }
            else
            {
                transactionId.w();
            }

            segments.Clear();
            purpose.w();
        }

        /// <summary>
        /// Gets the segment array.
        /// </summary>
        public fL d()
        {
            return segments;
        }

        /// <summary>
        /// Gets the transaction index.
        /// </summary>
        public int b()
        {
            return index;
        }

        /// <summary>
        /// Sets the transaction index
        /// </summary>
        /// <param name="value">The index of the transaction.</param>
        public void w(int value)
        {
            index = value;
        }

        /// <summary>
        /// Gets the transaction schema.
        /// </summary>
        public OdO L()
        {
            return schema;
        }

        /// <summary>
        /// Sets the transaction schema.
        /// </summary>
        /// <param name="transactionSchema">The transaction schema.</param>
        public void v(OdO transactionSchema)
        {
            // The assignment happens before the null check, so passing null detaches the schema
            // while leaving every segment's own schema as it was.
            schema = transactionSchema;

            if (schema == null)
            {
                return;
            }

            if (X() > 0)
            {
                for (int i = 0; i < X(); i++)
                {
                    // Segments past the end of the schema keep whatever schema they had; only the
                    // first schema.k() positions are rebound.
                    if (i >= schema.k())
                    {
                        break;
                    }
                    ORJ segment = u(i);
                    segment.n(schema.t(i));
                }
            }
        }

        /// <summary>
        /// Gets the transaction type.
        /// </summary>
        public string Q()
        {
            if (schema == null)
            {
                return "";
            }

            ONz header = schema.o();

            // A type is reported only when the header has exactly two parts; any other header
            // yields an empty string.
            if ((header != null) && (header.R() == 2))
            {
                return header.t();
            }
            return "";
        }

        /// <summary>
        /// Gets the transaction name.
        /// </summary>
        public string R()
        {
            if (schema != null)
            {
                return schema.t();
            }
            // With no schema the transaction ID stands in for the name, so error messages built
            // from R() still identify the transaction.
            return w();
        }

        /// <summary>
        /// Gets the transaction ID.
        /// </summary>
        public string w()
        {
            return transactionId.h();
        }

        /// <summary>
        /// Sets the transaction ID.
        /// </summary>
        /// <param name="id">The transaction ID.</param>
        public void e(string id)
        {
            transactionId.d(id);
        }

        /// <summary>
        /// The transaction purpose.
        /// </summary>
        public string n()
        {
            return purpose.h();
        }

        /// <summary>
        /// Sets the transaction purpose.
        /// </summary>
        /// <param name="value">The transaction purpose.</param>
        public void h(string value)
        {
            purpose.d(value);
        }

        /// <summary>
        /// Looks up a segment by its name.
        /// </summary>
        /// <param name="name">The name of the segment.</param>
        public ORJ c(string name)
        {
            for (int i = 0; i < segments.e(); i++)
            {
                ORJ segment = (ORJ)segments.d(i);
                // A segment matches on either of its two names, and the first match in order wins
                // when names repeat.
                if (OUy.L(name, segment.a()) || OUy.L(name, segment.S()))
                {
                    return segment;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the segment at a particular position.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        public ORJ u(int position)
        {
            return (ORJ)segments.d(position);
        }

        /// <summary>
        /// Gets the segment count.
        /// </summary>
        public int X()
        {
            return segments.e();
        }

        /// <summary>
        /// Counts segments up to the last one that carries data: trailing null segments, and
        /// flagged segments with no occurrences, are dropped. For example, five segments where the
        /// last two are empty give 3; all empty gives 0.
        /// </summary>
        public int P()
        {
            int count = X();
            while (count > 0)
            {
                ORJ segment = u(count - 1);
                if ((segment == null) || (segment.mw() && (segment.d() <= 0)))
                {
                    count--;
                    continue;
                }
                break;
            }
            return count;
        }

        /// <summary>
        /// Returns the last Segment, or null if there isn't one.
        /// </summary>
        public ORJ S()
        {
            if (segments.e() > 0)
            {
                return (ORJ)segments.d(segments.e() - 1);
            }
            return null;
        }

        /// <summary>
        /// Returns true if the Segment at specified index has a value.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        public bool a(int position)
        {
            if ((position < 0) || (position >= X()))
            {
                return false;
            }
            ORJ segment = u(position);
            // Out-of-range positions report false instead of throwing, unlike the getters and
            // setters below.
            return !OUy.d(segment.Q());
        }

        /// <summary>
        /// Gets the value of the segment.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        /// <param name="result">The dynamic string to store the value.</param>
        public void j(int position, dk result)
        {
            if ((position < 0) || (position >= X()))
            {
                // Reading past the end throws rather than growing the list; only the setters
                // create segments.
                throw OUy.t(R(), position);
            }
            ORJ segment = u(position);
            result.P(segment.Q());
        }

        /// <summary>
        /// Sets a numeric value on the segment.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        /// <param name="value">The numeric value.</param>
        public void o(int position, int value)
        {
            dk text = new dk();
            text.a(value);
            n(position, text.h());
        }

        /// <summary>
        /// Sets the value of a data element.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        /// <param name="elementIndex">The data element index within the segment (0 based)</param>
        /// <param name="value">The value of the data element.</param>
        public void h(int position, int elementIndex, string value)
        {
            // Writing to a position beyond the end pads the list with empty segments, so setting
            // position 5 on a two-segment transaction leaves six segments.
            ORJ segment = GetOrCreateSegment(position);
            if (segment == null)
            {
                throw OUy.t(R(), position);
            }
            // Element writes go through when the segment has no schema or when z() holds; n()
            // below requires the opposite of z(), so the two setters accept disjoint segment
            // kinds.
            if (segment.X() == null || segment.z())
            {
                segment.j(elementIndex, value);
                return;
            }
            throw OUy.k(R(), position);
        }

        /// <summary>
        /// Sets the value of the specified Segment.
        /// </summary>
        /// <param name="position">The position of the segment.</param>
        /// <param name="value">The value of the segment.</param>
        public void n(int position, string value)
        {
            ORJ segment = GetOrCreateSegment(position);
            if (segment == null)
            {
                throw OUy.t(R(), position);
            }
            else
                if (!segment.z())
                {
                    segment.Q(value);
                }
                else
                {
                    throw OUy.a(R(), position);
                }
        }

        /// <summary>
        /// Returns the schema of the Segment at the specified index.
        /// </summary>
        /// <param name="position">The index of the segment.</param>
        public OOz F(int position)
        {
            if (schema == null)
            {
                return null;
            }
            else
            {
                return schema.t(position);
            }
        }

        /// <summary>
        /// Adds a Segment to this transaction.
        /// </summary>
        /// <param name="segment">THe segment to add</param>
        public void I(ORJ segment)
        {
            // Unnamed segments get a name built from the transaction ID and their 1-based
            // position, taken before the add, so the third segment added is numbered 3.
            if (OUy.d(segment.a()))
            {
                dk name = new dk();

                OUy.v(w(), X() + 1, name);
                segment.o(name.h());
            }
            segments.Add(segment);
        }

        /// <summary>
        /// Adds the specified element to the Segment at the end of this transaction.
        /// </summary>
        /// <param name="element">The element to add</param>
        public void R(ORA element)
        {
            // With no segments the element is dropped without an error.
            if (segments.e() > 0)
            {
                ORJ last = (ORJ)segments.d(segments.e() - 1);
                last.R(element);
            }
        }

        public void j()
        {
            if (segments.e() > 0)
            {
                ORJ last = ((ORJ)segments.d(segments.e() - 1));
                last.CC();
            }
        }

        /// <summary>
        /// Rewrites the last Segment using the specified delimiters.
        /// </summary>
        /// <param name="settings">The delimiter settings.</param>
        public void b(OUg settings)
        {
            if (segments.e() > 0)
            {
                ORJ last = (ORJ)segments.d(segments.e() - 1);
                // The segment is written out and its raw value replaced by that text, so later
                // reads see the delimited form.
                dk text = new dk();
                last.b(settings, true, text);
                last.Q(text.h());
            }
        }

        /// <summary>
        /// Resets every Segment in the transaction to its first occurrence.
        /// </summary>
        public void I()
        {
            for (int i = 0; i < X(); i++)
            {
                ORJ segment = u(i);
                // Occurrence index 0 is the first repeat; writing moves this index, so call this
                // after Y() before reading values again.
                segment.a(0);
            }
        }

        /// <summary>
        /// Makes sure a Segment exists at the specified index.
        /// </summary>
        /// <param name="position">The index of the segment.</param>
        public void g(int position)
        {
            if (GetOrCreateSegment(position) == null)
            {
                throw OUy.t(R(), position);
            }
        }

        /// <summary>
        /// Returns true if the transaction contains a segment with the specified name.
        /// </summary>
        /// <param name="name">The name of the segment (like ST)</param>
        public override bool ir(string name)
        {
            for (int i = 0; i < segments.e(); i++)
            {
                ORJ segment = (ORJ)segments.d(i);
                if (OUy.L(name, segment.a()))
                {
                    // Only the first segment with the name counts; if that one is flagged by mn(),
                    // the result is false even when a later one with the same name is not.
                    return !segment.mn();
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the name of the transaction.
        /// </summary>
        public override string ToString()
        {
            return R();
        }

        /// <summary>
        /// Writes the transaction using the specified delimiters.
        /// </summary>
        /// <param name="settings">The delimiter settings.</param>
        /// <param name="includeEmpty">True to include trailing empty segments.</param>
        /// <param name="result">The dynamic string to store the results.</param>
        public void Y(OUg settings, bool includeEmpty, dk result)
        {
            result.P(w());

            // Without includeEmpty, trailing empty segments are left out entirely, not written as
            // empty delimiters.
            int count = includeEmpty ? X() : P();
            for (int i = 0; i < count; i++)
            {
                // The first segment may use a distinct separator from settings.a(); when that is
                // zero, every segment uses settings.k().
                if (i != 0 || settings.a() == 0)
                {
                    result.Q(settings.k());
                }
                else
                {
                    result.Q(settings.a());
                }

                ORJ segment = u(i);
                if (segment != null)
                {
                    // includeEmpty writes every occurrence slot, otherwise only the filled ones; a
                    // segment with zero repeats is still written once.
                    int repeats = includeEmpty ? segment.I() : segment.d();
                    if (repeats > 0)
                    {
                        for (int repeat = 0; repeat < repeats; repeat++)
                        {
                            // Writing moves the segment's current occurrence and leaves it on the
                            // last one written.
                            segment.a(repeat);
                            segment.b(settings, includeEmpty, result);
                            if (repeat < repeats - 1)
                            {
                                result.Q(settings.Y());
                            }
                        }
                    }
                    else
                    {
                        segment.b(settings, includeEmpty, result);
                    }
                }
            }

            char terminator = settings.I();
            // A zero terminator means none is appended.
            if (terminator != '\0')
            {
                result.Q(terminator);
            }
        }

        /// <summary>
        /// Validates the segments of the transaction.
        /// </summary>
        /// <param name="validation">The validation object to populate</param>
        /// <param name="skipTrailingCheck">True to skip the trailing delimiter check.</param>
        public void k(ORp validation, bool skipTrailingCheck)
        {
            if ((schema == null) || (validation == null))
            {
                return;
            }

            int count = X();
            for (int i = 0; i < count; i++)
            {
                ORJ segment = u(i);
                segment.L(this, i + 1, validation);
                // The trailing-delimiter finding applies only to the final segment, and its
                // position is the total segment count.
                if (!skipTrailingCheck && (i + 1 == count) && segment.mn() && segment.mw())
                {
                    string message = "Segment has trailing delimiter.";
                    validation.A(14, message, b(), w(), "000", "8", "6", count);
                }
            }

            // Only the first missing schema slot is checked, so at most one missing-item finding
            // is raised even if several required slots are absent.
            if (schema.k() > X())
            {
                OOz missing = schema.t(X());
                if (!missing.n())
                {
                    dk text = new dk();
                    text.d("Data Element ");
                    text.P(missing.g());
                    text.P(" is required, but it's missing.");
                    validation.A(10, text.h(), b(), w(), "000", "8", "1", X() + 1);
                }
            }
        }

        /// <summary>
        /// Emits a set of non-conformities for this transaction.
        /// </summary>
        /// <param name="transactionSchema">The XML transaction schema to validate the findings.</param>
        /// <param name="validation">The conformity object.</param>
        public void X(OdO transactionSchema, ORp validation)
        {
            if ((transactionSchema == null) || (validation == null))
            {
                return;
            }

            int i;
            for (i = 0; i < X(); i++)
            {
                ORJ segment = u(i);
                segment.L(transactionSchema.t(i), i + 1, this, validation);
            }

            // Same missing-slot check as k(), but against the schema passed in rather than the one
            // attached.
            if (transactionSchema.k() > X())
            {
                OOz missing = transactionSchema.t(X());
                if (!missing.n())
                {
                    dk text = new dk();
                    text.d("Data Element ");
                    text.P(missing.g());
                    text.P(" is required, but it's missing.");
                    validation.A(10, text.h(), b(), w(), "000", "8", "1", X() + 1);
                }
            }
            else if (transactionSchema.k() < X())
            {
                dk text = new dk();
                // Every segment beyond the schema's length is reported individually with its
                // 1-based position.
                for (i = transactionSchema.k(); i < X(); i++)
                {
                    ORJ segment = u(i);
                    text.w();
                    text.d("Element ");
                    text.P(segment.a());
                    text.P(" is not defined in the schema, but is present.");
                    validation.A(14, text.h(), b(), w(), "000", "8", "13", i + 1);
                }
            }
        }

        /// <summary>
        /// Emits a set of non-conformities for this transaction.
        /// </summary>
        /// <param name="validation">The validation object.</param>
        public void j(ORp validation)
        {
            if ((schema == null) || (validation == null))
            {
                return;
            }

            // The schema-level check runs once with position 0 before the per-segment checks,
            // which use 1-based positions.
            schema.I(this, b(), w(), 0, validation);
            for (int i = 0; i < X(); i++)
            {
                ORJ segment = u(i);
                segment.I(b(), w(), i + 1, validation);
            }
        }

        /// <summary>
        /// Emits a set of non-conformities for the composite within the specified segment.
        /// </summary>
        /// <param name="transaction">The transaction containing the composite.</param>
        /// <param name="validation">The validation object.</param>
        /// <param name="compositeSchema">The schema of the composite.</param>
        /// <param name="elementIndex">The data element index (1 based)</param>
        /// <param name="composite">The composite to validate.</param>
        public static void e(OWN transaction, ORp validation, ORk compositeSchema, int elementIndex, ORM composite)
        {
            if ((compositeSchema == null) || (validation == null) || (composite == null) || (!compositeSchema.a()))
            {
                return;
            }

            ORA component = null;
            // When n() holds and the composite is empty, or its first component reports M(), the
            // whole composite is skipped without findings.
            if (compositeSchema.n())
            {
                if (composite.b() <= 0)
                {
                    return;
                }
                component = composite.R(0);
                if (component.M())
                {
                    return;
                }
            }

            dk text = new dk();
            for (int i = 0; i < composite.b(); i++)
            {
                component = composite.R(i);
                OLL componentSchema = compositeSchema.w(i);
                if (componentSchema != null)
                {
                    x(transaction, validation, componentSchema, component.P(), elementIndex, i + 1);
                }
                else
                {
                    text.w();
                    text.d("Component at ");
                    // This position is the 0-based loop index, while elementIndex in the same
                    // finding is 1-based.
                    text.a(i);
                    text.P(" is not required, but is present.");
                    validation.A(0, text.h(), transaction.b(), transaction.w(), "000", "8", "13", elementIndex);
                }
            }

            // As with segments, only the first absent component slot is examined.
            if (compositeSchema.g() > composite.b())
            {
                OLL missing = compositeSchema.w(composite.b());
                if (!missing.n())
                {
                    text.w();
                    text.d("Component ");
                    text.P(missing.g());
                    text.P(" is required, but it's missing.");
                    validation.A(13, text.h(), transaction.b(), transaction.w(), "000", "8", "1", elementIndex);
                }
            }
        }

        /// <summary>
        /// Gets a set of non-conformities for a specified value within a data element.
        /// </summary>
        /// <param name="transaction">The transaction triggering the non-conformity.</param>
        /// <param name="validation">The validation object.</param>
        /// <param name="elementSchema">The schema of the data element.</param>
        /// <param name="value">The value to validate.</param>
        /// <param name="segmentPosition">The segment index (1 based)</param>
        /// <param name="elementPosition">The data element index (1 based)</param>
        public static void x(OWN transaction, ORp validation, OLL elementSchema, string value, int segmentPosition, int elementPosition)
        {
            if (validation == null || elementSchema == null)
            {
                return;
            }

            dk text = new dk();
            dk valueText = new dk();
            valueText.d(value);

            // The length check and the enumeration check run independently, so one value can raise
            // both findings.
            if (!IsLengthInRange(valueText, elementSchema.L(), elementSchema.P(), elementSchema.n()))
            {
                text.d("Value for field ");
                text.P(elementSchema.g());
                text.P(" has length (");
                text.a(valueText.Q());
                text.P(") outside of range [");
                text.a(elementSchema.L());
                text.P(",");
                text.a(elementSchema.P());
                text.P("].");
                // Code "4" marks a value shorter than the minimum and "5" one longer than the
                // maximum.
                validation.A(11, text.h(), transaction.b(), transaction.w(), "000", "8", valueText.Q() < elementSchema.L() ? "4" : "5", segmentPosition);
            }

            if (!elementSchema.F(value))
            {
                text.w();
                text.d("Value for field ");
                text.P(elementSchema.g());
                text.P(" has value (");
                text.P(value);
                text.P(") not included in enumeration.");
                validation.A(12, text.h(), transaction.b(), transaction.w(), "000", "8", "7", segmentPosition);
            }
        }

        /// <summary>
        /// Returns True if the size of a value is within the specified parameters.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <param name="minLength">The minimum allowable characters.</param>
        /// <param name="maxLength">The maximum allowable characters.</param>
        /// <param name="optional">True if the value may be empty.</param>
        private static bool IsLengthInRange(dk value, int minLength, int maxLength, bool optional)
        {
            // An empty optional value passes regardless of the minimum.
            if (value.Q() <= 0 && optional)
            {
                return true;
            }

            if (value.Q() < minLength)
            {
                return false;
            }

            // A maximum of zero or less means no upper limit: length 50 with range [2,0] passes.
            if (maxLength > 0 && value.Q() > maxLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the segment at the specified position.
        /// </summary>
        /// <param name="position">The index of the segment.</param>
        private ORJ GetOrCreateSegment(int position)
        {
            int count = segments.e();
            ORJ segment = null;
            // An existing slot holding null is replaced in place, while a position past the end is
            // filled by appending.
            if (position < count)
            {
                segment = (ORJ)segments.d(position);
            }

            if (segment == null)
            {
                ORJ created = new ORJ();
                ApplySchema(position, created);
                if (position < count)
                {
                    segments.v(created, position);
                }
                else if (position >= count)
                {
                    for (int i = count; i < position; i++)
                    {
                        ORJ filler = new ORJ();
                        ApplySchema(i, filler);
                        segments.Add(filler);
                    }
                    segments.Add(created);
                }
                // Read back from the list so the caller gets the instance actually stored at that
                // position.
                segment = (ORJ)segments.d(position);
            }
            return segment;
        }

        /// <summary>
        /// Creates a new Segment, gets its schema if available.
        /// </summary>
        /// <param name="position">The segment index.</param>
        /// <param name="segment">The segment to be populated.</param>
        private void ApplySchema(int position, ORJ segment)
        {
            if (schema != null)
            {
                // The segment's schema comes from the schema position matching its own index.
                OOz segmentSchema = schema.t(position);
                segment.v(segmentSchema);
            }
        }

        #endregion
    }

    #endregion
}
