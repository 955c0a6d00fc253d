/*
 * Sealed dJJ subclass that only forwards owner and context to its base.
 */
namespace ixdezo {
using System;

sealed class BasicPort : dJJ {
  public BasicPort(Object owner, Object context) : base(owner, context) {
  }
}
}
