/*
 * Keeps an in-memory key container: a 16-byte random value A, a root node gji and three ordered
 * entry lists (TDw in gjj, TDT in gjk, TDy in F), read and written as one DER sequence of five
 * sequences. q(Stream) parses a stream and passes a single outer sequence to M, which resets
 * everything with d() and then loads the header, root node and lists. f(Stream) builds the same
 * layout through V and saves it. New entries are bound to gji, and gjm, gjn and v are handler
 * chains consulted by the node callbacks. File access goes through X(), which prefers an adapter
 * set with NS over the disk adapter made in the constructor.
 */
using System;
using System.Collections;
using System.IO;


namespace sbx240M
{
  internal sealed class The : SBBaseClasses.TSBDisposableBase
  {
    /// <summary>
    /// Provider handed to gji and to every entry this container creates.
    /// </summary>
    protected internal SBCryptoProv.TElCustomCryptoProvider g;
    /// <summary>
    /// Second header octet string; regenerated by d() and replaced by the loaded value in M.
    /// </summary>
    protected internal byte[] A;
    /// <summary>
    /// Root node, written as the second section and passed to each entry's X.
    /// </summary>
    protected internal Thn gji;
    protected internal ArrayList gjj;
    protected internal ArrayList gjk;
    protected internal ArrayList F;
    /// <summary>
    /// Set true in the constructor and returned by Gk.
    /// </summary>
    protected internal bool gjl;
    protected internal TDv gjm;
    protected internal TDr gjn;
    protected internal TDg v;
    /// <summary>
    /// Default adapter created in the constructor and freed in Destroy.
    /// </summary>
    protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter gjo;
    /// <summary>
    /// Optional adapter set by C or NS; X() returns it when non-null.
    /// </summary>
    protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter gjp;
    protected internal bool c;

    /// <summary>
    /// Expects five constructed sequences: header, root node, keys, objects, attributes. Because
    /// d() runs first, a failure later leaves the container reset or partly filled, not as before.
    /// Each failed check calls k(), which throws 88125.
    /// </summary>
    protected internal void M(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      The self = this;
      self.d();

      if (tag.Count != 5 || !tag.GetField(0).CheckType(SBASN1.SB_ASN1_SEQUENCE, true) || !tag.GetField(1).CheckType(SBASN1.SB_ASN1_SEQUENCE, true)
         || !tag.GetField(2).CheckType(SBASN1.SB_ASN1_SEQUENCE, true) || !tag.GetField(3).CheckType(SBASN1.SB_ASN1_SEQUENCE, true) || !tag.GetField(4).CheckType(SBASN1.SB_ASN1_SEQUENCE, true))
        self.k();

      SBASN1Tree.TElASN1ConstrainedTag header = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0));
      if (!(header.Count == 2 && header.GetField(0).CheckType(SBASN1.SB_ASN1_OCTETSTRING, false) && header.GetField(1).CheckType(SBASN1.SB_ASN1_OCTETSTRING, false)))
        self.k();
      
      // The first header string must equal the six bytes from G(); A takes the second string as
      // loaded, whatever its length.
      if (!SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(header.GetField(0)).Content, self.G())) self.k();
      A = SBASN1Tree.TElASN1CustomTag.op_Implicit(header.GetField(1)).Content;

      self.k(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(1)), gji);
      
      self.S(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(2)));
      self.w(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(3)));
      
      self.y(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(4)));
    }
    /// <summary>
    /// Loads tag into node with gji as second argument; M passes gji as node too.
    /// </summary>
    protected internal void k(SBASN1Tree.TElASN1ConstrainedTag tag, Thn node) => node.S(tag, gji);

    /// <summary>
    /// Reads keys into gjj. Fields that are not constructed sequences are skipped, and an entry
    /// whose parsing throws is logged (when a dumper exists and is not quiet) and freed instead of
    /// added, so the remaining entries still load.
    /// </summary>
    protected internal void S(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      The self = this;

      if (tag.TagId != SBASN1.SB_ASN1_SEQUENCE) self.k();

      for (int last = tag.Count - 1, index = 0; index <= last;)
      {
        if (tag.GetField(index).CheckType(SBASN1.SB_ASN1_SEQUENCE, true))
        {
          TDw key = new TDw(g, this);
          try
          {
            key.X(gji);
            key.q(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(index)));
            gjj.Add(key);
          }
          catch (Exception ex)
          {
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlQuiet)
              SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadKeys", ex);
            object obj = key;
            SBUtils.__Global.FreeAndNil(ref obj);
            key = (TDw) obj;
          }
        }
        ++index;
      }
    }

    /// <summary>
    /// Same pattern as S, for TDT objects into gjk.
    /// </summary>
    protected internal void w(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      The self = this;

      if (tag.TagId != SBASN1.SB_ASN1_SEQUENCE) self.k();

      for (int last = tag.Count - 1, index = 0; index <= last;)
      {
        if (tag.GetField(index).CheckType(SBASN1.SB_ASN1_SEQUENCE, true))
        {
          TDT item = new TDT(g, this);
          try
          {
            item.X(gji);
            item.q(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(index)));
            gjk.Add(item);
          }
          catch (Exception ex)
          {
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlQuiet)
              SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadObjects", ex);
            object obj = item;
            SBUtils.__Global.FreeAndNil(ref obj);
            item = (TDT) obj;
          }
        }
        ++index;
      }
    }

    /// <summary>
    /// Same pattern as S, for TDy attributes into F.
    /// </summary>
    protected internal void y(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      The self = this;

      if (tag.TagId != SBASN1.SB_ASN1_SEQUENCE) self.k();

      for (int last = tag.Count - 1, index = 0; index <= last;)
      {
        if (tag.GetField(index).CheckType(SBASN1.SB_ASN1_SEQUENCE, true))
        {
          TDy attribute = new TDy(g, this);
          try
          {
            attribute.X(gji);
            attribute.q(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(index)));
            F.Add(attribute);
          }
          catch (Exception ex)
          {
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlQuiet)
              SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadAttributes", ex);
            object obj = attribute;
            SBUtils.__Global.FreeAndNil(ref obj);
            attribute = (TDy) obj;
          }
        }
        ++index;
      }
    }

    /// <summary>
    /// Clears tag and writes the five sections in the order M reads them; each entry writes itself
    /// into its own child sequence, keeping list order.
    /// </summary>
    protected internal void V(SBASN1Tree.TElASN1ConstrainedTag tag)
    {
      The self = this;
      tag.Clear();
      tag.TagId = SBASN1.SB_ASN1_SEQUENCE;

      SBASN1Tree.TElASN1ConstrainedTag section = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
      section.TagId = SBASN1.SB_ASN1_SEQUENCE;
      SBASN1Tree.TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(section.AddField(false)));
      field.TagId = SBASN1.SB_ASN1_OCTETSTRING;
      field.Content = self.G();
      field = SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(section.AddField(false)));
      field.TagId = SBASN1.SB_ASN1_OCTETSTRING;
      field.Content = A;

      section = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
      section.TagId = SBASN1.SB_ASN1_SEQUENCE;
      gji.Wg(section);

      section = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
      section.TagId = SBASN1.SB_ASN1_SEQUENCE;

      for (int last = gjj.Count - 1, index = 0; index <= last; ++index)
      {
        SBASN1Tree.TElASN1ConstrainedTag child = SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(section.AddField(true)));
        ((TDw) gjj[index]).w(child);
      }

      section = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
      section.TagId = SBASN1.SB_ASN1_SEQUENCE;
      for (int last = gjk.Count - 1, index = 0; index <= last; ++index)
      {
        SBASN1Tree.TElASN1ConstrainedTag child = SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(section.AddField(true)));
        ((TDT) gjk[index]).w(child);
      }

      section = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
      section.TagId = SBASN1.SB_ASN1_SEQUENCE;
      for (int last = F.Count - 1, index = 0; index <= last; ++index)
      {
        SBASN1Tree.TElASN1ConstrainedTag child = SBASN1Tree.TElASN1CustomTag.op_Implicit(section.GetField(section.AddField(true)));
        ((TDy) F[index]).w(child);
      }
    }

    /// <summary>
    /// Fixed six-byte marker written first in the header and required to match on load; a new array
    /// is returned on each call.
    /// </summary>
    protected internal byte[] G()
    {
      byte[] magic = null;
      SBUtils.__Global.SetLength(ref magic, 6);
      magic[0] = 170;
      magic[1] = 218;
      magic[2] = 237;
      magic[3] = 174;
      magic[4] = 1;
      magic[5] = 0;
      return magic;
    }

    /// <summary>
    /// Single throw point for format errors in M, S, w and y; it never returns, so code after a
    /// failed check does not run.
    /// </summary>
    protected internal void k() =>
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");

    /// <summary>
    /// Typed lookups: as yields null for an entry of another type, and an index outside the list
    /// throws.
    /// </summary>
    protected internal TDw B(int index) => gjj[index] as TDw;

    protected internal TDT O(int index) => gjk[index] as TDT;

    protected internal TDy G(int index) => F[index] as TDy;

    protected internal int n() => gjj.Count;

    protected internal int H() => gjk.Count;

    protected internal int E() => F.Count;

    /// <summary>
    /// Outputs start empty and result starts true, so a handler that leaves it alone accepts; with
    /// no handler the result is false. With several handlers, each sees the ref values left by the
    /// one before.
    /// </summary>
    protected internal bool G(Tha node, Thn root, ref string first, ref string second)
    {
      first = "";
      second = "";
      if (gjm != null)
      {
        bool result = true;
        gjm(this, node, root, ref first, ref second, ref result);
        return result;
      }
      return false;
    }

    /// <summary>
    /// Same contract through gjn, also passing root.gjt.
    /// </summary>
    protected internal bool G(Tha node, Thn root, ref string text)
    {
      text = "";
      if (gjn != null)
      {
        bool result = true;
        gjn(this, node, root, root.gjt, ref text, ref result);
        return result;
      }
      return false;
    }

    /// <summary>
    /// Through v with result starting false, so a handler must set it to get true.
    /// </summary>
    protected internal bool H(Tha node, Thn root)
    {
      if (v != null)
      {
        bool result = false;
        v(this, node, root, ref result);
        return result;
      }
      return false;
    }

    /// <summary>
    /// Collects node and each ancestor reached through nH(), then walks from the outermost down to
    /// node. An entry gets q(flag) when flag is true or its gjh is set, and the next entry toward
    /// node then gets q(). E.g. chain [node, parent, top] with flag false and only top.gjh set runs
    /// top.q(false) and parent.q().
    /// </summary>
    protected internal void w(Tha node, bool flag)
    {
      ArrayList chain = new ArrayList();
      try
      {
        Tha current = node;
        for(;;current = current.nH())
        {
          if (current == null) break;
          chain.Add(current);
        }
        for (int low = 0, index = chain.Count - 1; index >= low; --index)
        {
          if (!(chain[index] as Tha).gjh ? flag : true)
          {
            (chain[index] as Tha).q(flag);
            if (index > 0) (chain[index - 1] as Tha).q();
          }
        }
      }
      finally
      {
        object obj = chain;
        SBUtils.__Global.FreeAndNil(ref obj);
        chain = (ArrayList) obj;
      }
    }

    /// <summary>
    /// Walks node and its nH() chain, calling B() on each node where nA() is true and nG() is
    /// false.
    /// </summary>
    protected internal void T(Tha node)
    {
      Tha current = node;
      for(;;current = current.nH())
      {
        if (current == null) break;
        if (current.nA() && !current.nG()) current.B();
      }
    }

    protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter X()
    {
      if (gjp == null) return gjo;
      return gjp;
    }

    protected internal void C(SBCustomFSAdapter.TElCustomFileSystemAdapter adapter) => gjp = adapter;

    /// <summary>
    /// The disk adapter made here is owned by this instance; A is filled with fresh random bytes
    /// here and again by d().
    /// </summary>
    public The(SBCryptoProv.TElCustomCryptoProvider provider)
    {
      g = provider;
      gji = new Thn(g, this);
      gjj = new ArrayList();
      gjk = new ArrayList();
      F = new ArrayList();
      SBUtils.__Global.SetLength(ref A, 16);
      SBRandom.__Global.SBRndGenerate(A, 0, A?.Length ?? 0);
      gjl = true;
      c = true;
      gjp = null;
      gjo = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
    }

    /// <summary>
    /// d() frees every entry first; then the default adapter, root node and lists are freed. gjp is
    /// not freed here.
    /// </summary>
    public override void Destroy()
    {
      The self = this;
      self.d();
      object obj = self.gjo;
      SBUtils.__Global.FreeAndNil(ref obj);
      self.gjo = (SBCustomFSAdapter.TElCustomFileSystemAdapter) obj;
      
      obj = self.gji;
      SBUtils.__Global.FreeAndNil(ref obj);
      self.gji = (Thn) obj;
      
      obj = self.gjj;
      SBUtils.__Global.FreeAndNil(ref obj);
      self.gjj = (ArrayList) obj;
      
      obj = self.gjk;
      SBUtils.__Global.FreeAndNil(ref obj);
      self.gjk = (ArrayList) obj;
      
      obj = self.F;
      SBUtils.__Global.FreeAndNil(ref obj);
      self.F = (ArrayList) obj;
      
      base.Destroy();
    }

    /// <summary>
    /// Without exactly one constructed outer sequence nothing is loaded and the contents stay; a
    /// stream that fails to load throws 88125. The parse tree is freed on every path.
    /// </summary>
    public void q(Stream stream)
    {
      The self = this;
      
      SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
      try
      {
        if (!root.LoadFromStream(stream, 0))
        {
          throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
        }
        if (root.Count == 1 && root.GetField(0).CheckType(SBASN1.SB_ASN1_SEQUENCE, true))
        {
          self.M(SBASN1Tree.TElASN1CustomTag.op_Implicit(root.GetField(0)));
        }
      }
      finally
      {
        object obj = root;
        SBUtils.__Global.FreeAndNil(ref obj);
        root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
    }

    public void f(Stream stream)
    {
      The self = this;
      
      SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
      try
      {
        root.TagId = SBASN1.SB_ASN1_SEQUENCE;
        // V clears root and sets its tag again, so the tag set above does not affect the output.
        self.V(root);
        root.SaveToStream(stream);
      }
      finally
      {
        object obj = root;
        SBUtils.__Global.FreeAndNil(ref obj);
        root = (SBASN1Tree.TElASN1ConstrainedTag) obj;
      }
    }

    /// <summary>
    /// Regenerates A, resets gji with J(), then frees and removes every key, object and attribute.
    /// </summary>
    public void d()
    {
      The self = this;
      
      SBUtils.__Global.SetLength(ref self.A, 16);
      SBRandom.__Global.SBRndGenerate(self.A, 0, self.A?.Length ?? 0);
      self.gji.J();
      self.S();
      self.u();
      self.I();
    }

    /// <summary>
    /// Adds an empty key bound to gji with gjh set on its node and returns its index; C and y do
    /// the same for objects and attributes.
    /// </summary>
    public int P()
    {
      TDw key = new TDw(g, this);
      key.X(gji);
      key.oh().gjf = gji;
      key.oh().gjh = true;
      return gjj.Add(key);
    }

    public int C()
    {
      TDT item = new TDT(g, this);
      item.X(gji);
      item.oh().gjf = gji;
      item.oh().gjh = true;
      return gjk.Add(item);
    }

    public int y()
    {
      TDy attribute = new TDy(g, this);
      attribute.X(gji);
      attribute.oh().gjf = gji;
      attribute.oh().gjh = true;
      return F.Add(attribute);
    }

    /// <summary>
    /// Removal sits in finally, so the slot goes even if Free throws; later indices shift down by
    /// one. k(int) and I(int) follow the same rule.
    /// </summary>
    public void a(int index)
    {
      try
      {
        TDw key = gjj[index] as TDw;
        key.Free();
      }
      finally
      {
        gjj.RemoveAt(index);
      }
    }

    public void k(int index)
    {
      try
      {
        TDT item = gjk[index] as TDT;
        item.Free();
      }
      finally
      {
        gjk.RemoveAt(index);
      }
    }

    public void I(int index)
    {
      try
      {
        TDy attribute = F[index] as TDy;
        attribute.Free();
      }
      finally
      {
        F.RemoveAt(index);
      }
    }

    public void S()
    {
      The self = this;
      for(;;)
      {
        if (self.B() <= 0) break;
        self.a(0);
      }
    }

    public void u()
    {
      The self = this;
      for(;;)
      {
        if (self.GQ() <= 0) break;
        self.k(0);
      }
    }

    public void I()
    {
      The self = this;
      for(;;)
      {
        if (self.GG() <= 0) break;
        self.I(0);
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public TDw Z(int index)
    {
      The self = this;
      return self.B(index);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public TDT NM(int index)
    {
      The self = this;
      return self.O(index);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public TDy NN(int index)
    {
      The self = this;
      return self.G(index);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int B()
    {
      The self = this;
      return self.n();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GQ()
    {
      The self = this;
      return self.H();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int GG()
    {
      The self = this;
      return self.E();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool Gk() => gjl;

    [System.Runtime.CompilerServices.SpecialName]
    public void NS(SBCustomFSAdapter.TElCustomFileSystemAdapter adapter)
    {
      The self = this;
      self.C(adapter);
    }

    /// <summary>
    /// Delegate.Combine appends, so every registered handler stays in the chain and runs in order;
    /// Nh and Nw behave alike.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void NU(TDv handler) => gjm = Delegate.Combine(gjm, handler) as TDv;

    [System.Runtime.CompilerServices.SpecialName]
    public void Nh(TDr handler) => gjn = Delegate.Combine(gjn, handler) as TDr;

    [System.Runtime.CompilerServices.SpecialName]
    public void Nw(TDg handler) => v = Delegate.Combine(v, handler) as TDg;

    /// <summary>
    /// Takes owner.oQ(), points its gjg at owner.oh() and gjf at gji, sets gjd.n to 1 and calls
    /// q(), then links it after owner.v and makes it the new owner.v, appending it to that chain.
    /// </summary>
    private void AppendNode(ThZ owner)
    {
      Tha first = owner.oh();
      Tha node = owner.oQ();
      node.gjg = owner.oh();
      node.gjf = gji;
      node.gjd.n = 1;
      node.q();
      owner.v.i = node;
      owner.v = node;
    }

    /// <summary>
    /// Calls q() on node and on each node up its nH() chain whose nn().P() equals 1.
    /// </summary>
    private void RefreshNodes(Tha node)
    {
      Tha current = node;
      for(;;current = current.nH())
      {
        if (current == null) break;
        if (current.nn().P() == 1) current.q();
      }
    }
  }
}
