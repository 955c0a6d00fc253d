/*
 * Implements a three-step token handshake followed by an HMAC-SHA1 signed authorization header.
 * Callers fill the credential and URL buffers through the setters. FetchRequestToken sends the
 * credentials, scope and callback to requestUrl through ApiRequest and keeps the returned token.
 * Once a verifier is set, FetchAccessToken trades the request token for an access token and
 * secret. BuildAuthorizationHeader then signs with those values through ComputeSignature, which
 * chains BuildBaseUrl, WriteTimestamp, SortParamPairs and UrlEncode. All state lives in the
 * instance buffers, so each step depends on fields written by the one before it.
 */
namespace PaymentGateway {
  using System;
  using System.Runtime.InteropServices;

#pragma warning disable CS1591

  internal sealed class NvpOAuthClient : ITimeoutSettings {
    /// <summary>
    /// Credential and endpoint settings. The three fetch and build methods test several of these
    /// against zero length before doing any work, and each failed test raises code 2204.
    /// </summary>
    private TextBuffer userName = new TextBuffer();
    private TextBuffer password = new TextBuffer();
    private TextBuffer signature = new TextBuffer();
    private TextBuffer appId = new TextBuffer();
    private TextBuffer requestUrl = new TextBuffer();
    private TextBuffer callbackUrl = new TextBuffer();
    private TextBuffer scope = new TextBuffer();
    /// <summary>
    /// This class has no setter for httpMethod, so it keeps the POST default from
    /// InitializeDefaults, which IsValidHttpMethod accepts.
    /// </summary>
    private TextBuffer httpMethod = new TextBuffer();
    private TextBuffer authHeaderName = new TextBuffer();
    /// <summary>
    /// Parallel lists: entry i of paramNames pairs with entry i of paramValues. SortParamPairs and
    /// ComputeSignature both depend on that alignment.
    /// </summary>
    private StringList paramNames = new StringList();
    private StringList paramValues = new StringList();
    /// <summary>
    /// Filled by FetchRequestToken and FetchAccessToken, or directly through the setters. The two
    /// fetch steps and BuildAuthorizationHeader in turn require these fields to be non-empty.
    /// </summary>
    private TextBuffer requestToken = new TextBuffer();
    private TextBuffer verifier = new TextBuffer();
    private TextBuffer accessToken = new TextBuffer();
    private TextBuffer tokenSecret = new TextBuffer();
    /// <summary>
    /// ComputeSignature writes both of these output buffers, and BuildAuthorizationHeader copies
    /// them into the header text.
    /// </summary>
    private TextBuffer oauthSignature = new TextBuffer();
    private TextBuffer timestamp = new TextBuffer();
    private TextBuffer authorization = new TextBuffer();
    private TextBuffer reserved = new TextBuffer();

    public NvpOAuthClient() : base(new Object()) {  InitializeDefaults(); }

    public string GetUserName() { return userName.K(); }

    public string GetPassword() { return password.K(); }

    public string GetSignature() { return signature.K(); }

    public string GetAppId() { return appId.K(); }

    public string GetRequestUrl() { return requestUrl.K(); }

    public string GetCallbackUrl() { return callbackUrl.K(); }

    public string GetScope() { return scope.K(); }

    public string GetRequestToken() { return requestToken.K(); }

    public string GetVerifier() { return verifier.K(); }

    public string GetAccessToken() { return accessToken.K(); }

    public string GetTokenSecret() { return tokenSecret.K(); }

    public string GetAuthorization() { return authorization.K(); }

    public string GetAuthHeaderName() { return authHeaderName.K(); }

    public void SetUserName(string value) { userName.P(value); }

    public void SetPassword(string value) { password.P(value); }

    public void SetSignature(string value) { signature.P(value); }

    public void SetAppId(string value) { appId.P(value); }

    public void SetRequestUrl(string value) { requestUrl.P(value); }

    public void SetCallbackUrl(string value) { callbackUrl.P(value); }

    public void SetScope(string value) { scope.P(value); }

    public void SetRequestToken(string value) { requestToken.P(value); }

    public void SetVerifier(string value) { verifier.P(value); }

    public void SetAccessToken(string value) { accessToken.P(value); }

    public void SetTokenSecret(string value) { tokenSecret.P(value); }

    public void SetAuthHeaderName(string value) { authHeaderName.P(value); }

    /// <summary>
    /// Tests the same two fields that BuildAuthorizationHeader requires, so false here means that
    /// method would throw.
    /// </summary>
    public bool HasTokenPair() { return (accessToken.o() > 0 && tokenSecret.o() > 0); }

    /// <summary>
    /// String.CompareTo does a culture-sensitive comparison and throws NullReferenceException when
    /// first is null. This affects both the sort order and the "token" name matching below.
    /// </summary>
    public static int CompareStrings(string first, string second) { return first.CompareTo(second); }

    public static void CopySubstring(TextBuffer source, TextBuffer target, int start, int end) {
      target.C(source.K(), source.o());
      target.F(start, end);
    }

    /// <summary>
    /// Counts whole seconds since the Unix epoch. Dividing the millisecond total by 1000 truncates,
    /// so 1500 ms gives 1.
    /// </summary>
    public static void WriteTimestamp(TextBuffer target) {
      long seconds = 0;
      seconds = ((long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds) / 1000;
      target.d(seconds);
    }

    /// <summary>
    /// A GatewayException thrown by sender.d() is swallowed, so output is still filled from
    /// sender.h() and the result is always 0.
    /// </summary>
    public static int FetchResponse(string input, TextBuffer output) {
      int result = 0;
      HttpRequestSender sender = new HttpRequestSender(null, new Object());
      sender.y(false);
      sender.T(ByteTransform.ao(input));
      sender.N(3);
      try {
        sender.d();
      }
      catch (GatewayException) {}
      output.P(ByteTransform.@as(sender.h()));
      return result;
    }

    /// <summary>
    /// Letters, digits and '_' are copied unchanged, a space becomes '+', and every other char
    /// becomes '%' plus two lowercase hex digits. For example, "a b/" gives "a+%2f", because '/' is
    /// 47, so high = 2 and low = 15.
    /// </summary>
    public static void UrlEncode(string input, TextBuffer output) {
      output.a();
      char[] hex = new char[] {  '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
      int length = input.Length;
      int index = 0;
      while (index < length) {
        bool escape = !(input[index] >= 'a' && input[index] <= 'z' || input[index] >= 'A' && input[index] <= 'Z' || input[index] >= '0' && input[index] <= '9' || input[index] == ' ' || input[index] == '_');
        if (!escape) {
          bool isSpace = input[index] == ' ';
          if (!isSpace) {
            output.o(input[index]);
          }
          else {
            output.o('+');
          }
        }
        else {
          // Only the low 8 bits are kept, which keeps high in the range 0..15. A char such as 'é'
          // (233) becomes %e9.
          int code = input[index] & 255;
          int low = code % 16;
          int high = code / 16;
          output.o('%');
          output.o(hex[high]);
          output.o(hex[low]);
        }
        index++;
      }
    }

    /// <summary>
    /// Always returns 0. Each '&amp;' piece is split on '='. A piece with no name ends the loop. A
    /// name with no value gets "" and also ends the loop. Either way names and values keep the same
    /// length.
    /// </summary>
    public static int ParseFormParams(string query, StringList names, StringList values) {
      int result = 0;
      QueryScanner pairs = new QueryScanner();
      pairs.d(query, "&");
      while (pairs.B()) {
        string pair = pairs.q();
        QueryScanner parts = new QueryScanner();
        parts.d(pair, "=");
        bool found = parts.B();
        if (!found) {
          break;
        }
        names.o(parts.q());
        found = parts.B();
        if (!found) {
          values.o("");
          break;
        }
        else {
          string rawValue = parts.q();
          TextBuffer decoded = new TextBuffer();
          NvpOAuthClient.FetchResponse(rawValue, decoded);
          values.o(decoded.K());
        }
      }
      return result;
    }

    /// <summary>
    /// Bubble sort that orders pairs by name, then by value when names tie. Names and values are
    /// swapped together, so the pairs stay aligned. For example, names [b, a] with values [1, 2]
    /// become [a, b] and [2, 1]. With zero or one name no pass runs. values must have at least as
    /// many entries as names.
    /// </summary>
    public static void SortParamPairs(StringList names, StringList values) {
      TextBuffer first = new TextBuffer();
      TextBuffer second = new TextBuffer();
      int left = 0;
      int right = 0;
      int pass = 0;
      // Each pass moves the largest remaining pair to the end, so the inner bound shrinks by pass.
      while (pass < names.L() - 1) {
        int index = 0;
        while (index < names.L() - pass - 1) {
          left = index;
          right = index + 1;
          first.P(names.G(left));
          second.P(names.G(right));
          int order = NvpOAuthClient.CompareStrings(first.K(), second.K());
          bool differ = !(order == 0);
          if (!differ) {
            order = NvpOAuthClient.CompareStrings(values.G(left), values.G(right));
          }
          bool inOrder = order <= 0;
          if (!inOrder) {
            names.d(left, second.K());
            names.d(right, first.K());
            first.P(values.G(left));
            second.P(values.G(right));
            values.d(left, second.K());
            values.d(right, first.K());
          }
          index++;
        }
        pass++;
      }
    }

    /// <summary>
    /// Splits url into scheme, host, optional port and path, then reassembles them into output.
    /// Returns 2204 with an error message when no ':' is found; otherwise returns 0.
    /// </summary>
    public static int BuildBaseUrl(TextBuffer url, TextBuffer output, TextBuffer error) {
      TextBuffer scheme = new TextBuffer();
      TextBuffer host = new TextBuffer();
      TextBuffer port = new TextBuffer();
      TextBuffer path = new TextBuffer();
      int schemeEnd = url.Vy(":");
      bool valid = !(schemeEnd == -1);
      int portColon, slash, hostStart, partStart;
      if (!valid) {
        error.P("Invalid URI.");
        return 2204;
      }
      else {
        NvpOAuthClient.CopySubstring(url, scheme, 0, schemeEnd);
        // Skips the three characters after the scheme's colon, on the assumption that "://"
        // follows it.
        hostStart = schemeEnd + 3;
        portColon = url.R(":", hostStart);
        bool missing = portColon == -1;
        if (!missing) {
          NvpOAuthClient.CopySubstring(url, host, hostStart, portColon);
          partStart = portColon + 1;
          slash = url.R("/", partStart);
          missing = slash == -1;
          if (!missing) {
            NvpOAuthClient.CopySubstring(url, port, partStart, slash);
          }
          else {
            NvpOAuthClient.CopySubstring(url, port, partStart, url.o());
          }
        }
        else {
          partStart = hostStart;
          slash = url.R("/", partStart);
          missing = slash == -1;
          if (!missing) {
            NvpOAuthClient.CopySubstring(url, host, partStart, slash);
          }
          else {
            NvpOAuthClient.CopySubstring(url, host, partStart, url.o());
          }
        }
        // slash holds the result of whichever branch ran. When it is -1 the path buffer stays as
        // created and nothing from the URL is copied into it.
        missing = slash == -1;
        if (!missing) {
          NvpOAuthClient.CopySubstring(url, path, slash, url.o());
        }
        output.h(scheme.K());
        output.h("://");
        output.h(host.K());
        bool hasPort = scheme.o() > 0 && port.o() > 0;
        if (hasPort) {
          bool skipPort = !scheme.VV("http") || port.B() == 80;
          if (!skipPort) {
            output.h(":");
            output.h(port.K());
          }
          else {
            skipPort = !scheme.VV("") || port.B() == 443;
            if (!skipPort) {
              output.h(":");
              output.h(port.K());
            }
          }
        }
        output.q();
        output.h(path.K());
        return 0;
      }
    }

    /// <summary>
    /// Builds the signature base string "METHOD&amp;enc(baseUrl)&amp;enc(params)" and the key
    /// "enc(consumerSecret)&amp;enc(secret)", then stores the HMAC-SHA1 of the two in signatureOut.
    /// It returns 0 on success or 2204 with the error text set.
    /// </summary>
    public static int ComputeSignature(TextBuffer consumerKey, TextBuffer consumerSecret, TextBuffer token, TextBuffer secret, TextBuffer url, string method, StringList names, StringList values, TextBuffer signatureOut, TextBuffer timestampOut, TextBuffer error) {
      // Only GET may arrive with caller parameters. For example, POST with empty names passes, but
      // POST with one name returns 2204.
      bool allowed = NvpOAuthClient.CompareStrings(method, "GET") == 0 || !(names.L() > 0);
      if (!allowed) {
        error.P("Query params can be appear when http method is not 'GET'.");
        return 2204;
      }
      else {
        TextBuffer baseUrl = new TextBuffer();
        NvpOAuthClient.BuildBaseUrl(url, baseUrl, error);
        NvpOAuthClient.WriteTimestamp(timestampOut);
        // The five oauth names and the five values below are appended in the same order, so the
        // indexes line up before sorting.
        names.o("oauth_consumer_key");
        names.o("oauth_version");
        names.o("oauth_signature_method");
        names.o("oauth_token");
        names.o("oauth_timestamp");
        values.W(consumerKey.K(), consumerKey.o());
        values.o("1.0");
        values.o("HMAC-SHA1");
        values.W(token.K(), token.o());
        values.o(timestampOut.K());
        // Sorting happens after the oauth pairs are added, so they are ordered together with any
        // caller parameters.
        NvpOAuthClient.SortParamPairs(names, values);
        TextBuffer paramString = new TextBuffer();
        int index = 0;
        // Pairs are joined as name=value with '&' between them, without per-pair encoding. The
        // whole joined string is encoded once when it is added to the base string.
        while (index < names.L()) {
          bool empty = paramString.o() <= 0;
          if (!empty) paramString.h("&");
          paramString.h(names.G(index));
          paramString.h("=");
          paramString.h(values.G(index));
          index++;
        }
        TextBuffer baseString = new TextBuffer();
        TextBuffer encoded = new TextBuffer();
        baseString.h(method);
        baseString.h("&");
        // The same encoded buffer is reused for all four UrlEncode calls, and each result is
        // appended before the next call.
        NvpOAuthClient.UrlEncode(baseUrl.K(), encoded);
        baseString.h(encoded.K());
        baseString.h("&");
        NvpOAuthClient.UrlEncode(paramString.K(), encoded);
        baseString.h(encoded.K());
        TextBuffer signingKey = new TextBuffer();
        NvpOAuthClient.UrlEncode(consumerSecret.K(), encoded);
        signingKey.h(encoded.K());
        signingKey.h("&");
        NvpOAuthClient.UrlEncode(secret.K(), encoded);
        signingKey.h(encoded.K());
        try {
          byte[] hash = CryptoUtil.m("HMACSHA1", signingKey.i(), baseString.i());
          signatureOut.Al(hash, hash.Length);
        }
        catch (System.Exception ex) {
          error.P(GatewayException.R(ex));
          return 2204;
        }
        return 0;
      }
    }

    /// <summary>
    /// Returns true at the first of the 26 listed names for which scope.Vh gives true. The
    /// EXPRESS_CHECKOUT default is the first entry, so a new instance passes.
    /// </summary>
    private bool IsValidScope() {
      bool mismatch = !scope.Vh("EXPRESS_CHECKOUT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("DIRECT_PAYMENT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("SETTLEMENT_CONSOLIDATION");
      if (!mismatch) return true;
      mismatch = !scope.Vh("SETTLEMENT_REPORTING");
      if (!mismatch) return true;
      mismatch = !scope.Vh("AUTH_CAPTURE");
      if (!mismatch) return true;
      mismatch = !scope.Vh("MOBILE_CHECKOUT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("BILLING_AGREEMENT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("REFERENCE_TRANSACTION");
      if (!mismatch) return true;
      mismatch = !scope.Vh("AIR_TRAVEL");
      if (!mismatch) return true;
      mismatch = !scope.Vh("MASS_PAY");
      if (!mismatch) return true;
      mismatch = !scope.Vh("TRANSACTION_DETAILS");
      if (!mismatch) return true;
      mismatch = !scope.Vh("TRANSACTION_SEARCH");
      if (!mismatch) return true;
      mismatch = !scope.Vh("RECURRING_PAYMENTS");
      if (!mismatch) return true;
      mismatch = !scope.Vh("ACCOUNT_BALANCE");
      if (!mismatch) return true;
      mismatch = !scope.Vh("ENCRYPTED_WEBSITE_PAYMENTS");
      if (!mismatch) return true;
      mismatch = !scope.Vh("REFUND");
      if (!mismatch) return true;
      mismatch = !scope.Vh("NON_REFERENCED_CREDIT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("BUTTON_MANAGER");
      if (!mismatch) return true;
      mismatch = !scope.Vh("ACCESS_BASIC_PERSONAL_DATA");
      if (!mismatch) return true;
      mismatch = !scope.Vh("ACCESS_ADVANCED_PERSONAL_DATA");
      if (!mismatch) return true;
      mismatch = !scope.Vh("MANAGE_PENDING_TRANSACTION_STATUS");
      if (!mismatch) return true;
      mismatch = !scope.Vh("RECURRING_PAYMENT_REPORT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("EXTENDED_PRO_PROCESSING_REPORT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("EXCEPTION_PROCESSING_REPORT");
      if (!mismatch) return true;
      mismatch = !scope.Vh("ACCOUNT_MANAGEMENT_PERMISSION");
      if (!mismatch) return true;
      mismatch = !scope.Vh("INVOICING");
      if (!mismatch) return true;
      return false;
    }

    /// <summary>
    /// Checks httpMethod against five names in the same way. The POST default is one of them.
    /// </summary>
    private bool IsValidHttpMethod() {
      bool mismatch = !httpMethod.Vh("GET");
      if (!mismatch) return true;
      mismatch = !httpMethod.Vh("HEAD");
      if (!mismatch) return true;
      mismatch = !httpMethod.Vh("PUT");
      if (!mismatch) return true;
      mismatch = !httpMethod.Vh("UPDATE");
      if (!mismatch) return true;
      mismatch = !httpMethod.Vh("POST");
      if (!mismatch) return true;
      return false;
    }

    /// <summary>
    /// The constructor runs this. It is also the one place that sets scope, httpMethod and
    /// authHeaderName to fixed values; every other buffer and both lists get the calls shown.
    /// </summary>
    public void InitializeDefaults() {
      userName.a();
      password.a();
      signature.a();
      appId.a();
      requestUrl.a();
      callbackUrl.a();
      scope.P("EXPRESS_CHECKOUT");
      httpMethod.P("POST");
      authHeaderName.P("X-PP-AUTHORIZATION");
      paramNames.C();
      paramValues.C();
      requestToken.a();
      verifier.a();
      accessToken.a();
      tokenSecret.a();
      oauthSignature.a();
      timestamp.a();
      authorization.a();
      reserved.a();
    }

    /// <summary>
    /// Validation runs in the order shown, and the first failure throws. Scope is checked before
    /// the callback and request URLs.
    /// </summary>
    public void FetchRequestToken() {
      ApiRequest request = new ApiRequest(null, new Object());
      TextBuffer headers = new TextBuffer();
      TextBuffer body = new TextBuffer();
      bool valid = !(userName.o() == 0);
      if (!valid) throw new GatewayException(2204, "The user name cannot be empty.");
      valid = !(password.o() == 0);
      if (!valid) throw new GatewayException(2204, "The password cannot be empty.");
      valid = !(signature.o() == 0);
      if (!valid) throw new GatewayException(2204, "The signature cannot be empty.");
      valid = !(appId.o() == 0);
      if (!valid) throw new GatewayException(2204, "The application identifier cannot be empty.");
      valid = IsValidScope();
      if (!valid) throw new GatewayException(2204, "Invalid scope.");
      valid = !(callbackUrl.o() == 0);
      if (!valid) throw new GatewayException(2204, "The callback URL cannot be empty.");
      valid = !(requestUrl.o() == 0);
      if (!valid) throw new GatewayException(2204, "The request URL cannot be empty.");
      // Each header line ends with CRLF. The credentials and application id are inserted exactly
      // as stored.
      headers.h("X-PAYPAL-SECURITY-USERID: ");
      headers.h(userName.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-SECURITY-PASSWORD: ");
      headers.h(password.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-SECURITY-SIGNATURE: ");
      headers.h(signature.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-REQUEST-DATA-FORMAT: NV\r\n");
      headers.h("X-PAYPAL-RESPONSE-DATA-FORMAT: NV\r\n");
      headers.h("X-PAYPAL-APPLICATION-ID: ");
      headers.h(appId.K());
      headers.h("\r\n");
      // Scope and callback are appended without going through UrlEncode.
      body.h("requestEnvelope.errorLanguage=en_US&scope=");
      body.h(scope.K());
      body.h("&callback=");
      body.h(callbackUrl.K());
      request.Ac(headers.K());
      request.SD(body.i());
      request.pn(requestUrl.K());
      TextBuffer response = new TextBuffer();
      response.a(request.vv());
      StringList names = new StringList();
      StringList values = new StringList();
      NvpOAuthClient.ParseFormParams(response.K(), names, values);
      int index = 0;
      // Only the first pair named exactly "token" is stored, and the method returns there. When no
      // such pair exists, requestToken keeps its earlier value.
      while (index < names.L()) {
        bool other = !(NvpOAuthClient.CompareStrings("token", names.G(index)) == 0);
        if (!other) {
          requestToken.P(values.G(index));
          return;
        }
        index++;
      }
    }

    /// <summary>
    /// Needs requestToken and verifier, normally from FetchRequestToken plus a setter call. Unlike
    /// FetchRequestToken, it does not check scope or callbackUrl.
    /// </summary>
    public void FetchAccessToken() {
      ApiRequest request = new ApiRequest(null, new Object());
      TextBuffer headers = new TextBuffer();
      TextBuffer body = new TextBuffer();
      bool valid = !(userName.o() == 0);
      if (!valid) throw new GatewayException(2204, "The user name cannot be empty.");
      valid = !(password.o() == 0);
      if (!valid) throw new GatewayException(2204, "The password cannot be empty.");
      valid = !(signature.o() == 0);
      if (!valid) throw new GatewayException(2204, "The signature cannot be empty.");
      valid = !(appId.o() == 0);
      if (!valid) throw new GatewayException(2204, "The application identifier cannot be empty.");
      valid = !(requestUrl.o() == 0);
      if (!valid) throw new GatewayException(2204, "The request URL cannot be empty.");
      valid = !(requestToken.o() == 0);
      if (!valid) throw new GatewayException(2204, "The request token cannot be empty.");
      valid = !(verifier.o() == 0);
      if (!valid) throw new GatewayException(2204, "The verification code cannot be empty.");
      headers.h("X-PAYPAL-SECURITY-USERID: ");
      headers.h(userName.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-SECURITY-PASSWORD: ");
      headers.h(password.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-SECURITY-SIGNATURE: ");
      headers.h(signature.K());
      headers.h("\r\n");
      headers.h("X-PAYPAL-REQUEST-DATA-FORMAT: NV\r\n");
      headers.h("X-PAYPAL-RESPONSE-DATA-FORMAT: NV\r\n");
      headers.h("X-PAYPAL-APPLICATION-ID: ");
      headers.h(appId.K());
      headers.h("\r\n");
      body.h("requestEnvelope.errorLanguage=en_US&token=");
      body.h(requestToken.K());
      body.h("&verifier=");
      body.h(verifier.K());
      request.Ac(headers.K());
      request.SD(body.i());
      request.pn(requestUrl.K());
      TextBuffer response = new TextBuffer();
      response.a(request.vv());
      StringList names = new StringList();
      StringList values = new StringList();
      NvpOAuthClient.ParseFormParams(response.K(), names, values);
      int index = 0;
      // Every pair is scanned, so a later "token" or "tokenSecret" overwrites an earlier one. A
      // name missing from the reply leaves its field unchanged.
      while (index < names.L()) {
        bool notToken = !(NvpOAuthClient.CompareStrings("token", names.G(index)) == 0);
        if (!notToken) {
          accessToken.P(values.G(index));
        }
        bool notSecret = !(NvpOAuthClient.CompareStrings("tokenSecret", names.G(index)) == 0);
        if (!notSecret) {
          tokenSecret.P(values.G(index));
        }
        index++;
      }
    }

    /// <summary>
    /// Must follow FetchAccessToken, or explicit token setters, because it requires accessToken and
    /// tokenSecret. userName and password are passed to ComputeSignature as the consumer key and
    /// secret.
    /// </summary>
    public void BuildAuthorizationHeader() {
      bool valid = !(userName.o() == 0);
      if (!valid) throw new GatewayException(2204, "The user name cannot be empty.");
      valid = !(password.o() == 0);
      if (!valid) throw new GatewayException(2204, "The password cannot be empty.");
      valid = !(accessToken.o() == 0);
      if (!valid) throw new GatewayException(2204, "The access token cannot be empty.");
      valid = !(tokenSecret.o() == 0);
      if (!valid) throw new GatewayException(2204, "The token secret cannot be empty.");
      valid = !(requestUrl.o() == 0);
      if (!valid) throw new GatewayException(2204, "The request URL cannot be empty.");
      valid = IsValidHttpMethod();
      if (!valid) throw new GatewayException(2204, "Invalid HTTP method.");
      TextBuffer error = new TextBuffer();
      int code = 0;
      // The list calls run just before ComputeSignature, which appends five pairs and, for a
      // non-GET method, returns 2204 if paramNames already has entries.
      this.oauthSignature.a();
      this.timestamp.a();
      authorization.a();
      paramNames.C();
      paramValues.C();
      valid = (code = NvpOAuthClient.ComputeSignature(userName, password, accessToken, tokenSecret, requestUrl, httpMethod.K(), paramNames, paramValues, this.oauthSignature, this.timestamp, error)) == 0;
      // A nonzero result from ComputeSignature is rethrown together with the error text it wrote.
      if (!valid) {
        throw new GatewayException(code, error.K());
      }
      // With the default name, the result reads "X-PP-AUTHORIZATION:
      // token=T,signature=S,timestamp=N".
      authorization.P(authHeaderName.K());
      authorization.h(": token=");
      authorization.h(accessToken.K());
      authorization.h(",signature=");
      authorization.h(this.oauthSignature.K());
      authorization.h(",timestamp=");
      authorization.h(this.timestamp.K());
    }

#pragma warning restore CS1591

  }
}
