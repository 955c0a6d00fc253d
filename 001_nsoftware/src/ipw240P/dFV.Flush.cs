/*
 * Methods of a markup parser that emit buffered text, entity references, attributes and element
 * start and end events to other members of the class. Pending text is the span of buffer Q from
 * lwa to lwb. After text goes out, lwa catches up so that the same span is not emitted twice. When
 * C is set, lvs tracks the current dFJ node: text and end events update it, StartElementAsync
 * replaces it with a child, and EndElementAsync steps back to the parent. When lvg is set, end
 * tags are checked against the lvm stack, and the namespace scopes pushed into lvn are popped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ipw240P {
internal partial class dFV : Md{
  private async Task FlushPendingAsync(bool flush){
  if (flush) await XC(0);
}
private async Task FlushAndContinueAsync(bool flush){
  if (flush) await XC(0);
  Lx();
}
private async Task ResetAfterFlushAsync(){
  // When no span is pending and lve is 0, 8 or 14, the span end lwb moves up to lvz before XC(0)
  // runs.
  if (lwa >= lwb && ((lve == 8 || lve == 0) || lve == 14)) lwb = lvz;
  await XC(0);
  Lx();
  lvp = "";
  lvv = "";
  Y = null;
  T(null);
  lvk = false;
  lwo = false;
}
private async Task FinishDocumentAsync(bool requireDom){
  D = lvz;
  if (lwa >= lwb && ((lve == 8 || lve == 0) || lve == 14)) lwb = lvz;
  await XC(2);
  // Checks run in this order: open elements left in lvm (206), no DOM when one is required (210),
  // a bad end state (205), and no markup seen (205).
  if (lvg == true && (lvm.Count > 0)) throw new dxQ(206,"Document contains unbalanced elements.");
  if (C == true) {
    if (requireDom == true && lvs == null) throw new dxQ(210,"DOM tree unavailable: no XML markup was found in input text.");
  }
  if (lve != 0 && lve != 8) throw new dxQ(205,"Invalid end state for parser.");
  if (lvg == true && lvk == false) throw new dxQ(205,"no XML markup was found in input text.");
  lvk = false;
}
private async Task WriteTextAsync(string text){
  if (text.Length > 0) {
    await Ej(text);
    if (C && lvs != null) lvs.kf(text);
    v = D;
    lwa = lwb;
  }
}
private async Task FlushTextAsync(int mode){
  // With an empty span, lwa jumps to lvz unless lvx is false and lve is 8.
  if (!(lwa < lwb)) {
    if (lvx || lve != 8) lwa = lvz;
    return;
  }
  string text;
  int end;
  switch (mode) {
  case 0:
    text = Lm();
    await Ej(text);
    if (C && lvs != null) lvs.kf(text);
    break;
  case 1:
    await vm(Lm());
    break;
  case 2:
    end = lwb;
    if (!lvx) {
      // Mode 2 example: for the span "ab  ", where the two spaces have bit 1 set in A, "ab" goes
      // to Ej and "  " goes to vm. When lvx is set, nothing is trimmed.
      while (end > lwa && (A[Q[end-1]] & 1) != 0) {
        end--;
      }
    }
    if (end > lwa) {
      text = Q.ToString(lwa, (end-lwa));
      await Ej(text);
      if (C && lvs != null) lvs.kf(text);
    }
    if (end < lwb) {
      await vm(Q.ToString(end, (lwb-end)));
    }
    break;
  case 3:
    end = lwb;
    // Mode 3 always trims and emits only the leading part, leaving lwa at end so the trailing
    // characters stay pending. Unknown modes emit nothing but still consume the span.
    while (end > lwa && (A[Q[end-1]] & 1) != 0) {
      end--;
    }
    if (end > lwa) {
      text = Q.ToString(lwa, (end-lwa));
      await Ej(text);
      v = D;
      if (C && lvs != null) lvs.kf(text);
    }
    lwa = end;
    return;
  }
  v = D;
  lwa = lwb;
}
private async Task<string> ResolveEntityAsync(char charEntityEnd){
  dSr entRef = new dSr(16);
  // If J fills nothing, the raw reference is rebuilt as it appeared: "&amp" ended by a character
  // other than ';' stays "&amp".
  if (C || lwl == 1) J(Q,W,lwe,entRef);
  if (entRef.g() == 0) {
    string entName = s(W, lwe);
    if (!Wa() && dxa.RR(entName)) throw new dxQ(204,"Unescaped character " + Q[W-1].ToString() + " in the XML");
    entRef.CL('&');
    entRef.CL(entName);
    if (charEntityEnd == ';') entRef.CL(charEntityEnd);
  }
  if (this.u == false) {
    string entName = s(W, lwe);
    await MD(entName, entRef);
  }
  return entRef.Y();
}
private async Task ProcessAttributeAsync(){
  // The prefix is the text after the first colon, or empty for a bare "xmlns". Every element in
  // lvq with that prefix receives the uri.
  if (lvg == true && r == true && lvf.StartsWith("xmlns", System.StringComparison.Ordinal)) {
    string prefix;
    int iOffsetToLocal;
    prefix = "";
    iOffsetToLocal = lvf.IndexOf(":", System.StringComparison.Ordinal);
    if (iOffsetToLocal > 0) prefix = dxa.sa(lvf, iOffsetToLocal + 1);
    string uri = LG();
    dFe ns = new dFe(uri,prefix);
    if (a) lvo.Add(ns);
    lvn.EN(ns);
    for (int k = 0; k < lvq.Count; k++) {
      daI element = (daI)lvq[k];
      if (element != null && prefix.Equals(element.V())) {
        element.i(uri);
      }
    }
    await MT(prefix, uri);
  }
  else {
    if (lwk == true) {
      m(lvf,LK());
    }
    else {
      dFu attr;
      try {
        // A dxQ from vX falls back to an unsplit dFu rather than failing.
        attr = r == true ? vX(lvf) : new dFu(lvf);
      }
      catch (dxQ) {
        attr = new dFu(lvf);
      }
      b(attr.U, attr.M, attr.j, LK());
    }
  }
  lvf = "";
  lwc = lvz;
  N = false;
}
private async Task FlushAllAsync(){
  await Xk(true);
  await Xe(true);
}
private async Task StartElementAsync(bool isEmpty){
  if (B.Length == 6 && dxa.sF("SCRIPT", B)) G = true;
  if (C || lvg) {
    dFu name;
    // With lvg set, F resolves the name. Otherwise lwj decides whether B is used as-is or passed
    // through vf.
    if (lvg) name = F(B, true);
    else name = new dFu(lwj ? B : vf(B));
    await jM(name.M, name.U, B, isEmpty);
    if (C) {
      dFJ node = new dFJ(lvs, name, lvq, lvo, T, lvz);
      Xl(node);
      lvs = node;
      if (Y == null && lvv != null && lvv.Length > 0) lvv = "";
    }
  }
  else {
    await jM("", lwj ? B : vf(B), B, isEmpty);
  }
  v = D;
  // lwq records the last event: 1 after a start tag, 2 after an end tag.
  lwq = 1;
}
private async Task EndElementAsync(bool isEmpty){
  await XC(0);
  string tag = isEmpty ? B : j.k(Q, lwc, lwd);
  if (G && dxa.sF(tag, "SCRIPT")) G = false;
  if (C || lvg) {
    dFu name;
    if (lvg) name = F(tag, false);
    else name = new dFu(lwj ? tag : vf(tag));
    if (C && lvs != null) {
      lvs.lva = lvz;
      if (isEmpty) lvs.N = lvs.M;
      else lvs.N = T;
      // With lvx set and EH() empty, a node whose M..N text has bit 1 set in A for every character
      // gets that text through kV.
      if (lvx && lvs.EH().Length == 0) {
        if (lvs.N > lvs.M) {
          bool allWhitespace = true;
          for (int k = lvs.M; allWhitespace && k < lvs.N; k++) {
            if ((A[Q[k]] & 1) == 0) allWhitespace = false;
          }
          string text = b(lvs.M, lvs.N);
          if (allWhitespace) lvs.kV(text);
        }
      }
    }
    dFJ parent = lvs == null ? null : lvs.EW();
    await jy(name.M, name.U, tag, isEmpty);
    // If there is no parent and lwp is set, lvs is cleared.
    if (C && parent != null) lvs = parent;
    if (C && lwp && parent == null) lvs = null;
    if (lvg) {
      // The tag must equal dSH.X(lvm), or error 201 is thrown. Then the last entry is removed, and
      // each scope from lvn.V() reaches pZ before lvn.q().
      if (lvm.Count == 0 || !tag.Equals(dSH.X(lvm))) throw new dxQ(201,"Unbalanced element tag: " + tag);
      lvm.RemoveAt(lvm.Count - 1);
      IList<dFe> scopes = lvn.V();
      if (scopes != null) {
        for (int k = 0; k < scopes.Count; k++) {
          await pZ(scopes[k].g());
        }
      }
      lvn.q();
    }
  }
  else {
    await jy("", lwj ? tag : vf(tag), tag, isEmpty);
  }
  lwc = lvz;
  v = D;
  lwq = 2;
}
}
}
