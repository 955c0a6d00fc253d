/*
 * Implements async work for OAuthClient as hand-written state machines: a form POST whose JSON
 * reply is parsed and applied, an upsert into the header list, and a get/set dispatcher for named
 * settings. PostFormAsyncState sends the body and awaits. It then parses the reply into
 * owner.headers through privateKeyJson and walks those fields, decoding a dotted access_token's
 * middle segment into responseJson. GetSettingStateMachine matches a ConfigLine name in a fixed
 * order, then reads or writes one OAuthClient field. Names it does not match go to
 * BaseHandleRequestAsync. The machines share the owning client's headers list and its
 * privateKeyJson and responseJson parsers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace FtpClient {
  internal partial class OAuthClient : HttpConnection {
    private partial struct ServiceDiscovery : IAsyncStateMachine {
      /// <summary>
      /// Forwards to the builder, which records the boxed copy of this struct as the machine to
      /// resume.
      /// </summary>
      [DebuggerHidden]
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
        this.Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Posts a form body, turns the JSON reply into owner.headers, and applies the token fields. It
    /// can suspend at three awaits, resuming through State 0, 1 or 2.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct PostFormAsyncState : IAsyncStateMachine {
      /// <summary>
      /// 0 to 2 name the await to resume after. Any other value before completion starts at
      /// SendRequest. -2 marks completion.
      /// </summary>
      public int State;
      public AsyncTaskMethodBuilder Builder;
      /// <summary>
      /// One awaiter field serves all three await points, because only one await is outstanding at
      /// a time.
      /// </summary>
      private TaskAwaiter awaiter;
      public OAuthClient Owner;
      /// <summary>
      /// Position in owner.headers. It is kept as a field so ApplyFields can continue at the same
      /// entry after a suspension.
      /// </summary>
      private int index;
      public string Body;
      public string Secret;
      public bool ThrowOnError;
      /// <summary>
      /// An OAuthException from the send or wait step is kept here instead of propagating, so the
      /// response text can still be examined.
      /// </summary>
      private OAuthException caughtError;

      /// <summary>
      /// Each call dispatches on State to the step after the await that suspended. A false result
      /// means a continuation was registered, so the builder must not be completed yet.
      /// </summary>
      void IAsyncStateMachine.MoveNext() {
        OAuthClient owner = this.Owner;
        try {
          bool finished;
          switch (this.State) {
            case 0:
              finished = this.ResumeRequest(owner);
              break;
            case 1:
              finished = this.ResumeParse(owner);
              break;
            case 2:
              finished = this.ResumePayload(owner);
              break;
            default:
              // A fresh run starts with no captured error.
              this.caughtError = null;
              finished = this.SendRequest(owner);
              break;
          }
          if (!finished)
            return;
          // Error checks run only after every field has been applied. With a parsed error value
          // "invalid_grant", the message is "Error: invalid_grant". When authMode is 4 and
          // error_description is "bad", it becomes "Error: invalid_grant, description: bad".
          if (this.ThrowOnError) {
            // An error captured from the send/wait step takes precedence over an error reported in
            // the response.
            if (this.caughtError != null)
              throw this.caughtError;
            string error = owner.GetHeaderValue("error");
            if (!OAuthClient.IsBlank(error)) {
              if (owner.authMode == 4) {
                string description = owner.GetHeaderValue("error_description");
                throw new OAuthException(OAuthClient.ErrorTimeout, "Error: " + error + (description.Length > 0 ? ", description: " + description : ""));
              }
              throw new OAuthException(OAuthClient.ErrorTimeout, "Error: " + error);
            }
          }
        } catch (Exception ex) {
          // Every exception, including the OAuthExceptions thrown above, faults the task.
          // caughtError is cleared so the finished machine does not keep it.
          this.State = -2;
          this.caughtError = null;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.caughtError = null;
        this.Builder.SetResult();
      }

      /// <summary>
      /// Called first on each resume. It hands back the stored awaiter, clears the field and puts
      /// State back to -1 while the step runs.
      /// </summary>
      private TaskAwaiter TakeAwaiter() {
        TaskAwaiter pending = this.awaiter;
        this.awaiter = new TaskAwaiter();
        this.State = -1;
        return pending;
      }

      /// <summary>
      /// State and awaiter are stored before the continuation is registered, because that
      /// continuation re-enters MoveNext on the boxed copy. Always returns false so the caller
      /// unwinds without completing.
      /// </summary>
      private bool Suspend(TaskAwaiter pending, int state) {
        this.State = state;
        this.awaiter = pending;
        this.Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
        return false;
      }

      /// <summary>
      /// Puts the converted body, the form content type and Secret on the owner, then awaits. An
      /// OAuthException from setup or the wait is captured, not thrown.
      /// </summary>
      private bool SendRequest(OAuthClient owner) {
        try {
          owner._2cH(StringUtil._aAB(this.Body));
          owner._8sf("application/x-www-form-urlencoded");
          owner._5UE(this.Secret);
          TaskAwaiter pending = owner.WaitSecondsAsync(2).GetAwaiter();
          if (!pending.IsCompleted)
            return this.Suspend(pending, 0);
          pending.GetResult();
        } catch (OAuthException ex) {
          this.caughtError = ex;
        }
        // Reached when the await finished synchronously; it continues exactly as ResumeRequest
        // does after state 0.
        return this.ReadResponse(owner);
      }

      /// <summary>
      /// Resume path for state 0, with the same rule of capturing an OAuthException.
      /// </summary>
      private bool ResumeRequest(OAuthClient owner) {
        try {
          this.TakeAwaiter().GetResult();
        } catch (OAuthException ex) {
          this.caughtError = ex;
        }
        return this.ReadResponse(owner);
      }

      /// <summary>
      /// Reads the response text through owner.Serializer._c5g, checks that it looks like a JSON
      /// object, and parses it into privateKeyJson. It suspends with state 1 if parsing is still
      /// pending.
      /// </summary>
      private bool ReadResponse(OAuthClient owner) {
        string str = owner.Serializer._c5g(owner.GetResponseText());
        // A captured error is rethrown at once only when there is no response text. Otherwise
        // parsing goes on, and the error surfaces later only when ThrowOnError is set.
        if (this.caughtError != null && OAuthClient.IsBlank(str))
          throw this.caughtError;
        // Clears the previous contents so that only the current reply's fields remain in headers.
        owner.headers.Clear();
        str = str.Trim();
        // The trimmed text must begin with "{". For example, a reply of "<html>..." raises
        // "Unexpected response: <html>...".
        if (!str.StartsWith("{", StringComparison.Ordinal))
          throw new OAuthException(OAuthClient.ErrorTimeout, "Unexpected response: " + str);
        // Resets the parser and sets two flags before parsing. responseJson is prepared with the
        // same three calls before the token payload is parsed.
        owner.privateKeyJson._gAA();
        owner.privateKeyJson._CnE(true);
        owner.privateKeyJson._lYH(true);
        TaskAwaiter pending = owner.privateKeyJson._7fg(str).GetAwaiter();
        if (!pending.IsCompleted)
          return this.Suspend(pending, 1);
        pending.GetResult();
        return this.ReadFields(owner);
      }

      /// <summary>
      /// Resume path for state 1: the parse has finished, so the fields can be read.
      /// </summary>
      private bool ResumeParse(OAuthClient owner) {
        this.TakeAwaiter().GetResult();
        return this.ReadFields(owner);
      }

      /// <summary>
      /// Selects the root "/" and walks its children, using _Vae for the first and _uhA for each
      /// next one. Every name/value pair is added to headers as a QueryParameter.
      /// </summary>
      private bool ReadFields(OAuthClient owner) {
        owner.privateKeyJson._zIc("/");
        for (JsonNode oStartElement = owner.privateKeyJson._ECH._Vae(); oStartElement != null; oStartElement = oStartElement._uhA())
          owner.headers.Add(new QueryParameter(oStartElement._tHB(), oStartElement._Q6(), false));
        // Restarts the field walk at the first entry.
        this.index = 0;
        return this.ApplyFields(owner);
      }

      /// <summary>
      /// Resume path for state 2. The suspension returned from inside the loop body before the
      /// for-increment ran, so without ++index the same access_token would be processed again.
      /// </summary>
      private bool ResumePayload(OAuthClient owner) {
        this.TakeAwaiter().GetResult();
        ++this.index;
        return this.ApplyFields(owner);
      }

      /// <summary>
      /// Applies recognised fields in list order and returns true once all are consumed. It returns
      /// false if parsing the decoded payload suspends.
      /// </summary>
      private bool ApplyFields(OAuthClient owner) {
        for (; this.index < owner.headers.Count; ++this.index) {
          QueryParameter field = (QueryParameter) owner.headers[this.index];
          // Entries for which _0yB() is true are skipped.
          if (field._0yB())
            continue;
          // Matching uses an invariant lowercase copy, so "Access_Token" and "access_token" are
          // treated alike.
          string lower = field._4oE().ToLower(CultureInfo.InvariantCulture);
          // access_token goes to SetDeviceCode. refresh_token, token_type and expires_in go to
          // SetIdToken, SetTokenType and SetExpiry, and any other name is left untouched.
          if (lower.Equals("access_token")) {
            // The value is stored first and then read back through owner.deviceCode for splitting.
            owner.SetDeviceCode(field._veF());
            string[] strArray = StringUtil._XEG(owner.deviceCode, ".");
            // Only a value with exactly three dot-separated parts, whose middle part passes _WVc
            // after _1Xg, is decoded further. Other values stay stored with no payload parsing.
            if (strArray.Length != 3 || !StringUtil._WVc(StringUtil._1Xg(strArray[1])))
              continue;
            // Pads the middle segment to a multiple of 4 characters. A length of 10 gives 10 % 4 =
            // 2 and gets "==" to reach 12, and 11 gets "=" to reach 12. A multiple of 4 is
            // unchanged.
            if (strArray[1].Length % 4 == 2)
              strArray[1] += "==";
            else if (strArray[1].Length % 4 == 3)
              strArray[1] += "=";
            // If decoding throws, the assignment does not happen, accessTokenType keeps its prior
            // value, and the loop moves to the next field.
            try {
              owner.accessTokenType = StringUtil._9wE(StringUtil._qpC(strArray[1]));
            } catch (Exception) {
              continue;
            }
            owner.responseJson._gAA();
            owner.responseJson._CnE(true);
            owner.responseJson._lYH(true);
            // Parses the decoded text into responseJson, which the JWTX settings below navigate.
            TaskAwaiter pending = owner.responseJson._7fg(owner.accessTokenType).GetAwaiter();
            if (!pending.IsCompleted)
              return this.Suspend(pending, 2);
            pending.GetResult();
          } else if (lower.Equals("refresh_token"))
            owner.SetIdToken(field._veF());
          else if (lower.Equals("token_type"))
            owner.SetTokenType(field._veF());
          else if (lower.Equals("expires_in"))
            owner.SetExpiry(field._veF());
        }
        // All fields have been consumed, so MoveNext may complete the task.
        return true;
      }

      /// <summary>
      /// Forwards to the builder, as for the other machines.
      /// </summary>
      [DebuggerHidden]
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
        this.Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Upserts a Name/Value pair into owner.headers. It never awaits, so it always finishes within
    /// its first MoveNext.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct HandleRedirectMachine : IAsyncStateMachine {
      public int State;
      public AsyncTaskMethodBuilder Builder;
      /// <summary>
      /// Replaced with its invariant lowercase form before the lookup.
      /// </summary>
      public string Name;
      public OAuthClient Owner;
      public string Value;

      void IAsyncStateMachine.MoveNext() {
        OAuthClient owner = this.Owner;
        try {
          this.Name = this.Name.ToLower(CultureInfo.InvariantCulture);
          // FindHeaderIndex returns a negative value when the name is absent. If "accept" already
          // exists, a Name of "Accept" replaces its value through _LzC; otherwise a new entry is
          // appended.
          int index = owner.FindHeaderIndex(this.Name, true);
          if (index >= 0)
            ((QueryParameter) owner.headers[index])._LzC(this.Value);
          else
            owner.headers.Add(new QueryParameter(this.Name.ToLower(CultureInfo.InvariantCulture), this.Value));
        } catch (Exception ex) {
          // A failure faults the returned task instead of propagating to the caller.
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult();
      }

      [DebuggerHidden]
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
        this.Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Reads or writes one named setting and completes with its text, or with "" after a write.
    /// Three awaits return Task and three return Task&lt;string&gt;.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct GetSettingStateMachine : IAsyncStateMachine {
      /// <summary>
      /// 0 to 2 mean suspended on ConnectAsync, DisconnectAsync or ReconnectAsync. 3 to 5 mean
      /// suspended on the two authorizer calls or the base handler. -2 marks completion.
      /// </summary>
      public int State;
      public AsyncTaskMethodBuilder<string> Builder;
      public ConfigLine Accessor;
      public OAuthClient Owner;
      /// <summary>
      /// Two awaiter fields are needed because the awaited tasks have different result types.
      /// </summary>
      private TaskAwaiter awaiter;
      private TaskAwaiter<string> stringAwaiter;

      /// <summary>
      /// A resume after an await takes its result from that await. Otherwise HandleSetting runs the
      /// whole lookup.
      /// </summary>
      void IAsyncStateMachine.MoveNext() {
        OAuthClient owner = this.Owner;
        string result;
        try {
          switch (this.State) {
            case 0:
            case 1:
            // Awaits of a plain Task yield "" as the setting's text.
            case 2: {
              TaskAwaiter pending = this.awaiter;
              this.awaiter = new TaskAwaiter();
              this.State = -1;
              pending.GetResult();
              result = "";
              break;
            }
            // Awaits of a Task<string> pass the awaited text through as the result.
            case 3:
            case 4:
            case 5: {
              TaskAwaiter<string> pending = this.stringAwaiter;
              this.stringAwaiter = new TaskAwaiter<string>();
              this.State = -1;
              result = pending.GetResult();
              break;
            }
            default:
              // False means HandleSetting suspended and registered a continuation.
              if (!this.HandleSetting(owner, out result))
                return;
              break;
          }
        } catch (Exception ex) {
          this.State = -2;
          this.Builder.SetException(ex);
          return;
        }
        this.State = -2;
        this.Builder.SetResult(result);
      }

      /// <summary>
      /// Returns true when the task had already finished, letting the caller complete with "".
      /// Otherwise it saves State and the awaiter, registers the continuation and returns false.
      /// </summary>
      private bool AwaitTask(Task task, int state) {
        TaskAwaiter pending = task.GetAwaiter();
        if (!pending.IsCompleted) {
          this.State = state;
          this.awaiter = pending;
          this.Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
          return false;
        }
        pending.GetResult();
        return true;
      }

      /// <summary>
      /// Works like AwaitTask, but on synchronous completion it delivers the task's string as
      /// result.
      /// </summary>
      private bool AwaitText(Task<string> task, int state, out string result) {
        TaskAwaiter<string> pending = task.GetAwaiter();
        if (!pending.IsCompleted) {
          this.State = state;
          this.stringAwaiter = pending;
          this.Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
          result = null;
          return false;
        }
        result = pending.GetResult();
        return true;
      }

      /// <summary>
      /// Tests names in a fixed order, and the first match wins. When _odf() is true, a branch
      /// reads a value into result; otherwise it writes the setting's value into the field. result
      /// starts as "", so writes complete with "".
      /// </summary>
      private bool HandleSetting(OAuthClient local, out string result) {
        ConfigLine setting = this.Accessor;
        result = "";
        // A write here also sets persistTokens to true exactly when the new pendingValue is blank.
        if (setting._I0d("AuthorizationURL")) {
          if (setting._odf()) {
            result = local.pendingValue;
          } else {
            local.pendingValue = setting._hvi();
            local.persistTokens = OAuthClient.IsBlank(local.pendingValue);
          }
          return true;
        }
        if (setting._I0d("WebServerHost")) {
          if (setting._odf())
            result = local.redirectHost;
          else
            local.redirectHost = setting._hvi();
          return true;
        }
        if (setting._I0d("ReUseWebServer")) {
          // bool.ToString yields "True" or "False".
          if (setting._odf())
            result = local.allowRedirect.ToString() ?? "";
          else
            local.allowRedirect = setting._irB();
          return true;
        }
        if (setting._I0d("AuthorizationTokenType")) {
          if (setting._odf())
            result = local.GetTokenTypeName();
          else
            local.SetTokenType(setting._hvi());
          return true;
        }
        if (setting._I0d("WebServerResponse")) {
          if (setting._odf())
            result = local.GetSuccessPage();
          else
            local.SetSuccessPage(setting._hvi());
          return true;
        }
        if (setting._I0d("WebServerFailedResponse")) {
          if (setting._odf())
            result = local.GetFailurePage();
          else
            local.SetFailurePage(setting._hvi());
          return true;
        }
        // A read reports HasSigningKey. Writing true awaits ConnectAsync as state 0, and writing
        // false awaits DisconnectAsync as state 1.
        if (setting._I0d("WebServerActive")) {
          if (setting._odf()) {
            result = local.HasSigningKey() ? "True" : "False";
            return true;
          }
          if (setting._irB())
            return this.AwaitTask(local.ConnectAsync(), 0);
          return this.AwaitTask(local.DisconnectAsync(), 1);
        }
        if (setting._I0d("PollingInterval")) {
          if (setting._odf())
            result = local.retryLimit.ToString() ?? "";
          else
            local.retryLimit = setting._TOg();
          return true;
        }
        if (setting._I0d("BrowserResponseTimeout")) {
          if (setting._odf())
            result = local.pollCount.ToString() ?? "";
          else
            local.pollCount = setting._TOg();
          return true;
        }
        // Read-only. Because the name test is combined with _odf(), a write here matches no later
        // check and ends up in BaseHandleRequestAsync.
        if (setting._I0d("DeviceUserCode") && setting._odf()) {
          result = local.GetHeaderValue("user_code");
          return true;
        }
        if (setting._I0d("TokenInfoURL")) {
          if (setting._odf())
            result = local.tokenInfoUrl ?? "";
          else
            local.tokenInfoUrl = setting._KzC();
          return true;
        }
        // Both reads and writes await ReconnectAsync as state 2, and the result is "".
        if (setting._I0d("ValidateToken"))
          return this.AwaitTask(local.ReconnectAsync(), 2);
        // A write is accepted and ignored, returning "" instead of falling through to the base
        // handler.
        if (setting._I0d("TokenInfoFieldCount")) {
          if (setting._odf())
            result = local.resourceBindings.Count.ToString() ?? "";
          return true;
        }
        if (setting._I0d("TokenInfoFieldName")) {
          // Indexes resourceBindings with _hpC(), and a null entry reads as "".
          if (setting._odf())
            result = local.resourceBindings[setting._hpC()]?.ToString() ?? "";
          return true;
        }
        if (setting._I0d("TokenInfoFieldValue")) {
          // Field values come from scopeBindings, which is a separate list from the names in
          // resourceBindings.
          if (setting._odf())
            result = local.scopeBindings[setting._hpC()]?.ToString() ?? "";
          return true;
        }
        if (setting._I0d("JWTCertStoreType")) {
          if (setting._odf())
            result = local.signingKeyType.ToString() ?? "";
          else
            local.signingKeyType = setting._TOg();
          return true;
        }
        if (setting._I0d("JWTCertStore")) {
          if (setting._odf())
            result = local.signingKeyPem;
          else
            local.signingKeyPem = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTCertStorePassword")) {
          if (setting._odf())
            result = local.signingKeyPassword;
          else
            local.signingKeyPassword = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTCertSubject")) {
          if (setting._odf())
            result = local.signingKeyAlias;
          else
            local.signingKeyAlias = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTIssuer")) {
          if (setting._odf())
            result = local.issuerEmail;
          else
            local.issuerEmail = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTAudience")) {
          if (setting._odf())
            result = local.audienceUri;
          else
            local.audienceUri = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTSubject")) {
          if (setting._odf())
            result = local.subjectId;
          else
            local.subjectId = setting._hvi();
          return true;
        }
        if (setting._I0d("JWTSignatureAlgorithm")) {
          if (setting._odf())
            result = local.GetAlgorithmName();
          else
            local.SetAlgorithmName(setting._hvi());
          return true;
        }
        if (setting._I0d("JWTValidityTime")) {
          if (setting._odf())
            result = local.tokenLifetimeSeconds.ToString() ?? "";
          else
            local.tokenLifetimeSeconds = setting._TOg();
          return true;
        }
        if (setting._I0d("JWTJSONKey")) {
          if (setting._odf())
            result = local.GetServiceAccountJson();
          else
            local.LoadServiceAccount(setting._hvi());
          return true;
        }
        if (setting._I0d("JWTServiceProvider")) {
          if (setting._odf())
            result = local.jwtHeaderMode.ToString() ?? "";
          else
            local.jwtHeaderMode = setting._TOg();
          return true;
        }
        // Returns the decoded middle segment that PostFormAsyncState stored in accessTokenType.
        if (setting._I0d("JWTPayload")) {
          if (setting._odf())
            result = local.accessTokenType;
          return true;
        }
        // Sets the current position in responseJson, which the JWTX reads that follow report on.
        if (setting._I0d("JWTXPath")) {
          if (setting._odf())
            result = local.responseJson._lQh();
          else
            local.responseJson._zIc(setting._hvi());
          return true;
        }
        if (setting._I0d("JWTXText")) {
          if (setting._odf())
            result = local.responseJson._LzA();
          return true;
        }
        if (setting._I0d("JWTXChildCount")) {
          if (setting._odf())
            result = local.responseJson._IM().ToString() ?? "";
          return true;
        }
        // The child index is checked against _IM(). With 3 children, index 3 leaves result as "".
        if (setting._I0d("JWTXChildName")) {
          if (setting._odf()) {
            int index1 = setting._hpC();
            if (index1 >= 0 && index1 < local.responseJson._IM())
              result = ((JsonNode) local.responseJson._8wA()[index1])._tHB();
          }
          return true;
        }
        if (setting._I0d("JWTXChildXText")) {
          if (setting._odf()) {
            int index2 = setting._hpC();
            if (index2 >= 0 && index2 < local.responseJson._IM())
              result = ((JsonNode) local.responseJson._8wA()[index2])._Q6();
          }
          return true;
        }
        if (setting._I0d("JWTXElement")) {
          if (setting._odf())
            result = local.responseJson._dSH();
          return true;
        }
        if (setting._I0d("JWTXParent")) {
          if (setting._odf())
            result = local.responseJson._frd();
          return true;
        }
        if (setting._I0d("JWTXSubTree")) {
          if (setting._odf())
            result = local.responseJson._twC();
          return true;
        }
        // A write passes the same number to both scopeNames and scopeValues.
        if (setting._I0d("FormVarCount")) {
          if (setting._odf()) {
            result = local.scopeNames._31c().ToString() ?? "";
          } else {
            int index3 = setting._TOg();
            local.scopeNames._W5f(index3);
            local.scopeValues._W5f(index3);
          }
          return true;
        }
        // An index at or above the current count returns "" without reading or writing. With 2
        // entries, index 2 is ignored.
        if (setting._I0d("FormVarValue")) {
          int index3 = setting._hpC();
          if (index3 >= local.scopeValues._31c())
            return true;
          if (setting._odf())
            result = local.scopeValues._pBF(index3);
          else
            local.scopeValues._NmB(index3, setting._hvi());
          return true;
        }
        if (setting._I0d("FormVarName")) {
          int index3 = setting._hpC();
          if (index3 >= local.scopeNames._31c())
            return true;
          if (setting._odf())
            result = local.scopeNames._pBF(index3);
          else
            local.scopeNames._NmB(index3, setting._hvi());
          return true;
        }
        if (setting._I0d("Office365Resource")) {
          if (setting._odf())
            result = local.GetResource();
          else
            local.SetResource(setting._hvi());
          return true;
        }
        if (setting._I0d("Office365ServiceCapability")) {
          if (setting._odf())
            result = local.clientSecretValue;
          else
            local.clientSecretValue = setting._hvi();
          return true;
        }
        if (setting._I0d("Office365ServiceAPIVersion")) {
          if (setting._odf())
            result = local.authorizationCode;
          else
            local.authorizationCode = setting._hvi();
          return true;
        }
        if (setting._I0d("Office365ServiceEndpoint")) {
          result = setting._odf() ? local.redirectUriValue : "";
          return true;
        }
        if (setting._I0d("IncludeEmptyRedirectURI")) {
          if (setting._odf())
            result = local.allowCache ? "True" : "False";
          else
            local.allowCache = setting._irB();
          return true;
        }
        if (setting._I0d("AccessTokenExp") && setting._odf()) {
          result = local.GetTimeoutMs().ToString() ?? "";
          return true;
        }
        if (setting._I0d("AuthMethod")) {
          if (setting._odf())
            result = local.retryCount.ToString() ?? "";
          else
            local.retryCount = setting._TOg();
          return true;
        }
        // Both names map to the same challengeMethod field.
        if (setting._I0d("CodeChallengeMethod") || setting._I0d("PKCEChallengeEncoding")) {
          if (setting._odf())
            result = local.challengeMethod.ToString() ?? "";
          else
            local.challengeMethod = setting._TOg();
          return true;
        }
        if (setting._I0d("DeviceGrantType")) {
          if (setting._odf())
            result = local.deviceGrantType;
          else
            local.deviceGrantType = setting._hvi();
          return true;
        }
        if (setting._I0d("CreateNoWindow")) {
          if (setting._odf())
            result = local.isDeviceGrant.ToString() ?? "";
          else
            local.isDeviceGrant = setting._irB();
          return true;
        }
        if (setting._I0d("EncodeBearerToken")) {
          if (setting._odf())
            result = local.useCustomGrant ? "True" : "False";
          else
            local.useCustomGrant = setting._irB();
          return true;
        }
        // Writes to the two success texts also clear lastUrl. The two failure texts clear
        // failurePage instead, and the URL and image entries call ClearCapturedData.
        if (setting._I0d("ResponseSuccessHeading")) {
          if (setting._odf()) {
            result = local.authorizedTitle;
          } else {
            local.authorizedTitle = setting._KzC();
            local.lastUrl = "";
          }
          return true;
        }
        if (setting._I0d("ResponseSuccessMessage")) {
          if (setting._odf()) {
            result = local.authorizedBody;
          } else {
            local.authorizedBody = setting._KzC();
            local.lastUrl = "";
          }
          return true;
        }
        if (setting._I0d("ResponseFailureHeading")) {
          if (setting._odf()) {
            result = local.failedTitle;
          } else {
            local.failedTitle = setting._KzC();
            local.failurePage = "";
          }
          return true;
        }
        if (setting._I0d("ResponseFailureMessage")) {
          if (setting._odf()) {
            result = local.failedBody;
          } else {
            local.failedBody = setting._KzC();
            local.failurePage = "";
          }
          return true;
        }
        if (setting._I0d("ResponseHelpURL")) {
          if (setting._odf()) {
            result = local.helpUrl;
          } else {
            local.helpUrl = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        if (setting._I0d("ResponseLicenseURL")) {
          if (setting._odf()) {
            result = local.helpText;
          } else {
            local.helpText = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        if (setting._I0d("ResponseCompanyURL")) {
          if (setting._odf()) {
            result = local.iconUrl;
          } else {
            local.iconUrl = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        if (setting._I0d("ResponseProductURL")) {
          if (setting._odf()) {
            result = local.logoUrl;
          } else {
            local.logoUrl = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        if (setting._I0d("ResponseProductImage")) {
          if (setting._odf()) {
            result = local.logoPath;
          } else {
            local.logoPath = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        if (setting._I0d("ResponseCompanyImage")) {
          if (setting._odf()) {
            result = local.iconPath;
          } else {
            local.iconPath = setting._KzC();
            local.ClearCapturedData();
          }
          return true;
        }
        // This and the next two entries are read-only in the same way as DeviceUserCode, so writes
        // to them reach the base handler.
        if (setting._I0d("Microsoft365AdminConsentTenant") && setting._odf()) {
          result = local.nonceValue;
          return true;
        }
        if (setting._I0d("Microsoft365AdminConsentError") && setting._odf()) {
          result = local.stateValue;
          return true;
        }
        if (setting._I0d("Microsoft365AdminConsentErrorDesc") && setting._odf()) {
          result = local.codeVerifier;
          return true;
        }
        // Both names map to localeCode.
        if (setting._I0d("Username") || setting._I0d("PasswordGrantUsername")) {
          if (setting._odf())
            result = local.localeCode;
          else
            local.localeCode = setting._KzC();
          return true;
        }
        if (setting._I0d("IncludeClientCredsInBody")) {
          if (setting._odf())
            result = local.isRunning.ToString() ?? "";
          else
            local.isRunning = setting._irB();
          return true;
        }
        if (setting._I0d("PKCEVerifier")) {
          if (setting._odf())
            result = local.GetUserAgentValue();
          else
            local.SetUserAgentValue(setting._hvi());
          return true;
        }
        if (setting._I0d("ResponseMode")) {
          if (setting._odf())
            result = local.userCode;
          else
            local.userCode = setting._KzC();
          return true;
        }
        // Forwarded to authorizer._BFG, as "UseBackgroundThread" for a read (state 3) or
        // "UseBackgroundThread=True"/"False" for a write (state 4). The awaited text becomes the
        // result.
        if (setting._I0d("WebServerUseBackgroundThread")) {
          if (setting._odf())
            return this.AwaitText(local.authorizer._BFG("UseBackgroundThread"), 3, out result);
          return this.AwaitText(local.authorizer._BFG("UseBackgroundThread=" + setting._irB().ToString()), 4, out result);
        }
        // Unmatched names, and writes to the read-only entries guarded by _odf(), are handed to
        // the base handler as state 5.
        return this.AwaitText(local.BaseHandleRequestAsync(setting), 5, out result);
      }

      /// <summary>
      /// Forwards to the builder, as for the other machines.
      /// </summary>
      [DebuggerHidden]
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
        this.Builder.SetStateMachine(stateMachine);
      }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct AccessTokenMachine : IAsyncStateMachine {
      public int State;
      /// <summary>
      /// Its builder yields a string, as GetSettingStateMachine's does, rather than the plain Task
      /// of PostFormAsyncState.
      /// </summary>
      public AsyncTaskMethodBuilder<string> Builder;
      public OAuthClient Owner;
      private TaskAwaiter awaiter;
    }
  }
}
