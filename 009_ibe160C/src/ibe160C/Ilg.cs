namespace ibe160C
{
    /// <summary>
    /// The class representing an EDI loop.
    /// </summary>
    internal sealed class Ilg : IlP
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ilg"/> class.
        /// </summary>
        public Ilg()
        {
            // Type code 3 marks the item as a loop. The name defaults to "*" until QI sets
            // another.
            this.QL(3);
            this.QI("*");
        }

        /// <summary>
        /// Gets the segment ID / tag for segments/loops.
        /// </summary>
        /// <returns>A string representing the segment ID / tag.</returns>
        public override string ps()
        {
            // The tag comes from the first child. When that child is a loop, this recurses, so
            // nested loops report the tag of their innermost first segment.
            if (this.pc(0))
            {
                return this.Qz(0).ps();
            }
            else if (this.S() > 0)
            {
                return this.QM(0).ps();
            }

            // A loop with no children has an empty tag.
            return "";
        }

        /// <summary>
        /// Converts the current loop into a printable representation.
        /// </summary>
        /// <returns>A string value "{[loop name][min occurences,max occurences]}" for loops.</returns>
        public override string ToString()
        {
            return "{ " + this.ps() + "[" + this.v() + "," + this.C() + "] }";
        }

        /// <summary>
        /// Serializes this item into an XML element.
        /// </summary>
        /// <returns>An <see cref="XmlElementNode"/> value; possibly null.</returns>
        public override XmlElementNode pc()
        {
            // The attributes are added in a fixed order: name, minOccurs, maxOccurs.
            EngineArrayList oaAttributes = new EngineArrayList();
            oaAttributes.Add(XmlNodeFactory.r("name", this.o()));
            oaAttributes.Add(XmlNodeFactory.P("minOccurs", this.v()));
            oaAttributes.Add(XmlNodeFactory.P("maxOccurs", this.C()));
            XmlElementNode result = XmlNodeFactory.K("loop", oaAttributes, "");
            // ...the sub-items.
            this.pE(result);
            return result;
        }
    }
}
