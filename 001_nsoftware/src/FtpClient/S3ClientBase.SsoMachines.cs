/*
 * Runs an AWS single sign-on login for an S3 client as three async state machines that read and
 * write shared fields on the owning S3ClientBase. EmptyStateMachine checks whether the cached
 * credentials are still usable. If they are not, it may call RegisterClient, then calls
 * CreateToken and FetchRoleCredentials, and finally may update the region. CreateToken posts a
 * JSON body to the regional OIDC token endpoint and stores ssoAccessToken, accessToken and
 * tokenExpiresAt. FetchRoleCredentials then sends ssoAccessToken as a header and stores the access
 * key, secret key, sessionToken and credentialsExpiration, so it only works after CreateToken has
 * filled ssoAccessToken. Each machine stops at an unfinished await by saving State and the
 * awaiter, and picks up at that step on its next MoveNext.
 */
namespace FtpClient {
    internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct FetchRoleCredentialsMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
            /// <summary>
            /// A negative value means run from the first step. 0 means it is suspended on the GET
            /// and 1 means it is suspended on the JSON parse. It is set to -2 when the method
            /// finishes or faults.
            /// </summary>
            public int State;
            /// <summary>
            /// Completes the Task the caller awaits, through SetResult or SetException, and
            /// schedules each resumption through AwaitUnsafeOnCompleted.
            /// </summary>
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            /// <summary>
            /// The instance whose ssoAccessToken and signer are read, and whose access key, secret
            /// key, sessionToken and credentialsExpiration are written from the response.
            /// </summary>
            public FtpClient.S3ClientBase<T0, T1, T2> Owner;
            /// <summary>
            /// Kept as a field, not a local, because its response body is read only after the first
            /// await has resumed, possibly in a later MoveNext call.
            /// </summary>
            private global::FtpClient.SecretRedactingLogger request;
            private global::FtpClient.JsonHttpClient client;
            /// <summary>
            /// The only slot that carries a pending awaiter across a suspension. It is cleared on
            /// resume so the finished task is not held.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                // A snapshot of State taken on entry. The num < k tests below skip every step
                // already done before the suspension being resumed.
                int num = this.State;
                FtpClient.S3ClientBase<T0, T1, T2> @object = this.Owner;
                try {
                    var awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                    if (num < 0) {
                        // Precondition: CreateToken must have stored a token first. An empty value
                        // fails here, before any request is built.
                        if (@object.ssoAccessToken.Length == 0) {
                            throw new FtpClient.OAuthException(202, "AccessToken can not be empty");
                        }
                        var text = new FtpClient.BodyBuilder();
                        // The three %s placeholders are filled in order with the signer's region,
                        // account id and role name.
                        text.AppendFormat("https://portal.sso.%s.amazonaws.com/federation/credentials?account_id=%s&role_name=%s", new object[] { @object.signer.GetRegion(), @object.signer.GetAccountId(), @object.signer.GetRoleName() });
                        this.request = new FtpClient.SecretRedactingLogger(@object);
                        // The token is registered through AddSecret before it is written into the
                        // header, so the request object knows the value before it appears
                        // anywhere.
                        this.request.AddSecret(@object.ssoAccessToken);
                        this.request.AddHeader("x-amz-sso_bearer_token: " + @object.ssoAccessToken);
                        awaiter = this.request.GetAsync(text.ToText()).GetAwaiter();
                        // If the GET is still running, the machine records state 0, stores the
                        // awaiter, registers itself as the continuation and returns. It continues
                        // in the num == 0 branch.
                        if (!awaiter.IsCompleted) {
                            this.State = 0;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.FetchRoleCredentialsMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 0) {
                        // On resume, the awaiter is restored from the field and the field is
                        // reset. State goes back to -1 while the code runs.
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    // This is true both on a fresh run and when resuming from state 0. Resuming
                    // from state 1 takes the else branch and skips straight to the parse result.
                    if (num < 1) {
                        // GetResult rethrows any failure of the GET, which ends in the outer catch
                        // and faults the task.
                        awaiter.GetResult();
                        this.client = new FtpClient.JsonHttpClient(null, new object());
                        this.client.SetBuildDom(true);
                        this.client.SetInputFormat(3);
                        // The raw response bytes are decoded as UTF-8 before being handed to the
                        // JSON parser.
                        this.client.SetInputData(FtpClient.StringUtil.DecodeUtf8(this.request.GetResponseBody()));
                        awaiter = this.client.ParseAsync().GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 1;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.FetchRoleCredentialsMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    awaiter.GetResult();
                    // Only the children of roleCredentials are examined. Names not matched below
                    // are ignored, and a field missing from the response leaves the owner's
                    // earlier value as it was.
                    this.client.SetXPath("/json/roleCredentials");
                    for (global::FtpClient.JsonNode node = this.client.GetCurrentNode().FirstChild(); node != null; node = node.NextSibling()) {
                        var text2 = node.GetName();
                        if (text2.Equals("accessKeyId")) {
                            @object.SetAccessKey(node.GetValue());
                        } else if (text2.Equals("secretAccessKey")) {
                            @object.SetSecretKey(node.GetValue());
                        } else if (text2.Equals("sessionToken")) {
                            // The session token is replaced, not appended. A value already held in
                            // sessionToken is dropped before the new one is stored.
                            @object.sessionToken = new FtpClient.BodyBuilder();
                            @object.sessionToken.Append(node.GetValue());
                        } else if (text2.Equals("expiration")) {
                            // The value is stored as a number parsed with ParseLong, without
                            // conversion to another time base.
                            @object.credentialsExpiration = FtpClient.StringUtil.ParseLong(node.GetValue());
                        }
                    }
                } catch (global::System.Exception exception) {
                    // Failure path: the state is marked finished and the request and parser
                    // references are dropped before the task is faulted with the original
                    // exception.
                    this.State = -2;
                    this.request = null;
                    this.client = null;
                    this.Builder.SetException(exception);
                    return;
                }
                // Success path: the same cleanup runs, then the task completes with no result.
                this.State = -2;
                this.request = null;
                this.client = null;
                this.Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHiddenAttribute]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                // Passes the boxed copy of the machine to the builder so later resumptions run on
                // that copy.
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct CreateTokenMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine {
            public int State;

            public global::System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

            public FtpClient.S3ClientBase<T0, T1, T2> Owner;

            /// <summary>
            /// Built before the first await but read only at the POST, several resumptions later,
            /// so it must live in a field.
            /// </summary>
            private FtpClient.BodyBuilder urlBuilder;

            /// <summary>
            /// Receives the finished JSON text from the writer and supplies the bytes for the
            /// request body.
            /// </summary>
            private FtpClient.BodyBuilder bodyBuilder;

            /// <summary>
            /// First serves as the JSON writer for the request body. It is then replaced by a new
            /// instance that parses the response.
            /// </summary>
            private FtpClient.JsonHttpClient client;

            private FtpClient.SecretRedactingLogger request;

            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;

            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                // Same resume scheme as FetchRoleCredentials. Here the states run from 0 to 12,
                // one for each awaited step.
                int num = this.State;
                FtpClient.S3ClientBase<T0, T1, T2> @object = this.Owner;
                try {
                    var awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                    if (num < 0) {
                        // Both client credentials must already be present, normally from
                        // RegisterClient. An empty value stops the call before any request.
                        if (@object.clientId.Length == 0) {
                            throw new FtpClient.OAuthException(202, "ClientId can not be empty");
                        }
                        if (@object.clientSecret.Length == 0) {
                            throw new FtpClient.OAuthException(202, "ClientSecret can not be empty");
                        }
                        this.urlBuilder = new FtpClient.BodyBuilder();
                        this.bodyBuilder = new FtpClient.BodyBuilder();
                        // The region is taken from the signer, so the token endpoint matches the
                        // region used for the role-credentials call.
                        this.urlBuilder.AppendFormat("https://oidc.%s.amazonaws.com/token", new object[] { @object.signer.GetRegion() });
                        this.client = new FtpClient.JsonHttpClient(null, new object());
                        // Opens the JSON object. The properties after it are written one await at
                        // a time, so their order in the body follows the order of these steps.
                        awaiter = this.client.StartObjectAsync().GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 0;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 0) {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    if (num < 1) {
                        awaiter.GetResult();
                        // The clientId and clientSecret properties are written first on both grant
                        // paths.
                        awaiter = this.client.PutPropertyAsync("clientId", @object.clientId, 2).GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 1;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 1) {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    if (num < 2) {
                        awaiter.GetResult();
                        awaiter = this.client.PutPropertyAsync("clientSecret", @object.clientSecret, 2).GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 2;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 2) {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    // On a fresh run, or when resuming below state 3, the branch depends on
                    // whether accessToken holds a value. Otherwise it is recovered from the saved
                    // state: states 3 and 4 belong to the refresh branch and states 5 to 8 to the
                    // code branch. For example, resuming at 6 gives refresh false, skips the code
                    // step because 6 < 5 fails, and restores the awaiter at the num == 6 test.
                    bool refresh;
                    if (num < 3) {
                        awaiter.GetResult();
                        refresh = @object.accessToken.Length > 0;
                    } else {
                        // For states 9 and above this yields false. Every step in the else branch
                        // is then passed over, because num exceeds each of its limits and matches
                        // none of its equality tests.
                        refresh = num < 5;
                    }
                    if (refresh) {
                        if (num < 3) {
                            // Refresh path: the value held in the owner's accessToken field is
                            // sent as the refreshToken property, followed by a refresh_token grant
                            // type.
                            awaiter = this.client.PutPropertyAsync("refreshToken", @object.accessToken, 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 3;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 3) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        if (num < 4) {
                            awaiter.GetResult();
                            awaiter = this.client.PutPropertyAsync("grantType", "refresh_token", 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 4;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 4) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                    } else {
                        if (num < 5) {
                            // Code path: accessTokenResult is sent as code and the owner's
                            // refreshToken field as codeVerifier, followed by an
                            // authorization_code grant type and the redirect URI.
                            awaiter = this.client.PutPropertyAsync("code", @object.accessTokenResult, 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 5;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 5) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        if (num < 6) {
                            awaiter.GetResult();
                            awaiter = this.client.PutPropertyAsync("codeVerifier", @object.refreshToken, 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 6;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 6) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        if (num < 7) {
                            awaiter.GetResult();
                            awaiter = this.client.PutPropertyAsync("grantType", "authorization_code", 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 7;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 7) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        if (num < 8) {
                            awaiter.GetResult();
                            awaiter = this.client.PutPropertyAsync("redirectUri", @object.redirectUri, 2).GetAwaiter();
                            if (!awaiter.IsCompleted) {
                                this.State = 8;
                                this.awaiter = awaiter;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                return;
                            }
                        } else if (num == 8) {
                            awaiter = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                    }
                    if (num < 9) {
                        awaiter.GetResult();
                        // Closes the JSON object. GetOutputData is read only after this await, so
                        // the body is complete when it is copied.
                        awaiter = this.client.EndObjectAsync().GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 9;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 9) {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    if (num < 10) {
                        awaiter.GetResult();
                        // The request is created only now and its content type is set before the
                        // body is attached.
                        this.bodyBuilder.Append(this.client.GetOutputData());
                        this.request = new FtpClient.SecretRedactingLogger(@object);
                        this.request.SetContentType("application/json");
                        // The body is passed as the builder's buffer from offset 0 up to its
                        // current length. Any spare capacity in the buffer is not sent.
                        awaiter = this.request.SetBodyAsync(new global::FtpLogging.FileReader2(this.bodyBuilder.GetBuffer(), 0, this.bodyBuilder.GetLength())).GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 10;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else if (num == 10) {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    // Completes the SetBodyAsync await, either inline or after resuming from state
                    // 10.
                    if (num < 11) {
                        awaiter.GetResult();
                    }
                    if (num < 12) {
                        // Only the POST is wrapped, so the status-code check below applies to
                        // failures of the request itself and not to parsing.
                        try {
                            if (num != 11) {
                                awaiter = this.request.PostAsync(this.urlBuilder.ToText()).GetAwaiter();
                                if (!awaiter.IsCompleted) {
                                    this.State = 11;
                                    this.awaiter = awaiter;
                                    this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                                    return;
                                }
                            } else {
                                awaiter = this.awaiter;
                                this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.State = -1;
                            }
                            awaiter.GetResult();
                        } catch (FtpClient.OAuthException rlb) {
                            // A status line that parses to 400 is swallowed and the error body is
                            // parsed anyway, so its error_description can surface as a 600
                            // OAuthException with the service's message. Any other status rethrows
                            // the original exception.
                            if (@object.ParseStatusCode(this.request.DecodeText(this.request.GetStatusLine())) != 400) {
                                throw rlb;
                            }
                        }
                        // A fresh parser replaces the writer, because the writer instance is no
                        // longer needed once the body is sent.
                        this.client = new FtpClient.JsonHttpClient(null, new object());
                        this.client.SetBuildDom(true);
                        this.client.SetInputFormat(3);
                        this.client.SetInputData(FtpClient.StringUtil.DecodeUtf8(this.request.GetResponseBody()));
                        awaiter = this.client.ParseAsync().GetAwaiter();
                        if (!awaiter.IsCompleted) {
                            this.State = 12;
                            this.awaiter = awaiter;
                            this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.CreateTokenMachine>(ref awaiter, ref this);
                            return;
                        }
                    } else {
                        awaiter = this.awaiter;
                        this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = -1;
                    }
                    awaiter.GetResult();
                    // The reply is read from its top-level members in document order.
                    this.client.SetXPath("/json");
                    for (var i = this.client.GetCurrentNode().FirstChild(); i != null; i = i.NextSibling()) {
                        var text = i.GetName();
                        if (text.Equals("accessToken")) {
                            // The returned access token goes into ssoAccessToken, which
                            // FetchRoleCredentials requires and sends as its header.
                            @object.ssoAccessToken = i.GetValue();
                        } else if (text.Equals("refreshToken")) {
                            // The returned refreshToken is stored in the owner's accessToken
                            // field. Because that field is then non-empty, the next CreateToken
                            // takes the refresh path and sends this value back.
                            @object.accessToken = i.GetValue();
                        } else if (text.Equals("expiresIn")) {
                            // Converts a lifetime in seconds to an absolute time in milliseconds.
                            // For example, expiresIn 3600 gives the current time plus 3,600,000.
                            @object.tokenExpiresAt = global::FtpLogging.Clock.CurrentTimeMillis() + FtpClient.StringUtil.ParseLong(i.GetValue()) * 1000L;
                        } else if (text.Equals("error_description")) {
                            // Members that come before error_description in the reply have already
                            // been stored when this throw happens.
                            throw new FtpClient.OAuthException(600, "CreateToken failed: " + i.GetValue());
                        }
                    }
                } catch (global::System.Exception exception) {
                    // The same cleanup as in FetchRoleCredentials, with both builders also
                    // dropped.
                    this.State = -2;
                    this.urlBuilder = null;
                    this.bodyBuilder = null;
                    this.client = null;
                    this.request = null;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.urlBuilder = null;
                this.bodyBuilder = null;
                this.client = null;
                this.request = null;
                this.Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHiddenAttribute]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                // Hands the boxed machine to the builder, as in the other machines.
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        private partial struct EmptyStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine {
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                // Resume scheme: state 0 is the RegisterClient await, 1 is CreateToken and 2 is
                // FetchRoleCredentials.
                int num = this.State;
                FtpClient.S3ClientBase<T0, T1, T2> @object = this.Owner;
                try {
                    var awaiter2 = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                    // On a fresh run, nothing happens when the client secret is unexpired,
                    // sessionToken is non-empty and the token is unexpired, or when the signer has
                    // no start URL. For example, an empty sessionToken with a non-empty start URL
                    // goes ahead. A resume (num >= 0) skips this test.
                    if (num >= 0 || (!(@object.clientSecretExpiresAt > global::FtpLogging.Clock.CurrentTimeMillis() && @object.sessionToken.GetLength() > 0 && @object.tokenExpiresAt > global::FtpLogging.Clock.CurrentTimeMillis()) && @object.signer.GetStartUrl().Length > 0)) {
                        // Registration runs when either client credential is empty, when the
                        // client secret has expired, or when accessToken, accessTokenResult and
                        // refreshToken are all empty. num == 0 means the code is resuming inside
                        // that registration await.
                        if (num == 0 || (num < 0 && (@object.clientId.Length == 0 || @object.clientSecret.Length == 0 || @object.clientSecretExpiresAt < global::FtpLogging.Clock.CurrentTimeMillis() || (@object.accessToken.Length == 0 && @object.accessTokenResult.Length == 0 && @object.refreshToken.Length == 0)))) {
                            if (num < 0) {
                                // The client registers with this fixed name.
                                awaiter2 = @object.RegisterClient("My S3 Drive").GetAwaiter();
                                if (!awaiter2.IsCompleted) {
                                    this.State = 0;
                                    this.awaiter = awaiter2;
                                    this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.EmptyStateMachine>(ref awaiter2, ref this);
                                    return;
                                }
                            } else {
                                awaiter2 = this.awaiter;
                                this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                                this.State = -1;
                            }
                            awaiter2.GetResult();
                        }
                        // CreateToken always runs on this path, whether or not registration
                        // happened, because it is what fills ssoAccessToken.
                        if (num < 1) {
                            awaiter2 = @object.CreateToken().GetAwaiter();
                            if (!awaiter2.IsCompleted) {
                                this.State = 1;
                                this.awaiter = awaiter2;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.EmptyStateMachine>(ref awaiter2, ref this);
                                return;
                            }
                        } else if (num == 1) {
                            awaiter2 = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        if (num < 2) {
                            awaiter2.GetResult();
                            // Runs only after CreateToken has completed, since
                            // FetchRoleCredentials throws when ssoAccessToken is empty.
                            awaiter2 = @object.FetchRoleCredentials().GetAwaiter();
                            if (!awaiter2.IsCompleted) {
                                this.State = 2;
                                this.awaiter = awaiter2;
                                this.Builder.AwaitUnsafeOnCompleted<global::System.Runtime.CompilerServices.TaskAwaiter, global::FtpClient.S3ClientBase<T0, T1, T2>.EmptyStateMachine>(ref awaiter2, ref this);
                                return;
                            }
                        } else {
                            // The else branch here can only be state 2, the FetchRoleCredentials
                            // await.
                            awaiter2 = this.awaiter;
                            this.awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = -1;
                        }
                        awaiter2.GetResult();
                        // The owner's region is switched to the signer's region only when
                        // CheckRegion returns a positive value for it.
                        if (@object.CheckRegion(@object.signer.GetRegion()) > 0) {
                            @object.SetRegion(@object.signer.GetRegion());
                        }
                    }
                } catch (global::System.Exception exception) {
                    // Any failure in registration, token creation or role fetch ends up here and
                    // faults the returned task.
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHiddenAttribute]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
                this.Builder.SetStateMachine(stateMachine);
            }
        }

        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
        private partial struct RegisterClientStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine {
            /// <summary>
            /// Only the fields of this machine appear here. registerRequest, bodyBuilder, client
            /// and httpClient are fields, so they live across its awaits.
            /// </summary>
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public string ClientName;
            public FtpClient.S3ClientBase<T0, T1, T2> Owner;
            /// <summary>
            /// The single slot for a pending awaiter, used in the same way as in the other
            /// machines.
            /// </summary>
            private global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
            private FtpClient.BodyBuilder registerRequest;
            private FtpClient.BodyBuilder bodyBuilder;
            private FtpClient.JsonHttpClient client;
            private FtpClient.SecretRedactingLogger httpClient;
        }
    }
}
