/*
 * Converts a parsed grammar file into an OdU spec tree. Convert labels the spec with the standard,
 * doc type and version, then hands the root span to ConvertRoot. ConvertSpan walks the rest of the
 * span tree recursively and wraps any span that has children in an OLk loop. Each span's tag must
 * name a record in the grammar, and AddElements turns that record's elements into simple or
 * composite items. Every generated name goes through OUy.u with the one names table held by this
 * instance.
 */
using System;
using System.Collections;

namespace braranex {

internal sealed class GrammarConverter : Lz {
  /// <summary>
  /// The same table is passed to every OUy.u name call made through this instance, including across
  /// repeated Convert calls.
  /// </summary>
  private Hashtable names = new Hashtable();

  public OdU Convert(string path) {
    dk text = new dk();

    GrammarFile grammar = GrammarParser.ParseGrammarFile(path);
    OdU spec = new OdU();
    // Standard 1 selects "EFACT" and 0 selects "X12"; any other value matches neither case, so no
    // label is passed.
    switch(grammar.GetStandard()) {
      case 1: spec.k("EFACT");
              break;
      case 0: spec.k("X12");
              break;
    }
    spec.w(grammar.GetDocType());
    spec.b(grammar.GetVersion());

    // The name text is built from three values read back from the spec with "_" strings between
    // them, so it depends on the three calls above having run first.
    text.d(spec.I());
    text.P("_");
    text.P(spec.F());
    text.P("_");
    text.P(spec.o());

    spec.R(text.h());
    ConvertRoot(spec, grammar, grammar.GetStructure());
    return spec;
  }

  private void ConvertRoot(ONz parent, GrammarFile grammar, GrammarSpan span) {
    OdO segment = new OdO();

    dk text = new dk();

    text.d(OUy.u(names, span.GetTag(), false));
    ((ONz)segment).R(text.h());

    segment.R(span.GetTag());
    segment.S(span.GetMinOccurs());
    segment.u(span.GetMaxOccurs());

    // A span whose tag has no record stops the whole conversion with an exception that names the
    // tag.
    GrammarRecord record = grammar.GetRecord(span.GetTag());
    if(record == null) {
      text.d("Could not find segment ");
      text.P(span.GetTag());
      throw OUy.R(text.h());
    }

    AddElements(segment, record);
    parent.c(segment);

    // The root's child spans are converted into the same parent as the root segment, so they sit
    // beside it rather than under it.
    fL children = span.GetChildren();
    for(int i = 0; i < children.e() - 1; i++) {
      GrammarSpan child = (GrammarSpan)children.d(i);
      ConvertSpan(parent, grammar, child);
    }

    GrammarSpan last = (GrammarSpan)children.d(children.e() - 1);
    ConvertSpan(parent, grammar, last);
  }

  private void ConvertSpan(ONz parent, GrammarFile grammar, GrammarSpan span) {
    OdO segment = new OdO();

    dk text = new dk();

    segment.S(span.GetMinOccurs());
    segment.u(span.GetMaxOccurs());
    segment.R(span.GetTag());

    text.d(OUy.u(names, span.GetTag(), false));
    ((ONz)segment).R(text.h());

    // Example: a span with tag "N1", min 0, max 200 and children yields a loop named from "N1Loop"
    // with 0..200, holding an N1 segment fixed to 1..1 followed by the converted children.
    if(span.HasChildren()) {
      OLk loop = new OLk();

      text.d(OUy.u(names, span.GetTag() + "Loop", true));
      loop.R(text.h());
      loop.u(span.GetMaxOccurs());
      loop.S(span.GetMinOccurs());

      // The loop carries the span's repetition, so the segment inside it is fixed to exactly one
      // occurrence.
      segment.S(1);
      segment.u(1);

      parent.c(loop);
      // Rebinding parent places this segment and every child span inside the loop instead of
      // beside it.
      parent = loop;
    }

    GrammarRecord record = grammar.GetRecord(span.GetTag());
    if(record == null) {
      text.d("Could not find segment ");
      text.P(span.GetTag());
      throw OUy.R(text.h());
    }

    AddElements(segment, record);
    parent.c(segment);

    if(span.HasChildren()) {
      fL children = span.GetChildren();
      for(int i = 0; i < children.e(); i++) {
        GrammarSpan child = (GrammarSpan)children.d(i);

        ConvertSpan(parent, grammar, child);
      }
    }
  }

  private void AddElements(OdO segment, GrammarRecord record) {
    fL elements = record.GetElements();

    for(int i = 0; i < elements.e(); i++) {
      GrammarElement element = (GrammarElement)elements.d(i);

      OOz item;
      // BOTSID elements are skipped and add no item to the segment.
      if(OUy.h("BOTSID", element.GetName())) {
        continue;
      }
      else if(element.HasChildren()) {
        item = this.CreateComposite(element);
      }
      else {
        item = this.CreateSimple(element);
      }
      segment.v(item);
    }
  }

  private ORk CreateComposite(GrammarElement element) {
    dk text = new dk();

    ORk composite = new ORk();
    composite.b(FixName(element.GetName()));
    composite.M(this.GetRequirement(element.GetUsage()));

    fL children = element.GetChildren();
    for(int i = 0; i < children.e(); i++) {
      GrammarElement child = (GrammarElement)children.d(i);

      OLL simple = this.CreateSimple(child);

      composite.n(simple);

      text.w();
      // This replaces the name CreateSimple set with one built from the composite's g() value and
      // the 1-based position, so the third sub-element is numbered 3.
      OUy.v(((OOz)composite).g(), i + 1, text);
      simple.b(text.h());
    }
    return composite;
  }

  private OLL CreateSimple(GrammarElement element) {
    OLL simple = new OLL();

    simple.b(FixName(element.GetName()));
    simple.X(element.GetMinLength());
    simple.v(element.GetMaxLength());
    simple.e(OUy.e(element.GetDataType()));
    simple.M(this.GetRequirement(element.GetUsage()));
    return simple;
  }

  /// <summary>
  /// Each '#' becomes '_', so "A#2" becomes "A_2".
  /// </summary>
  private string FixName(string name) {
    return name.Replace('#', '_');
  }

  /// <summary>
  /// Usage 'M' maps to 1; every other character, including the '\0' default, maps to 0.
  /// </summary>
  private int GetRequirement(char usage) {
    switch(usage) {
      default: return 0;
      case 'M': return 1;
    }
  }
}
}
