/*
 * Adds WebDAV requests (LOCK, UNLOCK, MKCOL, COPY, MOVE, DELETE, PROPFIND, PROPPATCH, HEAD and a
 * generic verb) to the inherited MNJ request machinery. It also keeps the state those requests
 * need: lock fields, depth, XML namespaces, a property list and a list of reported resources.
 * Before sending, each request calls Sb to reset the base while carrying selected settings across.
 * It then builds its extra headers through Sn and AppendDepthHeader and, where needed, an XML body
 * from _xmlns and _davproperties. Per-request settings are restored in finally blocks. LOCK
 * replies are parsed back into the lock fields, and BO loads XML replies into ctlDirListing.
 * Events are passed to parent only when the constructor received an MgL.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.IO;
using System.Runtime.ConstrainedExecution;

namespace ipw240P
{
  /// <summary>
  /// Keeps WebDAV request state on top of MNJ and relays base events to an optional MgL owner.
  /// </summary>
  internal class MSx : MNJ
  {////methods
    /////<summary></summary>
    public MSx(object parentControl, object eventControlDispatcher) : base(parentControl, eventControlDispatcher)
    {
      // parent stays null for any other control type, and then every forwarder below drops its
      // event.
      if (parentControl is MgL)
        this.parent = (MgL)parentControl;

      // A euS thrown during the reset is swallowed so that construction still finishes; the fields
      // then keep their declared initial values.
      try
      {
        this.TC();
      }
      catch (euS ex)
      {}
      // IQ is the same setter used for the TransferredDataLimit parameter in WB, so the limit
      // starts at 0.
      this.IQ(0);
      // ctlOutputHeaders gets this instance as its parent, while ctlDirListing gets the outer
      // control; both are null until this point, so nothing in TC may use them.
      ctlOutputHeaders = new MSS(this, eventControlDispatcher);
      ctlDirListing = new MIy (parentControl, eventControlDispatcher);
    }
    /////<summary></summary>
    public override void WE(bool disposing)
    {
      // Disposes the owned header parser before base cleanup runs.
      if (ctlOutputHeaders != null ) ctlOutputHeaders.Dispose();

      base.WE(disposing);
    }
                                                                                      
    /////<summary></summary>
    public override void OM(string httpHeader )
    {httpHeader = euT.m(httpHeader);
      _additionalHeaders = httpHeader;
    }
                                                                                      
    /////<summary></summary>
    protected internal void b(string httpHeader )
    {
      // Reaches the base implementation and bypasses the override above.
      base.OM(httpHeader);
    }
                                                                                      
    /////<summary></summary>
    public override string   Wf()
    {
      return _additionalHeaders;
    }
    /////<summary></summary>
    public void J(int depth )
    {
      // Only 1, 2 and 3 have meaning here (see AppendDepthHeader); any other value sends no Depth
      // header.
      this._depth = depth;
    }
    /////<summary></summary>
    public int   V()
    {
      return _depth;
    }

    private void AppendDepthHeader(eaT hdr)
    {
      // Maps the stored setting to a Depth header, for example 2 gives "Depth: 1" and 3 gives
      // "Depth: infinity"; the default 0 adds nothing, so the server picks its own default.
      switch (this._depth)
      {
        case 1:
          hdr.aj("Depth: 0\r\n");
          break;
        case 2:
          hdr.aj("Depth: 1\r\n");
          break;
        case 3:
          hdr.aj("Depth: infinity\r\n");
          break;
      }
    }

    public override string Wr()
    {
      return _httpVersion;
    }

    public override void SZ(string value)
    {
      // Kept locally and copied into the base by Sb before each request, because that base reset
      // would otherwise lose it.
      _httpVersion = euT.J(value);
    }

    public override string Wa()
    {
      return _password;
    }

    public override void OU(string value)
    {
      // Also pushed into the base by Sb on every request.
      _password = euT.J(value);
    }

    public override string SB()
    {
      return _postData;
    }

    public override void Sj(string value)
    {
      // Only this setter in the class takes the xtx lock around _postData.
      lock (xtx)
      {
        _postData = euT.J(value);
      }
    }

    /// <summary>
    /// Raw body bytes: Cu and CY send them, and Ct overwrites them with the response body.
    /// </summary>
    public byte[] X()
    {
      return _postDataB;
    }

    public void V(byte[] value)
    {
      // No copy is made; the caller's array is kept as given.
      _postDataB = value;
    }

    public override void Sf(eax value)
    {
      base.Sf(value);
      // A non-null value clears the string body.
      if (value != null) _postData = "";
    }

    public override void Sa(eax value)
    {
      base.Sa(value);
      // The string body is cleared when vnk is non-null after the base call, not based on the
      // argument.
      if (this.vnk != null) _postData = "";
    }

    ///<summary>This property specifies the lock URI.</summary>
    public void X(string value)
    {
      // Null becomes "" so the Length checks in Cm, Ck and SendCopyOrMove never meet null.
      _lockIdValue = (value != null) ? value : "";
    }
    /////<summary>This property specifies the lock URI.</summary>
    public string k()
    {
      return _lockIdValue;
    }
    ///<summary>This property specifies the lock scope used when locking a DAV resource.</summary>
    public void m(string value)
    {
      _lockScopeValue = (value != null) ? value : "";
    }
    /////<summary>This property specifies the lock scope used when locking a DAV resource.</summary>
    public string q()
    {
      return _lockScopeValue;
    }
    ///<summary>This property specifies the lock type used when locking a DAV resource.</summary>
    public void k(string value)
    {
      _lockTypeValue = (value != null) ? value : "";
    }
    /////<summary>This property specifies the lock type used when locking a DAV resource.</summary>
    public string P()
    {
      return _lockTypeValue;
    }
    ///<summary>This property specifies the owner of the lock.</summary>
    public void P(string value)
    {
      _lockOwnerValue = (value != null) ? value : "";
    }
    /////<summary>This property specifies the owner of the lock.</summary>
    public string n()
    {
      return _lockOwnerValue;
    }
    ///<summary>This property specifies the requested duration of a lock.</summary>
    public void t(int value)
    {
      // Encodes seconds as WebDAV timeout text: 0 gives "" (no Timeout header), -1 gives
      // "Infinite", and 300 gives "Second-300".
      _lockTimeoutValue = (value == 0) ? "" : (value == -1) ? "Infinite" : "Second-" + value;
    }
    /////<summary>This property specifies the requested duration of a lock.</summary>
    public int d(){
      // Reverses t case-insensitively: "Second-300" yields 300. After a LOCK this text holds
      // whatever the server returned, so the result reflects the server's grant.
      if (_lockTimeoutValue.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", System.StringComparison.Ordinal))
      {
        return (int)Int64.Parse(euT.JC(_lockTimeoutValue, "second-".Length));
      }
      else if (_lockTimeoutValue.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite"))
      {
        // "infinite" maps back to -1; any other text, including "", gives 0.
        return -1;
      }
      return 0;
    }

    /////<summary>This property contains a collection of XML namespace schemas.</summary>
    public eaa c()
    {
      return _xmlns;
    }

    /////<summary></summary>
    protected internal virtual void TW()
    {
      // Makes sure one entry has the "DAV:" URI, adding it under the alias "xmlns" (the default
      // namespace) if none does; a user alias for "DAV:" already counts and stops the search.
      for (int i = 0; i < _xmlns.Count; i++)
      {
        MIr ns = (MIr)_xmlns[i];
        if (("DAV:").Equals(ns.V()))
        {
          // already exists, no need to add
          return;
        }
      }
      // this is our reference, add to namespaces
      _xmlns.Add(new MIr("DAV:", "xmlns"));
    }

    /////<summary></summary>
    protected internal string i()
    {
      // Builds the namespace attribute text for a root element: each entry's string form is
      // appended after a leading space, with the DAV: entry guaranteed first by TW.
      eaT output = new eaT();
      // add any additional namespaces
      this.TW();
      // add any defined xml schemas to the header
      try 
      {
        for (int i = 0; i < _xmlns.Count; i++)
        {
          MIr ns = (MIr)_xmlns[i];
          // A euS from a later entry stops the loop, and the text built so far is still returned.
          output.aj(" " + ns);
        }
      }
      catch (euS ex)
      {}
      return output.Y();
    }

    /////<summary>This method gets the specification of a property being added to DAVProperties.</summary>
    public MBJ u(int davPropertyIndex )
    {
      // Y fills an empty slot first, so a valid index never returns null.
      Y(davPropertyIndex);
      return (MBJ)_davproperties[davPropertyIndex];
    }

    /////<summary></summary>
    internal void Y(int davPropertyIndex)
    {
      // Out-of-range indexes throw error 202; a null slot in range is replaced with a fresh MBJ.
      if (davPropertyIndex < 0 || davPropertyIndex >= _davproperties.Count)
        throw new euS(202, "Invalid DAVPropertyIndex.");
      if (_davproperties[davPropertyIndex] == null)
        _davproperties.l(new MBJ(), davPropertyIndex);
    }

    /////<summary></summary>
    internal void b()
    {
      _davproperties.Clear();
    }

    /////<summary>This property contains a collection of custom DAV properties.</summary>
    public eaa z()
    {
      return _davproperties;
    }

    /////<summary></summary>
    public int SV()
    {
      return _davproperties.Count;
    }

    internal void Cb(int v)
    {
      // Resizes the property list to v entries: when v is not above the count, aj(v) handles it;
      // otherwise it pads, for example a count of 2 and v = 5 appends three blank MBJ entries.
      if (v <= _davproperties.Count)
      {
        _davproperties.aj(v);
        return;
      }
      for (int i = _davproperties.Count; i < v; i++)
      {
        _davproperties.Add(new MBJ());
      }
    }
    ///<summary></summary>
    public void CJ(MBJ value)
    {
      _davproperties.Add(value);
    }
    private void CheckResourceIndex(int davResourceIndex )
    {
      // Same check-then-fill rule as Y, but for the resource list, with the same error code 202.
      if (davResourceIndex < 0 || davResourceIndex >= SX().Count)
        throw new euS(202, "Invalid DAVResourceIndex.");
      if (_davResources[davResourceIndex] == null)
        _davResources.l(new MBd(), davResourceIndex);
    }
    public eaa SX()
    {
      return _davResources;
    }
    /////<summary></summary>
    public int Sk()
    {
      return SX().Count;
    }
    protected internal override string WB(euk param)
    {
      // Handles named configuration parameters. In most branches, when h() is false the value is
      // stored and "" returned, otherwise the current value is returned; unknown names go to the
      // base.
      if (param.P("MaxResources"))
      {
        if (!param.h())
        {
          // -1 (the default) stores every reported resource, a positive n stores at most n, and 0
          // stores none; see r.
          _maxResources = param.P();
          return "";
        }
        return _maxResources + "";
      }
      else if (param.P("IsDir") && param.h())
      {
        // Read-only indexed query: the index is range-checked (error 202) and the MBd flag is
        // returned as text.
        int davresindex = param.b();
        CheckResourceIndex(davresindex);
        return ((MBd)_davResources[davresindex]).c() + "";
      }
      else if (param.P("QueryPropertyNames"))
      {
        if (!param.h())
        {
          // Replaces the whole list, so setting "a,b" after "c" leaves only a and b.
          _queryPropertyNames.R();
          string[] tmp = euT.z(param.g(), ",", true);
          for (int i = 0; i < tmp.Length; i++)
          {
            _queryPropertyNames.k(tmp[i]);
          }
          return "";
        }
        else
        {
          // Joins the names back with commas; an empty list gives "".
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          if (_queryPropertyNames.s() > 0)
          {
            sb.Append(_queryPropertyNames.V(0));
            for (int i = 1; i < _queryPropertyNames.s(); i++)
            {
              sb.Append(",");
              sb.Append(_queryPropertyNames.V(i));
            }
          }
          return sb.ToString();
        }
      }
      // xml dir listing inputs
      else if (param.P("XChildCount"))
      {
        // The X* queries read the XML that BO last loaded into ctlDirListing; an out-of-range
        // child index falls through and yields "".
        if (param.h()) return ctlDirListing.Wi() + "";
      }
      else if (param.P("XChildName"))
      {
        if (param.h())
        {
          int i = param.b();
          if (i >= 0 && i < ctlDirListing.Wi())
            return ((MoI)ctlDirListing.Lj()[i]).V();
        }
      }
      else if (param.P("XChildXText"))
      {
        if (param.h())
        {
          int i = param.b();
          if (i >= 0 && i < ctlDirListing.Wi())
            return ((MoI)ctlDirListing.Lj()[i]).LW();
        }
      }
      else if (param.P("XElement"))
      {
        if (param.h())
          return ctlDirListing.WR();
      }
      else if (param.P("XParent"))
      {
        if (param.h())
          return ctlDirListing.Ws();
      }
      else if (param.P("XPath"))
      {
        if (param.h())
          return ctlDirListing.Wo();
        // Setting XPath moves the current position in the loaded listing.
        ctlDirListing.GC(param.R());
      }
      else if (param.P("XSubTree"))
      {
        if (param.h()) return ctlDirListing.LH();
      }
      else if (param.P("XText"))
      {
        if (param.h()) return ctlDirListing.Wc();
      }
      else if (param.P("TransferredDataLimit"))
      {
        if (param.h())
        {
          return JD() + "";
        }
        IQ(param.k());
      }
      else if (param.P("DirListContentLength") && param.h())
      {
        // Holds the content length from the most recent directory item passed to r.
        return _dirListContentLength;
      }
      else  return base.WB(param);
      return "";
    }
    /////<summary></summary>
    public int CV(string value)
    {
      // Returns the index of the first property whose name matches by euT.JJ, or -1. Going through
      // u also fills any null slots it passes.
      for (int i = 0; i < this._davproperties.Count; i++)
      {
        if (euT.JJ(value, this.u(i).X()))
        {
          return i;
        }
      }
      return -1;
    }
    ///<summary></summary>
    public int Sq()
    {
      // Finds the first entry whose name matches "" by euT.JJ, or -1 when every entry is named.
      for (int i = 0; i < this._davproperties.Count; i++)
      {
        if (euT.JJ("", this.u(i).X()))
        {
          return i;
        }
      }
      return -1;
    }
    ///<summary></summary>
    public void A(string property, string value)
    {
      // Sets a property value by name. If no entry matches, it reuses the first entry with an
      // empty name and an empty value; only when none is found does it append a new DAV: entry.
      int i = this.CV(property);
      if (i == -1)
      {
        for (int j = 0; j < this._davproperties.Count; j++)
        {
          //recycle
          while (j < this._davproperties.Count && !euT.JJ("", this.u(j).X())) j++;
          if (j == this._davproperties.Count) break;
          if (this.u(j).n().Equals(""))
          {
            i = j;
            break;
          }
        }
      }
      if (i == -1)
      {
        this._davproperties.Add(new MBJ("DAV:", property, 0, "",  value, ""));
      }
      else
      {
        // A reused slot gets the new name as well as the value.
        this.u(i).Wr(property);
        this.u(i).WK(value);
      }
    }
    /////<summary></summary>
    public void g(string alias, string uri)
    {
      // Aliases other than "xmlns" become element prefixes through TT and GetNamespacePrefix.
      this._xmlns.Add(new MIr(uri, alias));
    }
    public string CX(string property )
    {
      for (int i = 0; i < this._davproperties.Count; i++)
      {
        // Exact, case-sensitive match, unlike the euT.JJ comparison in CV; a missing name throws
        // error 472.
        if ( (this.u(i).X()).Equals(property) )
        {
          return this.u(i).n();
        }
      }
      //error
      throw new euS(472, "No such property: " + property + ".");
    }
    /////<summary></summary>
    public override void TC()
    {
      this.SP();
    }

    protected internal void SP()
    {
      // Resets the base first, then clears every local field. The declared lock type "write" is
      // therefore replaced by "" during construction. _maxResources, the resource list,
      // _postDataB, _httpVersion and _password are not reset here.
      base.WS();

      this.Wp(60);
      
      this._lockTimeoutValue = this._lockOwnerValue = this._lockTypeValue = this._lockScopeValue = this._lockIdValue = this._requestBody = _additionalHeaders = "";
      this._postData = "";
      this._depth = 0;
      _overWrite = false;

      this._davproperties.Clear();
      this._xmlns.Clear();
      _queryPropertyNames.R();
      _dirListContentLength = "";
    }

    ///<summary></summary>
    public void Cm(string localFile)
    {
      // Builds the LOCK headers. When a lock token is already held, an If header is sent and no
      // lockinfo body, so the request refreshes that lock; otherwise a lockinfo body is built from
      // the lock fields.
      eaT headers = Sn();
      AppendDepthHeader(headers);
      if (this._lockTimeoutValue.Length > 0) headers.aj("Timeout: ").aj(this._lockTimeoutValue).aj("\r\n");
      if (this._lockIdValue.Length > 0) headers.aj("If: (<").aj(this._lockIdValue).aj(">)\r\n");
      this.Sb();
      base.WS(localFile);
      this.It("LOCK");
      base.OM(headers.Y());
      // The body is set only for a new lock and is reset to euP.xtg, the same empty value
      // _postDataB starts with, in the finally block.
      if (this._lockIdValue.Length == 0) gp(euT.JP(this.BuildLockInfo()));
      try
      {
        this.SL(2);
      }
      finally
      {
        this.It("");
        gp(euP.xtg);
      }

      // Only 200 or 201 is accepted; any other status throws error 9999 with the status text.
      if (this.gB(this.Jt()).Equals("200") || this.gB(this.Jt()).Equals("201"))
      {
        MIy ctldoc = new MIy(null, xtx);
        ctldoc.X(xts.c(this.JZ()), true);
        // Each lock field is overwritten from the reply's activelock element, or set to "" when it
        // is absent.
        if (ctldoc.GQ("/prop/lockdiscovery/activelock/locktype/[1]"))
        {
          ctldoc.GC("/prop/lockdiscovery/activelock/locktype/[1]");
          this._lockTypeValue = ctldoc.Wm();
        }
        else this._lockTypeValue = "";
        if (ctldoc.GQ("/prop/lockdiscovery/activelock/lockscope/[1]"))
        {
          ctldoc.GC("/prop/lockdiscovery/activelock/lockscope/[1]");
          this._lockScopeValue = ctldoc.Wm();
        }
        else this._lockScopeValue = "";
        if (ctldoc.GQ("/prop/lockdiscovery/activelock/owner/href"))
        {
          ctldoc.GC("/prop/lockdiscovery/activelock/owner/href");
          this._lockOwnerValue = ctldoc.Wc();
        }
        else this._lockOwnerValue = "";
        if (ctldoc.GQ("/prop/lockdiscovery/activelock/timeout"))
        {
          ctldoc.GC("/prop/lockdiscovery/activelock/timeout");
          this._lockTimeoutValue = ctldoc.Wc();
        }
        else this._lockTimeoutValue = "";
        // The token is the one required field: without it error 476 is thrown, and the other
        // fields already hold the new values.
        if (ctldoc.GQ("/prop/lockdiscovery/activelock/locktoken/href"))
        {
          ctldoc.GC("/prop/lockdiscovery/activelock/locktoken/href");
          this._lockIdValue = ctldoc.Wc();
        }
        else throw new euS(476, "Server did not return a locktoken value.");
      }
      else throw new euS(9999, "Unknown server response: " + this.Jt() + ".");

    }
    ///<summary></summary>
    public void Ck(string localFile)
    {
      eaT headers = Sn();
      // Sends the held token as Lock-Token. The token is cleared only after the request returns,
      // so a failed UNLOCK keeps it.
      if (this._lockIdValue.Length > 0) headers.aj("Lock-Token: <").aj(this._lockIdValue).aj(">\r\n");
      Sb();
      base.OM(headers.Y());
      base.WS(localFile);
      this.It("UNLOCK");
      try
      {
        this.SL(2);
      }
      finally
      {
        this.It("");
      }
      this._lockIdValue = "";
    }
    ///<summary></summary>
    public void CP(string localFile)
    {
      Sb();
      base.OM(Sn().Y());
      base.WS(localFile);
      this.It("MKCOL");
      try
      {
        this.SL(2);
      }
      finally
      {
        this.It("");
      }
      // A 207 multistatus reply means part of the operation failed, so it is turned into error
      // 471; MKCOL, DELETE, COPY and MOVE all apply this rule.
      if (this.gB(this.Jt()).Equals("207")) //multistatus
        throw new euS(471, "Server error: " + this.Jt());
    }
      
    ///<summary></summary>
    public void Ct(string localFile)
    {
      // Sends the string body and then stores the response bytes in _postDataB, where Cu and CY
      // can send them later.
      try
      {
        Sb();
        base.Sj(_postData);
        base.OM(Sn().Y());
        base.WS(localFile);
        base.SL(1);
        _postDataB = this.JZ();
      }
      finally
      {
        // The base string body is cleared even on failure so the next request does not reuse it.
        base.Sj("");
      }
    }

    ///<summary></summary>
    public void Cu(string localFile)
    {
      // Sends _postDataB as the body through base.SG; the empty body is restored afterwards.
      Sb();
      gp(_postDataB);
      base.OM(Sn().Y());
      try
      {
        base.SG(localFile);
      }
      finally
      {
        gp(euP.xtg);
      }
    }

    ///<summary></summary>
    public void CY(string localFile)
    {
      // Passes both the string body and the byte body to the base before base.Sr; both are reset
      // in finally.
      try
      {
        Sb();
        base.X(_postData);
        gp(_postDataB);
        base.OM(Sn().Y());
        base.Sr(localFile);
      }
      finally
      {
        base.X("");
        gp(euP.xtg);
      }
    }
    ///<summary></summary>
    public void J(string remoteFile, string appendFile)
    {
      // COPY, using appendFile as the Destination value.
      this.SendCopyOrMove("COPY", remoteFile, appendFile);
    }
    ///<summary></summary>
    public void b(string remoteFile, string destinationUrl)
    {
      // MOVE shares the same header and error handling as COPY.
      this.SendCopyOrMove("MOVE", remoteFile, destinationUrl);
    }
    /////<summary></summary>
    public void Jb(string remoteFile)
    {
      Sb();
      base.OM(Sn().Y());
      base.WS(remoteFile);
      this.It("DELETE");
      try
      {
        this.SL(2);
      }
      finally
      {
        this.It("");
      }
      if (this.gB(this.Jt()).Equals("207")) //multistatus
        throw new euS(471, "Server error: " + this.Jt());
    }
    /////<summary></summary>
    public void JC(string remoteFile )
    {
      // Asks for property names only: with no DAV prefix the body is a propfind root holding a
      // single propname element.
      string ns = this.TT();
      string pfreq = "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + ns + "propfind" + this.i() +
        "><" + ns + "propname/></" + ns + "propfind>";
      this.J(remoteFile, "PROPFIND", pfreq);
    }
    /////<summary></summary>
    public void JJ(string remoteFile )
    {
      // The body asks for allprop when no properties are listed, or for the listed names.
      this.J(remoteFile, "PROPFIND", this.BuildPropFind());
    }
    /////<summary></summary>
    public void Jw(string remoteFile )
    {
      // BuildPropertyUpdate throws before any request is sent when no entry has an operation.
      this.J(remoteFile, "PROPPATCH", this.BuildPropertyUpdate());
    }
    /////<summary></summary>
    public void JV(string remoteFile )
    {
      // Streaming stays set only while the request runs; it is reset in a finally block, so an
      // exception does not leave it true.
      streaming = true;
      // Old resources are cleared first so that r refills the list from this listing only.
      this.SX().Clear();
      string prfreq = "";
      // With no query names the body stays empty; otherwise it asks for allprop plus each named
      // element, written without a namespace prefix.
      if (_queryPropertyNames.s() > 0)
      {
        eaT pr = new eaT();
        pr.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        string ns = this.TT();
        pr.aj("<" + ns + "propfind" + this.i() + ">")
          .aj("<" + ns + "allprop/>");
        for (int i = 0; i < _queryPropertyNames.s(); i++)
        {
          pr.aj("<").aj(_queryPropertyNames.V(i)).aj("/>");
        }
        pr.aj("</" + ns + "propfind>");
        prfreq = pr.Y();
      }
      try
      {
        this.J(remoteFile, "PROPFIND", prfreq);
      }
      finally
      {
        streaming = false;
      }
    }
    ///<summary></summary>
    public bool JX(string remoteFile)
    {
      // Sends a HEAD request and reports whether it succeeded.
      Sb();
      base.OM(Sn().Y());
      base.WS(remoteFile);
      this.It("HEAD");
      try
      {
        try
        {
          this.SL(3);
        }
        catch (euS ioex)
        {
          // A failure whose status is 404 returns false; other failures, or a failure with empty
          // status text, are rethrown.
          if(euT.JD(this.Jt()) || !this.gB(this.Jt()).Equals("404"))
            throw ioex;
          else return false;
        }
      }
      finally
      {
        this.It("");
      }
      // A reply that does not throw counts as found only for 200; any other status gives false.
      return this.gB(this.Jt()).Equals("200");
    }

    /// <summary>
    /// Sends any verb with the string body or, when localFile is non-empty, with that file's
    /// content as the body; localFile must not be null because its Length is read.
    /// </summary>
    public virtual void BO(string method, string remoteFile, string localFile )
    {
      try
      {
        Sb();
        this.It(method);
        base.X(_postData);
        base.OM(Sn().Y());
        base.WS(remoteFile);
        if (localFile.Length > 0) this.gp(xts.i(localFile));
        base.SL(2);
        // The listing is reset after every request, so a reply that is not XML leaves it empty.
        ctlDirListing.LD();
        if (this.Jw().Contains("text/xml") || this.Jw().Contains("application/xml"))
        {
          euH xmldata = new euH();
          xmldata.aE(xts.c(this.JZ()));
          // An XML reply that yields nothing returns early; the finally block still runs.
          if (xmldata.vO() == 0) return;
          ctlDirListing.GB(true);
          ctlDirListing.HH(xmldata.vT());
        }
      }
      finally
      {
        base.X("");
        It("");
        // The verb, the string body and the byte body are reset even when the request throws.
        gp(euP.xtg);
      }
    }

    protected internal eaT Sn()
    {
      // Each request's header block starts with the user headers from OM and adds Cache-Control:
      // no-cache when Jb().s() is non-empty.
      eaT rv = new eaT(_additionalHeaders);
      if (this.Jb().s().Length > 0) rv.aj("Cache-Control: no-cache\r\n");
      return rv;
    }
    //////private/internal helpers

    private void SendCopyOrMove(string method, string sourceUrl, string destinationUrl)
    {
      eaT headers = Sn();
      // The destination goes through euT.CV only when Jk() is true; otherwise it is sent
      // unchanged.
      headers.aj("Destination: ").aj( Jk() ? euT.CV(destinationUrl) : destinationUrl ).aj("\r\n");
      this.AppendDepthHeader(headers);
      // Overwrite is sent only when the flag is true, as "Overwrite: T"; false omits the header
      // entirely.
      if (this._overWrite)
        headers.aj("Overwrite: ").aj(this._overWrite ? "T" : "F").aj("\r\n");
      if (this._lockIdValue.Length > 0) headers.aj("If: (<").aj(this._lockIdValue).aj(">)\r\n");
      // A body is attached only when _requestBody is non-empty; SP leaves it as "".
      if (this._requestBody.Length > 0) gp(euT.JP(this._requestBody));
      this.Sb();
      this.It(method);
      base.WS(sourceUrl);
      // Headers are set after Sb because Sb resets the base state.
      base.OM(headers.Y());
      try
      {
        this.SL(2);
      }
      finally
      {
        this.It("");
      }
      if (this.gB(this.Jt()).Equals("207")) //multistatus
        throw new euS(471, "Server error: " + this.Jt());
    }

    ///<retval>string</retval>
    private string BuildLockInfo()
    {
      eaT retVal = new eaT();
      string ns = this.TT();
      //construct the lockinfo element
      retVal.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>")
        .aj("<" + ns + "lockinfo" + this.i() + ">");

       // "exclusive" and "shared" get the DAV prefix, while any other value is used as the element
       // name unchanged. With the prefix "D:", exclusive gives an exclusive element nested inside
       // a lockscope element, both prefixed with D.
       if (_lockScopeValue.Length > 0)
       {
         string val = _lockScopeValue;
         if (val.Equals("exclusive") || val.Equals("shared")) 
           val = ns + val;
         retVal.aj("<" + ns + "lockscope>").aj("<").aj(val)
           .aj("/>").aj("</" + ns + "lockscope>"); //exclusive/shared
       }
       // Only "write" is prefixed; an empty lock type omits the locktype element.
       if (_lockTypeValue.Length > 0)
       {
         string val = _lockTypeValue;
         if (val.Equals("write"))
           val = ns + val;
         retVal.aj("<" + ns + "locktype>").aj("<").aj(val)
           .aj("/>").aj("</" + ns + "locktype>"); //write
       }
       // The owner element is always written, with an empty href when no owner is set.
       retVal.aj("<" + ns + "owner>").aj("<" + ns + "href>")
         .aj(_lockOwnerValue).aj("</" + ns + "href>").aj("</" + ns + "owner>"); 
       retVal.aj("</" + ns + "lockinfo>");
      return retVal.Y();
    }

    protected internal virtual string TT()
    {
      // Returns "alias:" for the last DAV: entry whose alias is not "xmlns". With only the TW
      // default entry it returns "", so all elements are unprefixed.
      string nsattribute = "";
      for (int i = 0; i < this._xmlns.Count; i++)
      {
        MIr ns = (MIr)this._xmlns[i];
        if ((ns.V()).Equals("DAV:") && ns.X().Length > 0)
          if (!(ns.X()).Equals("xmlns"))
            //we have a namespace for DAV, so we need to apply the prefix
            nsattribute = ((MIr)this._xmlns[i]).X() + ":";
      }
      return nsattribute;
    }

    private string BuildPropFind()
    {
      eaT retVal = new eaT();
      retVal.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      string ns = this.TT();
      retVal.aj("<" + ns + "propfind" + this.i() + ">");
      // An empty property list requests allprop; otherwise each property is listed under prop.
      if (this._davproperties.Count == 0)
      {
        retVal.aj("<" + ns + "allprop/>");
      }
      else
      {
        retVal.aj("<" + ns + "prop>");
        for (int i = 0; i < this._davproperties.Count; i++)
        {
          MBJ dp = this.u(i);
          // Properties with their own namespace use that namespace's alias; if the namespace has
          // no alias other than xmlns the prefix is "".
          retVal.aj("<").aj( (( dp.k()).Length > 0) ? this.GetNamespacePrefix(dp.k()) : ns).aj(dp.X() + "/>");
        }
        retVal.aj("</" + ns + "prop>");
      }
      retVal.aj("</" + ns + "propfind>");
      return retVal.Y();
    }

    ///<param name="ns">string</param>
    private string GetNamespacePrefix(string ns)
    {
      // The first entry with a matching URI and an alias other than "xmlns" wins.
      for (int i = 0; i < _xmlns.Count; i++)
      {
        MIr n = (MIr)_xmlns[i];
        if (n.V().Equals(ns))
          if (!n.X().Equals("xmlns"))
            return n.X() + ":";
      }
      return "";
    }

    private string BuildPropertyUpdate()
    {
      eaT retVal = new eaT();
      string ns = this.TT();
      retVal.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      retVal.aj("<" + ns + "propertyupdate" + this.i() + ">");
      bool hasOps = false;
      for (int i = 0; i < this._davproperties.Count; i++)
      {
        // The type indexes PatchOperations: 1 is set, 2 is remove, and 0 skips the entry.
        int type = u(i).q();
        if (type == 0) continue;
        hasOps = true;
        MBJ dp = u(i);
        retVal.aj("<" + ns + PatchOperations[type] + ">").aj("<" + ns + "prop>").aj("<").aj( (dp.k().Length > 0) ? this.GetNamespacePrefix(dp.k()) : ns).aj(dp.X());
        // A non-empty value is written as element content; otherwise the element is self-closing.
        // For example, type 1, name author and value x with no prefix writes an author element
        // containing x inside set and prop.
        if (dp.n().Length > 0) retVal.aj(">" + dp.n() + "</").aj( (dp.k().Length > 0) ? this.GetNamespacePrefix(dp.k()) : ns).aj(dp.X() + ">");
        else retVal.aj("/>");
        retVal.aj("</" + ns + "prop>").aj("</" + ns + PatchOperations[type] + ">");
      }
      // Error 477 is thrown after the loop if every entry had type 0.
      if(!hasOps) throw new euS(477, "PatchProperties cannot be performed when no property operations are specified.");
      retVal.aj("</" + ns + "propertyupdate>");
      return retVal.Y();
    }

    ///<param name="postData">string</param>
    protected internal void J(string remoteFile, string method, string postData)
    {
      // Shared path for the PROPFIND and PROPPATCH requests, which sends the body as UTF-8 XML.
      Sb();
      eaT headers = Sn();
      AppendDepthHeader(headers);
      base.OM(headers.Y());
      this.go("text/xml; charset=\"utf-8\"");
      It(method);
      base.WS(remoteFile);
      gp(euT.JN(postData));
      // Mode 1 makes BT pass incoming data to ctlOutputHeaders while this request runs.
      callMode = 1;
      _davproperties.aj(0);
      // The callers build the body from _xmlns and _davproperties as an argument, which is
      // evaluated before this method runs, so clearing them here is safe. Namespaces added with g
      // must be added again before the next request.
      _xmlns.Clear();
      ctlOutputHeaders.OL();
      try
      {
        base.SL(2);
      }
      finally
      {
        gp(euP.xtg); 
        It("");
        // Restored even on failure so later transfers are not sent to the header parser.
        callMode = 0;
      }
    }

    protected internal void Sb()
    {
      // Saves the values the base reset would lose, then restores them together with the local
      // HTTP version and password.
      MPP tempTunnel = null;
      try
      {
        // If cloning fails, the exception is swallowed and that value is not restored after the
        // reset.
        tempTunnel = (MPP)this.Jb().Clone();
      }
      catch (System.Exception ex)
      {}
      string localfile = w();
      int savedNumber = Cu();
      string savedText1 = CP();
      string savedText2 = Ct();
      string savedText3 = base.J();
      eaa savedList = new eaa();
      savedList.AddRange(this.Jr());
      base.WS();
      base.X(localfile);
      base.SZ(_httpVersion);
      base.OU(_password);
      gs(savedNumber);
      gQ(savedText1);
      gr(savedText2);
      base.g(savedText3);
      Ir(savedList);
      if (tempTunnel != null) 
      {
        gW(tempTunnel);
      }
    }
    public override void BT(int direction, long progress, byte[] text)
    {
      // Forwards every transfer to the owner, with the progress passed through vnm[direction].
      if (this.parent != null) parent.FireTransfer(direction, progress, vnm[direction].X(progress), text);
      try
      {
        // Only incoming data (direction 1) during a J request (callMode 1) with a 2xx status is
        // parsed.
        if(direction == 1 && this.callMode == 1 && this.gB(Jt()).StartsWith("2", System.StringComparison.Ordinal) )
        {
          try
          {
            string line = euT.JH(text);
            this.ctlOutputHeaders.vH(line);
          }
          catch(euS eError)
          {
            // Parser errors are passed to ra rather than ending the transfer; the outer catch
            // swallows any euS from that handling too.
            ra(eError);
          }
        }
      }
      catch(euS e)
      {}
    }
    ///<param name="desc">string</param>
    public override void NN(string address, System.Int32 port, string status, string desc) { if (this.parent != null) parent.FireConnectionStatus(address, port, status); }
    ///<param name="statusCode">int</param>
    ///<param name="description">string</param>
    public override void QB(System.Int32 statusCode, string description) { if (this.parent != null) parent.FireConnected(statusCode, description); }
    ///<param name="statusCode">int</param>
    ///<param name="description">string</param>
    public override void QQ(System.Int32 statusCode, string description) { base.QQ(statusCode, description); if (this.parent != null) parent.FireDisconnected(statusCode, description); }
    ///<param name="field">String</param>
    ///<param name="value">String</param>
    public override void Qp(string field, string value) { if (this.parent != null && this.xtt == null) parent.FireHeader(field, value); }
    ///<param name="location">string</param>
    public override void QE(string location, bool[] accept) { if (this.parent != null) parent.FireRedirect(location, accept); }
    /////<param name="version">HTTP version of the response.</param>
    /////<param name="statusCode">The numeric status code returned by the HTTP server.</param>
    /////<param name="description">Description of the status code.</param>
    public override void BW(string version, System.Int32 statusCode, string description) { if (this.parent != null) parent.FireStatus(version, statusCode, description); }
    /////<param name="direction">0 = outgoing, 1 = incoming</param>
    /////<param name="message">The message.</param>
    public override void BS(int direction, string message, string logType) { if (this.parent != null) parent.FireLog(direction, message, logType); }
    /////<param name="direction">0 = outgoing, 1 = incoming</param>
    public override void WT(int direction) { if (this.parent != null) parent.FireStartTransfer(direction); }
    /////<param name="direction">0 = outgoing, 1 = incoming</param>
    public override void WW(int direction) { if (this.parent != null) parent.FireEndTransfer(direction); }
    /// <summary>
    /// Errors are dropped when there is no MgL owner.
    /// </summary>
    public override void FireError(int errorCode, string description) { if (this.parent != null) parent.FireError(errorCode, description); }
    ///<param name="cookieName">The name of the incoming cookie.</param>
    ///<param name="cookieValue">Value of the incoming cookie.</param>
    ///<param name="cookieExpire">Expiration date of the incoming cookie.</param>
    ///<param name="cookieDomain">Domain of the incoming cookie.</param>
    ///<param name="cookiePath">Path of the incoming cookie.</param>
    ///<param name="cookieSecure">True if the incoming cookie is secure; False otherwise.</param>
    public override void jM(string cookieName, string cookieValue, string cookieExpire, string cookieDomain, string cookiePath, bool cookieSecure) { if (this.parent != null && this.xtt == null) parent.FireSetCookie(cookieName, cookieValue, cookieExpire, cookieDomain, cookiePath, cookieSecure); }

    /////<summary>Fires when an item is reported.</summary>
    public void R(string remoteFile, string appendFile) { if (this.parent != null) parent.FireResourceProperties(remoteFile, appendFile); }
    /////<summary>Fires when a directory listing item is reported.</summary>
    public virtual void r(string remoteFile, string resourceName, string resourceLink, long contentLength, string lastModified, string contentType, bool isCollection) 
    {  
      // Storing depends on the cap: with _maxResources = 2, the first two items are stored and the
      // third is not, but it still updates _dirListContentLength and still reaches FireDirList.
      if(_maxResources == -1 || (_maxResources>0 && this._davResources.Count < _maxResources))
      {
        MBd dr = new MBd(remoteFile, resourceName, resourceLink, contentLength, lastModified, contentType, isCollection);
        this._davResources.Add(dr);
      }
      // Overwritten on every item, so it holds the last item's length.
      _dirListContentLength = contentLength + "";
      if (this.parent != null) parent.FireDirList(remoteFile, resourceName, resourceLink, contentLength, lastModified, contentType); 
    }  

    private string _additionalHeaders = "";
    private string _requestBody = "";
    private string _lockIdValue = "";
    private string _lockScopeValue = "";
    /// <summary>
    /// Reset to "" by SP during construction, so this initial value lasts only until then.
    /// </summary>
    private string _lockTypeValue = "write";
    private string _lockOwnerValue = "";
    private string _lockTimeoutValue = "";
    /// <summary>
    /// True only while JV runs.
    /// </summary>
    public bool streaming = false;
    private int _depth = 0;
    /// <summary>
    /// 1 only inside J; BT reads it.
    /// </summary>
    private int callMode = 0;
    private MSS ctlOutputHeaders = null;
    protected internal eaa _xmlns = new eaa();
    private MIy ctlDirListing = null;
    private eaa _davproperties = new eaa();
    private eaa _davResources = new eaa();
    public euo _queryPropertyNames = new euo();
    /// <summary>
    /// -1 means store all resources; see r.
    /// </summary>
    private int _maxResources = -1;
    private string _dirListContentLength = "";
    private bool _overWrite = false;
    protected internal string _postData = "";
    /// <summary>
    /// euP.xtg is the empty value this class restores after each request that sends a body.
    /// </summary>
    protected internal byte[] _postDataB = euP.xtg;
    private string _httpVersion = "";
    private string _password = "";
    private MgL parent = null;
  
  /// <summary>
  /// Index 0 is left blank because type 0 means no operation and is skipped.
  /// </summary>
  private static string[] PatchOperations = {"","set","remove"};
  }
}
