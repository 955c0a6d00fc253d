using System;
namespace nsoftware.InEDI {
  /// <summary>The GISB payload of a post; wraps the engine's object Iln.</summary>
  public sealed class GISBData {
    private ibe160C.Iln obj;

    internal GISBData(ibe160C.Iln obj) {
      this.obj = obj;
    }

    internal ibe160C.Iln Unwrap() {
      return obj;
    }
  }

  /// <summary>An extra form field of a GISB post (name and value); wraps the engine's IlY.</summary>
  public sealed class GISBElement {
    private ibe160C.IlY obj;

    internal GISBElement(ibe160C.IlY obj) {
      this.obj = obj;
    }

    internal ibe160C.IlY Unwrap() {
      return obj;
    }
  }

  /// <summary>The extra form fields of a GISB post (a view over the component's list).</summary>
  public sealed class GISBElementList : System.Collections.ObjectModel.Collection<GISBElement> {
    internal GISBElementList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<GISBElement>(list, readOnly, item => new GISBElement((ibe160C.IlY)item), element => element.Unwrap())) {
    }
  }

  public class InEDIGisbsenderException : InEDIException {
    internal InEDIGisbsenderException(ibe160C.EdiEngineException e) : base(e) {
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutGisbsenderTypeEditor : ibe160C.I {
    public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      return be(97, context, provider, value);
    }
  }
}
