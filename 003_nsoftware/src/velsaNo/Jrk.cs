/*
 * Holds a record with a protocol version, a name, three generic values, an id, two integer codes,
 * a mode, an index and two JrN name identifiers, with get and set pairs for each. Unlike its
 * sibling classes it has no ReadFrom or StoreTo of its own. Clear sets the defaults, and ES copies
 * most fields from another Jrk. The two name identifiers are set from text through Jrw.HY.R().U
 * and can also be reached directly through FirstNameIDInfo and SecondNameIDInfo.
 */
using System;

namespace velsaNo
{
    public class Jrk : aw
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public Jrk() : base()
        {
            // Both JrN objects have to exist before Clear runs, because Clear calls f() on each of
            // them.
            this.firstNameID = new JrN();
            this.secondNameID = new JrN();
            this.Clear();
        }
        protected internal string protocolVersion = new string((char)0, 0);
        protected internal string name = new string((char)0, 0);
        protected internal bool keyInfoConfirmation = false;
        protected internal int mode = 0;
        protected internal string firstValue = new string((char)0, 0);
        protected internal string secondValue = new string((char)0, 0);
        protected internal string thirdValue = new string((char)0, 0);
        protected internal string id = new string((char)0, 0);
        protected internal int evidenceType = 0;
        protected internal JrN firstNameID;
        protected internal JrN secondNameID;
        protected internal int index = 0;
        public override aw xV() { return new Jrk(); }
        public void Clear()
        {
            Jrk b = this;
            // Clear sets three non-empty defaults: protocol version "2.0", index -1 and mode 2.
            // Everything else becomes empty, false or zero.
            b.protocolVersion = "2.0";
            b.keyInfoConfirmation = false;
            b.firstValue = "";
            b.thirdValue = "";
            b.id = "";
            b.name = "";
            b.secondValue = "";
            b.evidenceType = 0;
            b.index = -1;
            b.secondNameID.f();
            b.firstNameID.f();
            b.mode = 2;
        }
        public override void ES(aw source)
        {
            if (!(source is Jrk))
                aT.c();

            // mode and index are not copied here, so they keep whatever values this object already
            // had.
            this.protocolVersion = ((Jrk)source).ProtocolVersion();
            this.keyInfoConfirmation = ((Jrk)source).KeyInfoConfirmation();
            this.firstValue = ((Jrk)source).FirstValue();
            this.thirdValue = ((Jrk)source).ThirdValue();
            this.id = ((Jrk)source).Id();
            this.name = ((Jrk)source).Name();
            this.secondValue = ((Jrk)source).SecondValue();
            // The name identifiers are copied into this object's own JrN instances through ES.
            secondNameID.ES(((Jrk)source).secondNameID);
            firstNameID.ES(((Jrk)source).firstNameID);
            this.evidenceType = ((Jrk)source).EvidenceType();
        }
        public string GetProtocolVersion()
        {
            return protocolVersion;
        }
        public void SetProtocolVersion(string value)
        {
            this.protocolVersion = value;
        }
        public string GetName()
        {
            return name;
        }
        public void SetName(string value)
        {
            this.name = value;
        }
        public bool GetKeyInfoConfirmation()
        {
            return keyInfoConfirmation;
        }
        public void SetKeyInfoConfirmation(bool value)
        {
            this.keyInfoConfirmation = value;
        }
        public int GetMode()
        {
            return this.mode;
        }
        public void SetMode(int value)
        {
            this.mode = value;
        }
        public string GetFirstValue()
        {
            return firstValue;
        }
        public void SetFirstValue(string value)
        {
            this.firstValue = value;
        }
        public string GetSecondValue()
        {
            return this.secondValue;
        }
        public void SetSecondValue(string value)
        {
            this.secondValue = value;
        }
        public string GetThirdValue()
        {
            return thirdValue;
        }
        public void SetThirdValue(string value)
        {
            this.thirdValue = value;
        }
        public string GetId()
        {
            return this.id;
        }
        public void SetId(string value)
        {
            this.id = value;
        }
        public int GetEvidenceType()
        {
            return evidenceType;
        }
        public void SetEvidenceType(int value)
        {
            this.evidenceType = value;
        }
        public string GetFirstNameID()
        {
            return firstNameID.ToString();
        }
        public void SetFirstNameID(string data)
        {
            // Passes the text and this object's first JrN to Jrw.HY.R().U; the field itself is not
            // reassigned.
            Jrw.HY.R().U(data, this.firstNameID);
        }
        public string GetSecondNameID()
        {
            return secondNameID.ToString();
        }
        public void SetSecondNameID(string data)
        {
            // The same call is used for the second JrN.
            Jrw.HY.R().U(data, this.secondNameID);
        }
        public int GetIndex()
        {
            return index;
        }
        public void SetIndex(int value)
        {
            this.index = value;
        }
        public override void xC()
        {
            // Each JrN goes by reference through aT.j in turn and is cast back, and base.xC runs
            // only after both.
            object temp = firstNameID;
            aT.j(ref temp);
            firstNameID = (JrN)temp;
            temp = secondNameID;
            aT.j(ref temp);
            secondNameID = (JrN)temp;

            base.xC();
        }
        [System.Runtime.CompilerServices.SpecialName] public bool KeyInfoConfirmation() { var b = this; return b.GetKeyInfoConfirmation(); }
        [System.Runtime.CompilerServices.SpecialName] public void KeyInfoConfirmation(bool value) { var b = this; b.SetKeyInfoConfirmation(value); }
        [System.Runtime.CompilerServices.SpecialName] public int Mode() { var b = this; return b.GetMode(); }
        [System.Runtime.CompilerServices.SpecialName] public void Mode(int value) { var b = this; b.SetMode(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Id() { var b = this; return b.GetId(); }
        [System.Runtime.CompilerServices.SpecialName] public void Id(string value) { var b = this; b.SetId(value); }
        [System.Runtime.CompilerServices.SpecialName] public string ProtocolVersion() { var b = this; return b.GetProtocolVersion(); }
        [System.Runtime.CompilerServices.SpecialName] public void ProtocolVersion(string value) { var b = this; b.SetProtocolVersion(value); }
        [System.Runtime.CompilerServices.SpecialName] public string Name() { var b = this; return b.GetName(); }
        [System.Runtime.CompilerServices.SpecialName] public void Name(string value) { var b = this; b.SetName(value); }
        [System.Runtime.CompilerServices.SpecialName] public string FirstValue() { var b = this; return b.GetFirstValue(); }
        [System.Runtime.CompilerServices.SpecialName] public void FirstValue(string value) { var b = this; b.SetFirstValue(value); }
        [System.Runtime.CompilerServices.SpecialName] public int EvidenceType() { var b = this; return b.GetEvidenceType(); }
        [System.Runtime.CompilerServices.SpecialName] public void EvidenceType(int value) { var b = this; b.SetEvidenceType(value); }
        [System.Runtime.CompilerServices.SpecialName] public string SecondValue() { var b = this; return b.GetSecondValue(); }
        [System.Runtime.CompilerServices.SpecialName] public void SecondValue(string value) { var b = this; b.SetSecondValue(value); }
        [System.Runtime.CompilerServices.SpecialName] public string ThirdValue() { var b = this; return b.GetThirdValue(); }
        [System.Runtime.CompilerServices.SpecialName] public void ThirdValue(string value) { var b = this; b.SetThirdValue(value); }
        /// <summary>
        /// Index has only a getter wrapper; SetIndex is the way to change it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public int Index() { var b = this; return b.GetIndex(); }
        /// <summary>
        /// These return the held JrN objects themselves, not copies, so changes made through them
        /// show up in this record.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public JrN FirstNameIDInfo() { return firstNameID; }
        [System.Runtime.CompilerServices.SpecialName] public JrN SecondNameIDInfo() { return secondNameID; }
    }
}
