/*
 * Provides the connection's directory operations, most of which set a few instance fields and then
 * call SetResultCodeAsync with an integer code, plus a key-based configuration getter and setter.
 * Several operations change shared state, such as baseDn, attributeList or userName, only for the
 * length of that call and restore it in a finally block. ExecuteOperationAsync binds and later
 * abandons the connection only when it was not already connected. ConfigAsync returns the current
 * value when the entry is a flag, otherwise stores the value and returns an empty string.
 */
using System;
using System.Threading.Tasks;


namespace TlsHandshake {
  internal partial class LdapConnection : TransferSession {

    internal async Task SetPasswordAsync(string sUser, string sOldPassword, string sNewPassword) {
      // The container DN is saved so the finally block can put it back, even if building the
      // request or the call throws.
      string sUserContainer = this.baseDn;
      try {
        // Making sure that there isn't any in-memory cached data
        this.baseDn = "CN=" + sUser + "," + sUserContainer;
        // Clearing the list ensures that only the modifications built below are present when the
        // operation runs.
        this.attributeList.Clear();

        // With an old password, a modification with op 1 holding the old value is added first. The
        // value is wrapped in double quotes and encoded as UTF-16LE, so "abc" becomes five
        // characters and ten bytes.
        if (!StringUtil.IsNullOrEmpty(sOldPassword)) {
          DirectoryAttributeModification prop = new DirectoryAttributeModification("unicodePwd");
          string s = "\"" + sOldPassword + "\"";
          prop.SetValues(System.Text.Encoding.Unicode.GetBytes (s));
          prop.SetModOp(1);
          this.attributeList.Add(prop);
        }

        DirectoryAttributeModification prop2 = new DirectoryAttributeModification("unicodePwd");
        string s2 = "\"" + sNewPassword + "\"";
        prop2.SetValues(System.Text.Encoding.Unicode.GetBytes (s2));
        // With no old password the list holds a single entry with op 2. Otherwise it holds two
        // entries in order: op 1 for the old value, then op 0 for the new one.
        prop2.SetModOp(StringUtil.IsNullOrEmpty(sOldPassword) ? 2 : 0);
        this.attributeList.Add(prop2);

        // Now perform the password operation
        await this.SetResultCodeAsync(14).ConfigureAwait(false);
      } finally {
        this.baseDn = sUserContainer;
      }
    }

    internal async Task ConnectUserAsync(string sUserName) {
      // userName is set only for this call and reset to an empty string afterwards, even if the
      // call throws. connected is cleared before the call runs.
      this.userName = sUserName;
      this.filter = this.ExtractAttributeValue(this.baseDn);
      this.connected = false;
      try {
        await this.SetResultCodeAsync(5).ConfigureAwait(false);
      } finally {
        this.userName = "";
      }
    }

    internal async Task SetFlagsAsync(int iFlags) {
      this.retryCount = iFlags;
      await this.SetResultCodeAsync(9).ConfigureAwait(false);
    }

    internal async Task ShutdownAsync() {
      await this.SetResultCodeAsync(6).ConfigureAwait(false);
    }

    internal async Task<string> GetAttributeValueAsync(string sAttribType) {
      int iPos;

      // Find the desired attribute
      for (iPos = 0; iPos < this.attributeList.Count; iPos += 1) {
        // This is a linear search in which the first entry whose name equals the given type wins.
        // If nothing matches, an empty string is returned.
        if (((DirectoryAttributeModification)this.attributeList[iPos]).GetName6().Equals(sAttribType)) {
          return this.BytesToString(this.EncodeRequest((DirectoryAttributeModification)(this.attributeList[iPos]), false));
        }
      }
      return "";
    }

    internal async Task InitializeAsync() {
      await this.SetResultCodeAsync(1).ConfigureAwait(false);
    }

    internal async Task ExecuteOperationAsync(string sUser, string sPassword, string sDomain) {
      // A timeout of zero makes the method throw before any network step is taken.
      if (this.GetTimeout() == 0) {
        throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
      }
      // Connection state is captured before HandleTlsAsync runs. Only a call that started
      // unconnected binds here and abandons in the finally block. A failed BindAsync happens
      // outside the try, so AbandonAsync is not reached in that case.
      bool bRequiresCleanup = !this.IsConnected3();
      await this.HandleTlsAsync(true, true).ConfigureAwait(false);
      if (bRequiresCleanup) {
        await this.BindAsync().ConfigureAwait(false);
      }
      try {
        // The base DN is set to usersDn before the filter is built.
        this.SetBaseDn(this.usersDn);
        await this.BuildFilterAsync(sUser, sPassword, sDomain).ConfigureAwait(false);
      } finally {
        if (bRequiresCleanup) {
          await this.AbandonAsync().ConfigureAwait(false);
        }
      }
    }

    internal async Task RefreshAsync() {
      await this.SetResultCodeAsync(8).ConfigureAwait(false);
    }

    /// <summary>
    /// Each key is compared in turn and the first match handles the entry. AuthMechanism and
    /// AuthScheme share the same getter and setter.
    /// </summary>
    internal async Task<string> ConfigAsync(ConfigEntry oEntry) {
      if (oEntry.KeyEquals("IgnoreUnidentifiedPackets")) {
        if (!oEntry.IsFlag()) {
          this.ignoreUnidentifiedPackets = oEntry.GetBool();
          return "";
        }
        return this.ignoreUnidentifiedPackets.ToString();
      }
      if (oEntry.KeyEquals("RequestControls")) {
        if (!oEntry.IsFlag()) {
          this.ParseAttributeList(oEntry.GetRawValue(), this.requestControlOids, this.requestControlValues);
          return "";
        }
        return this.FormatAttributes(this.requestControlOids, this.requestControlValues);
      }
      if (oEntry.KeyEquals("ResponseControls")) {
        if (!oEntry.IsFlag()) {
          this.ParseAttributeList(oEntry.GetRawValue(), this.responseControlOids, this.responseControlValues);
          return "";
        }
        return this.FormatAttributes(this.responseControlOids, this.responseControlValues);
      }
      if (oEntry.KeyEquals("MaxAttributes")) {
        if (!oEntry.IsFlag()) {
          this.sizeLimit = oEntry.GetInt();
          return "";
        }
        return this.sizeLimit.ToString();
      }
      if (oEntry.KeyEquals("AuthMechanism") || oEntry.KeyEquals("AuthScheme")) {
        if (!oEntry.IsFlag()) {
          this.SetTimeout7(oEntry.GetInt());
          return "";
        }
        return this.GetTimeout6().ToString();
      }
      if (oEntry.KeyEquals("FriendlyGUID")) {
        if (oEntry.IsFlag()) {
          return this.GetReferralsEnabled().ToString();
        }
        this.SetReferralsEnabled(oEntry.GetBool());
        return "";
      }
      if (oEntry.KeyEquals("FriendlySID")) {
        if (oEntry.IsFlag()) {
          return this.GetTlsEnabled().ToString();
        }
        this.SetTlsEnabled(oEntry.GetBool());
        return "";
      }
      if (oEntry.KeyEquals("ListGroupsFilter")) {
        if (oEntry.IsFlag()) {
          return this.groupFilter;
        }
        this.groupFilter = oEntry.GetValue();
        return "";
      }
      if (oEntry.KeyEquals("ListGroupMembersFilter")) {
        if (oEntry.IsFlag()) {
          return this.userFilter;
        }
        this.userFilter = oEntry.GetValue();
        return "";
      }
      if (oEntry.KeyEquals("ListComputersFilter")) {
        if (oEntry.IsFlag()) {
          return this.computerFilter;
        }
        this.computerFilter = oEntry.GetValue();
        return "";
      }
      if (oEntry.KeyEquals("UsersDN")) {
        if (oEntry.IsFlag()) {
          return this.usersDn;
        }
        this.usersDn = oEntry.GetRawValue();
        return "";
      }
      if (oEntry.KeyEquals("ComputersDN")) {
        if (oEntry.IsFlag()) {
          return this.computersDn;
        }
        this.computersDn = oEntry.GetRawValue();
        return "";
      }
      // DomainController is handled here only on Windows and only when read. Setting it, or any
      // use on another platform, falls through to ReadResponseAsync.
      if (LicenseChecker.IsWindows() && oEntry.KeyEquals("DomainController") && oEntry.IsFlag()) {
        return NativeMethods.GetDefaultDomainController(null);
      }
      // On platforms other than Windows, UseDefaultDC is not matched here and goes to
      // ReadResponseAsync.
      if (LicenseChecker.IsWindows() && oEntry.KeyEquals("UseDefaultDC")) {
        if (oEntry.IsFlag()) {
          return this.useDefaultDc.ToString();
        }
        this.useDefaultDc = oEntry.GetBool();
        return "";
      }
      if (oEntry.KeyEquals("EnableSASLSigning")) {
        if (oEntry.IsFlag()) {
          return this.saslSealing.ToString();
        }
        this.saslSealing = oEntry.GetBool();
        return "";
      }
      // Any key not matched above is passed on, and its result is returned unchanged.
      return await this.ReadResponseAsync(oEntry).ConfigureAwait(false);
    }

    internal async Task CloseAsync() {
      await this.SetResultCodeAsync(7).ConfigureAwait(false);
    }

    internal async Task SetCertificateAsync(string sCertificate, byte[] bCertificate) {
      // The string form and the byte form are both stored before the call, so that operation can
      // read either one.
      this.certificateData = StringUtil.GetBytes(sCertificate);
      this.certificateBytes = bCertificate;
      await this.SetResultCodeAsync(CertificateOperation).ConfigureAwait(false);
    }

  }
}
