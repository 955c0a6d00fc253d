/*
 * Defines a signature item with a type, an option, a text and a property store, plus a list of
 * such items, and a derived item and list pair. Property reads for names that JiH.FV accepts come
 * from objectList through JiH.c when zq.ka returns true for objectList, and otherwise from
 * propertyStore. Writes for those names go only to propertyStore. The constructor and xA set the
 * same defaults. ES copies the type, option and text from a source of the same class.
 */
namespace velsaNo {
  using System.Collections;

  using sbx240D;

  using sbx240C;

  [aJ("XMLSignature", 1803, "")]
  public class Jic : Gi {

    protected internal short signatureType;
    protected internal short signatureOption;
    protected internal string signatureText;
    protected internal Jis propertyStore;
    protected internal SBXMLSig.TElXMLObjectList objectList;

    /// <summary>
    /// A name is handled if either the base class or JiH.FV accepts it.
    /// </summary>
    protected internal override bool EH(string propertyName) => base.EH(propertyName)||JiH.FV(propertyName);
    protected internal override string Ed(string propertyName) {
      if (JiH.FV(propertyName)) {
        // Reads use objectList first and fall back to propertyStore only when zq.ka rejects
        // objectList.
        if (zq.ka(objectList)) return JiH.c(objectList, propertyName);
        else return propertyStore.M(propertyName);
      }
      else return base.Ed(propertyName);
    }
    protected internal override void d(string propertyName, string value) {
      // Writes never touch objectList.
      if (JiH.FV(propertyName)) propertyStore.a(propertyName, value);
      else base.d(propertyName, value);
    }

    public override void xA() {
      base.xA();
      // These defaults match the constructor, but propertyStore is kept and passed to b rather
      // than replaced.
      signatureType = 4;
      signatureOption = 0;
      signatureText = "";
      propertyStore.b();
      objectList = null;
    }
    public override aw xV() => new Jic();
    public override void ES(aw source) {
      if (!(source is Jic)) aT.c();
      // Only the type, option and text are copied; propertyStore and objectList stay as they are
      // in the target.
      signatureType = (source as Jic).signatureType;
      signatureOption = (source as Jic).signatureOption;
      signatureText = (source as Jic).signatureText;
      base.ES(source);
    }

    /// <summary>
    /// The type is stored as a short and is converted through JiH.s on read and JiH.I on write.
    /// </summary>
    public int I() => JiH.s(signatureType);
    public void e([ar("XMLSignatureType")] int value) => signatureType = JiH.I(value);

    public string a() => signatureText;
    public void o(string value) => signatureText = value;

    public Jic() {
      signatureType = 4;
      signatureOption = 0;
      signatureText = "";
      propertyStore = new Jis();
      objectList = null;
    }

    public override void xC() {
      // The field is copied into an object local because a ref argument must match the parameter
      // type exactly.
      object store = propertyStore;
      aT.j(ref store);
      propertyStore = (Jis)store;
      propertyStore = null;
      objectList = null;
      base.xC();
    }

    [ar("XMLSignatureType")]
    public int U {
      get => I();
      set => e(value);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string w() => a();

    [System.Runtime.CompilerServices.SpecialName]
    public void j(string value) => o(value);
  }

  [ad("XMLSignatureList", "XMLSignature")]
  public class JiT : Gr, System.Collections.IList {
    public override ac xy() => new JiT();
    /// <summary>
    /// This list creates plain Jic items for new entries.
    /// </summary>
    public override aw xg() => new Jic();
    /// <summary>
    /// The item from c is cast to Jic, which xg guarantees for entries this list creates.
    /// </summary>
    public Jic L(int index) {
      return (Jic)(c(index));
    }
    public override void Ep(ac source) {
      if (!(source is JiT)) aT.c();
      base.Ep(source);
    }
  }

  [aJ("XAdESSignature", 1804, "")]
  public class Jiq : Jic {
    /// <summary>
    /// Returning Jiq here keeps the subclass when xV is used to produce a new instance.
    /// </summary>
    public override aw xV() => new Jiq();
    public override void ES(aw source) {
      if (!(source is Jiq)) aT.c();
      base.ES(source);
    }
  }

  [ad("XAdESSignatureList", "XAdESSignature")]
  public class Jib : JiT {
    public override ac xy() => new Jib();
    /// <summary>
    /// New entries in this list are Jiq items, so kr can cast them without changing ES.
    /// </summary>
    public override aw xg() => new Jiq();
    public Jiq kr(int index) {
      return (Jiq)(c(index));
    }
    public override void Ep(ac source) {
      if (!(source is Jib)) aT.c();
      base.Ep(source);
    }
  }
}
