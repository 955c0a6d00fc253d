/*
 * Splits a character stream into segments with a three-state machine driven by l: state 0 gathers
 * a tag, 1 element values, and 2 composite component values. When the tag ends, a segment is taken
 * from segmentPool and filled as delimiters arrive. A terminator hands the segment to listener
 * through F, and c then resets to state 0. x(char, XHB) is a separate path that builds a whole
 * segment from the buffer once '>' arrives.
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;
internal sealed class XaH : fC {
  private fg buffer = new fg();
  private int state;
  private XHO delimiters = new XHO();
  private Xwp segmentPool = new Xwp();
  private Xwa currentSegment;
  private Xwa lastSegment;
  /// <summary>
  /// Makes the next character bypass the state machine entirely; SetState clears it.
  /// </summary>
  private bool escaped;
  private Xaw segmentSchema;
  private XuL listener;
  public XaH() {
    this.d();
    segmentPool.a();
    state = 0;
    this.escaped = false;
    this.currentSegment = null;
    lastSegment = null;
    segmentSchema = null;
    listener = null;
  }
  public void x(XuL h) {
    this.d();
    segmentPool.a();
    listener = h;
    this.currentSegment = null;
    lastSegment = null;
    segmentSchema = null;
  }
  public void e(XHO h) {
    delimiters.Lm(h);
  }
  public void b(Xaw h) {
    segmentSchema = h;
  }
  public Xwa Y() {
    return lastSegment;
  }
  public void c() {
    SetState(0);
    this.currentSegment = null;
    segmentSchema = null;
  }
  public void d() {
    c();
    segmentPool.a();
  }
  public void G() {
    if (this.currentSegment != null) {
      F(this.currentSegment);
      c();
    }
  }
  public void T(fg h) {
    for(int idx=0; idx<h.a(); idx++){
      l(h.bj(idx));
    }
  }
  /// <summary>
  /// The escape check runs first, so an escaped delimiter reaches neither the state handlers nor
  /// the checks below. A change from state 0 to 1 means the tag delimiter also opens the first
  /// element.
  /// </summary>
  public void l(char h) {
    int previousState;
    previousState = state;
    if (this.escaped) {
      this.buffer.T(h);
      this.escaped = false;
    } else if (h == delimiters.N()) {
      this.escaped = true;
    } else {
      switch (state) {
      case 0:
	ReadTag(h);
	break;
      case 1:
	this.ReadElement(h);
	break;
      case 2:
	ReadComponent(h);
	break;
      }
      if (this.currentSegment != null) {
	if ((previousState == 0 && state == 1) || h == delimiters.r() || h == delimiters.k()) {
	  Xug element = new Xug();
	  this.currentSegment.N(element);
	} else if (h == delimiters.M()) {
	  this.currentSegment.j();
	}
      }
      if (delimiters.u(h)) {
	if (this.currentSegment != null) {
	  F(this.currentSegment);
	}
	c();
      }
    }
  }
  /// <summary>
  /// The character is added before the '&gt;' test, so j.a sees it. If there is no segment and a
  /// warning, the buffer is dropped. If there is an error, VC 1099 is thrown. With neither, the
  /// buffer keeps growing.
  /// </summary>
  public void x(char h, XHB j) {
    this.buffer.T(h);
    if (h == '>') {
      fg warning, error;
      Xwa segment;
      warning = new fg();
      error = new fg();
      segment = j.a(this.buffer, warning, error);
      if (segment != null) {
	this.currentSegment = segment;
	F(this.currentSegment);
	ClearBuffer();
	c();
      } else if (warning.a() > 0) {
	ClearBuffer();
      } else if(error.a() > 0) {
	throw new VC(1099, error.e());
      }
    }
  }
  private void ReadTag(char h) {
    if (XHJ.a(h)) {
      return;
    }
    if (delimiters.w(h)) {
      this.currentSegment = segmentPool.G();
      this.currentSegment.a(this.buffer.e());
      k(this.currentSegment.c());
      if (segmentSchema != null) {
	this.currentSegment.I(segmentSchema);
      }
      SetState(1);
    } else if(this.buffer.a() != 0 || (h != '\r' && h != '\n')) {
      this.buffer.T(h);
    }
  }
  private void ReadElement(char h) {
    XuX element;
    element = this.currentSegment.M(this.currentSegment.N() - 1);
    bool composite = false;
    if (element != null) {
      composite = element.N();
    }
    if (delimiters.l(h) || delimiters.w(h)) {
      Xug value;
      if (delimiters.l(h)) {
	composite = true;
      }
      value = this.currentSegment.b();
      value.c(element);
      // State is set directly, not through SetState, so the buffer survives. ReadComponent then
      // gets the same delimiter and turns the buffered text into the first component.
      if (composite) {
	state = 2;
	ReadComponent(h);
      } else {
	value.F(this.buffer.e());
	SetState(1);
      }
    } else {
      this.buffer.T(h);
    }
  }
  private void ReadComponent(char h) {
    if (delimiters.T(h)) {
      XuY component;
      component = new XuY();
      component.Q(this.buffer.e());
      this.currentSegment.k(component);
      // An element delimiter closes the composite and returns to state 1. Any other terminating
      // character stays in state 2 with a cleared buffer for the next component.
      if (delimiters.w(h)) {
	this.currentSegment.x(delimiters);
	SetState(1);
      } else {
	SetState(2);
      }
    } else {
      this.buffer.T(h);
    }
  }
  private void SetState(int h) {
    state = h;
    this.escaped = false;
    ClearBuffer();
  }
  protected internal void F(Xwa h) {
    lastSegment = h;
    if (listener != null) {
      listener.RC(h);
      listener.Rq(h);
    }
  }
  protected internal void k(string h) {
    if (listener != null) {
      listener.RU(h);
    }
  }
  private void ClearBuffer() {
    this.buffer.I();
  }
}
}
