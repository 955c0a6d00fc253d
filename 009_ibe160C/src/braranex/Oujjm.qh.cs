/*
 * An AO whose mC override returns OUU parts bound to this entity.
 */
using System;

namespace braranex{
  internal sealed class OUL : AO {
    
    public OUL(Object owner) : base(null, owner) {
    }
    
    protected internal override sk mC() {
      return new OUU(false, this);
    }
  }
}
