/*
 * Builds and sends LDAP protocol messages for a connection, and handles the calls around them.
 * SendOperationAsync does most of the work. It picks one of ten request kinds by an integer code
 * and writes a text trace next to the encoded message. It then attaches request controls, seals
 * the bytes if needed, sends them, and keeps calling StartAsync until the given ChangeTag reports
 * a reply. The connectTimeout field acts as a counter whose value goes into each outgoing message,
 * and SendControlAsync reads it too. The other methods check the required DN settings, walk the
 * values of a request node, and wrap the start and close steps.
 */
namespace TlsHandshake
{
  using System;
  using System.Threading.Tasks;

  internal partial class LdapConnection : TransferSession
  {
    /// <summary>
    /// Rebuilds controlList from the request's values, read by index. When searchScope equals _kuh,
    /// it also calls RenameAsync for each value, and SetPasswordAsync as well if _72c is set. The
    /// loop has no exit of its own and ends only when a call in its body throws MailException. That
    /// exception is swallowed, so entries added before the throw stay in controlList. Any other
    /// exception type propagates.
    /// </summary>
    internal async Task LoadAttributesAsync(Asn1Node request, int searchScope, int messageId)
    {
      try
      {
        controlList.Clear();
        int index = 0;
        while (true)
        {
          string currentDn = BytesToString(request._iXi(index));
          controlList.Add(new TextAttributeValue(currentDn));
          if (searchScope == _kuh)
          {
            await RenameAsync(messageId, currentDn).ConfigureAwait(false);
            if (_72c)
            {
              await SetPasswordAsync(messageId, currentDn).ConfigureAwait(false);
            }
          }
          index++;
        }
      }
      catch (MailException)
      {
      }
    }

    /// <summary>
    /// skipChecks chooses which setting is required: true demands RetryPolicy and gives the Users
    /// DN message, false demands Options and gives the Computers DN message. If the value is empty,
    /// one SetBoolAsync(forceRefresh) call tries to fill it and the value is checked again. If it
    /// is still empty, a MailException with code -1 is thrown.
    /// </summary>
    internal async Task ValidateDnAsync(bool skipChecks, bool forceRefresh)
    {
      if (RetryPolicy.Length == 0 && skipChecks)
      {
        await SetBoolAsync(forceRefresh).ConfigureAwait(false);
        if (RetryPolicy.Length == 0)
        {
          throw new MailException(-1, "Failed to find Users DN, please set the 'UsersDN' configuration setting.");
        }
      }
      if (Options.Length == 0 && !skipChecks)
      {
        await SetBoolAsync(forceRefresh).ConfigureAwait(false);
        if (Options.Length == 0)
        {
          throw new MailException(-1, "Failed to find Computers DN, please set the 'ComputersDN' configuration setting.");
        }
      }
    }

    internal async Task SendControlAsync(int messageId)
    {
      // Session2 is non-null only when LastActivityTicks is nonzero. It is built from the current
      // counter value, which is the number the next SendOperationAsync call writes into its
      // message.
      Session2 = LastActivityTicks != 0L ? new ChangeTag(connectTimeout) : null;
      await ProcessControlAsync(messageId, Session2).ConfigureAwait(false);
    }

    /// <summary>
    /// A non-null pendingResponse makes the call wait after sending. Operation codes 1 to 10 match
    /// the trace names written below; any other code falls through the switch and leaves the
    /// request node empty.
    /// </summary>
    internal async Task SendOperationAsync(int operation, ChangeTag pendingResponse)
    {
      TextBuffer writer = new TextBuffer();
      responseControlOids._o3f(0);
      responseControlValues._o3f(0);
      Asn1Node message = new Asn1Node();
      Asn1Node request = new Asn1Node();
      Asn1Node values = new Asn1Node();
      // The post-increment gives the message the current counter value and then moves the counter
      // on, so connectTimeout - 1 in the trace lines is the same number. For example, with a
      // counter of 5 the message carries 5, the trace shows 5 and the next message gets 6.
      message._KLF(connectTimeout++);
      switch (operation)
      {
        case 1:
          WriteLdifNumber("bindRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          request._KLF(protocolVersion);
          request._7kD(StringToBytes(baseDn));
          // A GetTimeout6() result of 0 selects the simple branch, which sends the password; any
          // other value takes the SASL branch.
          if (GetTimeout6() == 0)
          {
            WriteLdifAttribute("simple", null, writer);
            request._izh(StringToBytes(password), ControlValueTag);
          }
          else
          {
            Asn1Node sasl = new Asn1Node();
            string mechanism = null;
            // Values 2, 3 and 6 all map to GSS-SPNEGO. Value 7 also sets pendingBytes to
            // LicenseChecker.Empty, so the non-null check below appends it for EXTERNAL.
            switch (GetTimeout6())
            {
              case 1:
                mechanism = "DIGEST-MD5";
                WriteLdifAttribute("sasl DIGEST-MD5", null, writer);
                break;
              case 2:
              case 3:
              case 6:
                mechanism = "GSS-SPNEGO";
                WriteLdifAttribute("sasl GSS-SPNEGO", null, writer);
                break;
              case 7:
                mechanism = "EXTERNAL";
                pendingBytes = LicenseChecker.Empty;
                WriteLdifAttribute("sasl EXTERNAL", null, writer);
                break;
            }
            sasl._7kD(StringToBytes(mechanism));
            // pendingBytes is appended and traced only when it is non-null; otherwise the
            // mechanism name is sent alone.
            if (pendingBytes != null)
            {
              sasl._7kD(pendingBytes);
              WriteLdifAttribute("saslToken", EncodeFilter(pendingBytes), writer);
            }
            request._DYi(sasl._yXg(), _Upg);
          }
          request._1rg(_e3A);
          break;
        case 2:
          WriteLdifNumber("unbindRequest", connectTimeout - 1, writer);
          request._zwA(_KFI);
          break;
        case 3:
          WriteLdifNumber("searchRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          request._7kD(StringToBytes(baseDn));
          request._G7b(messageLimit);
          request._G7b(sizeLimit2);
          request._KLF(timeLimit);
          request._KLF(derefPolicy);
          request._xBI(!autoBind);
          FilterParser parser = new FilterParser(StringToBytes(Formatted), 0);
          request._DYF(parser.GetFilter());
          WriteLdifAttribute("filter", Formatted, writer);
          // With _Vzi set, the attribute names come from _xfe, the list saved when pageSize was
          // positive. Later pages therefore reuse the names captured earlier instead of reading
          // the current attributes.
          if (_Vzi)
          {
            WriteLdifAttribute("size", pageSize.ToString(), writer);
            WriteLdifAttribute("pageCookie", EncodeFilter(pageCookie), writer);
            for (int i = 0; i < _xfe.Count; i++)
            {
              values._7kD(StringToBytes((string)_xfe[i]));
            }
          }
          else
          {
            for (int i = 0; i < GetAttributeCount(); i++)
            {
              values._7kD(StringToBytes(GetAttribute(i)._Vbi()));
            }
            // A positive pageSize copies the attribute names into _xfe for the _Vzi branch above;
            // zero or a negative value leaves _xfe untouched.
            if (pageSize > 0)
            {
              WriteLdifAttribute("size", pageSize.ToString(), writer);
              _xfe.Clear();
              for (int i = 0; i < GetAttributeCount(); i++)
              {
                _xfe.Add(GetAttribute(i)._Vbi());
              }
            }
          }
          values._4zh();
          request._DYF(values);
          request._1rg(_snh);
          break;
        case 4:
          WriteLdifNumber("modifyRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          request._7kD(StringToBytes(baseDn));
          request._DYF(BuildAttributeRequest(true));
          request._1rg(_ncD);
          break;
        case 5:
          WriteLdifNumber("modifyRDNRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          WriteLdifAttribute("newRDN", filter, writer);
          request._7kD(StringToBytes(baseDn));
          request._7kD(StringToBytes(filter));
          request._xBI(connected);
          if (userName.Length != 0)
          {
            request._izh(StringToBytes(userName), ControlValueTag);
          }
          request._1rg(_L5h);
          break;
        case 6:
          WriteLdifNumber("addRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          request._7kD(StringToBytes(baseDn));
          request._DYF(BuildAttributeRequest(false));
          request._1rg(_yEd);
          break;
        case 7:
          WriteLdifNumber("delRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          request._izh(StringToBytes(baseDn), _mBJ);
          break;
        case 8:
          WriteLdifNumber("compareDNRequest", connectTimeout - 1, writer);
          WriteLdifAttribute(null, baseDn, writer);
          // Only attribute 0 is used, so at least one attribute must be set before a compare
          // request.
          values._7kD(StringToBytes(GetAttribute(0)._Vbi()));
          values._7kD(EncodeRequest(GetAttribute(0), true));
          values._4zh();
          request._7kD(StringToBytes(baseDn));
          request._DYF(values);
          request._1rg(_BMD);
          break;
        case 9:
          WriteLdifNumber("abandonRequest", connectTimeout - 1, writer);
          // retryCount supplies the message ID to abandon, as its trace label shows.
          WriteLdifAttribute("abandonMessageId", retryCount.ToString(), writer);
          request._bEB(retryCount, _Mwi);
          break;
        case 10:
          WriteLdifNumber("extendedReq", connectTimeout - 1, writer);
          request._1rg(_tUj);
          request._izh(_lKI, ControlValueTag);
          // _JmC is appended only when it has content; null and empty arrays are both skipped.
          if (_JmC != null && _JmC.Length != 0)
          {
            request._izh(_JmC, CriticalityTag);
          }
          break;
      }
      message._DYF(request);
      Asn1Node controls = null;
      if (operation == 3)
      {
        // Only search requests carry headerBuffer and responseBuffer, and only when either one
        // reports a nonzero _5GD().
        if (headerBuffer._5GD() != 0 || responseBuffer._5GD() != 0)
        {
          controls = new Asn1Node();
          controls._DYF(headerBuffer);
          controls._DYF(responseBuffer);
        }
      }
      if (_Had.Count > 0)
      {
        if (controls == null)
        {
          controls = new Asn1Node();
        }
        // _Had and _WpE are read together by index, so _WpE needs at least as many entries as
        // _Had. Each control gets false through _xBI, and its value is added only when non-empty.
        for (int i = 0; i < _Had.Count; i++)
        {
          Asn1Node control = new Asn1Node();
          control._7kD((byte[])_Had[i]);
          control._xBI(false);
          byte[] value = (byte[])_WpE[i];
          if (value.Length != 0)
          {
            control._7kD(value);
          }
          control._4zh();
          controls._DYF(control);
        }
      }
      if (controls != null)
      {
        controls._1rg(160);
        message._DYF(controls);
      }
      message._4zh();
      byte[] payload = message._yXg();
      // Bind requests are never sealed; other operations are sealed when NeedsSaslSealing() is
      // true.
      if (operation != 1 && NeedsSaslSealing())
      {
        payload = SealMessage(payload);
      }
      await SendDataAsync(payload).ConfigureAwait(false);
      // This replacement comes after SendDataAsync, so it changes only the bytes passed to the hex
      // dump, not what was sent. It applies to simple binds when GetVerifyPeer() is true.
      if (GetVerifyPeer() && operation == 1 && GetTimeout6() == 0)
      {
        payload = EncryptPayload(payload);
      }
      await SaslBindAsync(0, writer._3aF(), FormatHexDump(payload)).ConfigureAwait(false);
      // Unbind never waits for a reply, and neither does a call with no pendingResponse.
      if (operation == 2 || pendingResponse == null)
      {
        return;
      }
      // Each pass runs StartAsync once and rechecks IsDirty(), so the call returns only after
      // pendingResponse reports a change.
      while (!pendingResponse.IsDirty())
      {
        // If the connection drops while waiting, the loop ends with MailException code _u4d
        // instead of running on.
        if (!IsConnected3())
        {
          throw new MailException(_u4d, "Protocol error.");
        }
        await StartAsync().ConfigureAwait(false);
      }
    }

    internal async Task ConnectAsync(bool forceReload)
    {
      await SendStartTlsAsync(forceReload).ConfigureAwait(false);
      // The empty payload is sent only after SendStartTlsAsync completes, and only when
      // IsNoDelay() is true.
      if (IsNoDelay())
      {
        await SendPayloadAsync(LicenseChecker.Empty, false).ConfigureAwait(false);
      }
    }

    internal async Task CloseAsync(int messageId)
    {
      await HandleTimeoutAsync(messageId).ConfigureAwait(false);
    }
  }
}
