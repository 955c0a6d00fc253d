using System;

using SBHTTPClient;


namespace sbx200N {
public class RESTClientCore : Pl
{
    public RESTClientCore(object e, object h) : base(e, h) {
    }
    
    public override void oh() => base.oh();

    public void PostJSON(string e, string h) {
        RESTClientCore o = this;
        o.QX().jH("application/json");
        ((Pl)o).M(e, h);
    }
    
    public void PutJSON(string e, string h) {
        RESTClientCore o = this;
        o.QX().jH("application/json");
        o.I(e, h);
    }

    public void PostXML(string e, string h) {
        RESTClientCore o = this;
        o.QX().jH("application/xml");
        ((Pl)o).M(e, h);
    }
    
    public void PutXML(string e, string h) {
        RESTClientCore o = this;
        o.QX().jH("application/xml");
        o.I(e, h);
    }

    /// <summary>
    /// Every instance returns the same static MetaClass instance.
    /// </summary>
    public override Dr.Az oB() => MetaClass.Instance;

    public class MetaClass : Pl.AP
    {
        internal static readonly MetaClass Instance;
        public MetaClass() { }
        
        public override Type oR() => typeof(RESTClientCore);
        
        static MetaClass()
        {
            Instance = new MetaClass();
        }
        public override object C(object e, object h) => new RESTClientCore(e, h);
        public override void on() => base.on();
        public override void ov() => base.ov();
    }
}
}
