/*
 * Walks a list forward: bu reports whether elements remain, and bt returns the current element,
 * then advances the position.
 */
using System;

namespace nsoftware.core.j2cs {
  internal class ips80t {
    private int position;
    private System.Collections.ArrayList items;
    internal ips80t() {
      position = 0;
      items = null;
    }
    public virtual Object bt() {
      if (!(items == null ? false : position <= items.Count))
        throw new ips80n();
      Object element = items[position++];
      return element;
    }
    public virtual bool bu() {
      // A null list counts as having no elements left, so bu returns false.
      if (!(items == null ? true : position >= items.Count))
        return true;
      else
        return false;
    }
  }
}
