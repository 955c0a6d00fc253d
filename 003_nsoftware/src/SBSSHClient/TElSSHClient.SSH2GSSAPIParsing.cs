/*
 * Handles incoming SSH2 packets for GSSAPI key exchange, GSSAPI user authentication, server global
 * requests and channel open confirmations, as methods of the partial TElSSHClient class. Each
 * method skips the byte at offset 0 and reads SSH fields from offset 1 onward. Read exceptions go
 * to the default exception handler, which either has them rethrown or has the packet reported as
 * invalid and the connection closed. The GSSAPI authentication methods share state on the class:
 * the auth context, the target name, the delegation flag and FGSSExchangeComplete. Because of
 * that, the response handler must create the context before the token handler runs for a given
 * attempt. Temporary buffers are released in finally blocks, so they are cleared on early returns
 * as well.
 */
using System;

using SBUtils;
using SBSSHUtils;
using SBSSHConstants;
using SBSSHCommon;
using SBBufferUtils;
using SBStrUtils;

namespace SBSSHClient
{
  public partial class TElSSHClient : TElSSHClass
  {
      /// <summary>
      /// Reads the server's group modulus P and generator G and stores each one twice: as SSH mpint
      /// encodings in FHandshakeParams and as big integers in FDHParams. It then generates the
      /// client's DH value and sends the GSS kex init. A malformed packet returns from the catch
      /// before GenerateDHX can run with missing parameters.
      /// </summary>
      protected internal void SSH2ParseKexGSSGroup(byte[] Buffer, int Size)
      {
          // The dumper call and its arguments are evaluated only when a dumper exists and its
          // level is not ddlNone; the same guard recurs throughout the file.
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSGroup", "");
          
          
          var P = default(byte[]);
          var G = default(byte[]);

          try
          {
              try
              {
                  // An SSH string is a 4-byte length followed by its bytes, so P starts at offset
                  // 1 and G at 1 + 4 + P.Length. For a 257-byte P, G is read at offset 262; a null
                  // P counts as length 0, which puts G at offset 5.
                  P = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
                  G = SBSSHUtils.__Global.ReadBuffer(Buffer, 5 + (P != null ? P.Length : 0), Size);

                  // The mpint form and the integer form below are both built from the same P and G
                  // bytes, so they always describe the same group.
                  this.FHandshakeParams.P = SBSSHUtils.__Global.WriteSSH2MPInt(P, P != null ? P.Length : 0);
                  this.FHandshakeParams.G = SBSSHUtils.__Global.WriteSSH2MPInt(G, G != null ? G.Length : 0);
                  SBMath.__Global.PointerToLInt(ref this.FDHParams.P, P, P != null ? P.Length : 0);
                  SBMath.__Global.PointerToLInt(ref this.FDHParams.G, G, G != null ? G.Length : 0);
              }
              finally
              {
                  // Released in finally so the raw copies are cleared even when a read or a
                  // conversion throws.
                  SBUtils.__Global.ReleaseArray(ref P);
                  SBUtils.__Global.ReleaseArray(ref G);
              }
          }
            catch (System.Exception E)
            {
            // When the default handler returns true, the exception is rethrown unchanged.
            // Otherwise the packet is treated as malformed: the error is reported, the connection
            // is closed and the method returns before any DH value is generated.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
            
                DoError(6);
                CloseByError("Invalid packet");
                return;
            }

          // Runs only after P and G are both stored, because the DH value is computed from them;
          // the init message is sent after that value exists.
          this.GenerateDHX();
          this.SSH2SendKexGSSInit();
      }

      /// <summary>
      /// Passes a server continuation token to the kex security context FGSSKEXContext and replies
      /// with the client's next token.
      /// </summary>
      protected internal void SSH2ParseKexGSSContinue(byte[] Buffer, int Size)
      {
          byte[] Data = default;
          byte[] Token = null;
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSContinue", "");
          
          
          /* Check if we really aren't waiting for such a packet */
          if (this.GSSMechanism.GetLastMajorStatus() == 0u)
          {
              // A last major status of 0 is the value this file treats as completed
              // initialisation. A continuation arriving at that point is therefore rejected, and
              // the connection is closed before any read.
              DoError(103);
              CloseByError("GSSKEX: unexpected continuation packet");
              return;
          }

          try
          {
          try
          {
              // The token is one SSH string following the message byte.
              Data = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
          }
          catch (System.Exception E)
          {
              // A return inside this catch still runs the outer finally, so Data and Token are
              // released on every path out of the method.
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
                DoError(6);
              CloseByError("Invalid packet");
              return;
          }

          /* Zero length packets result when there are no extra data to exchange */
          if ((Data != null ? Data.Length : 0) == 0)
          {
              // An empty token means nothing more to exchange, so no reply is sent and the context
              // is not stepped.
              return;
          }

          // Token receives the output token, which may be empty; the returned status decides
          // whether the exchange goes on.
          uint MajorStatus = this.GSSMechanism.InitSecContext(FGSSKEXContext, FGSSKEXTargetName, FGSSDelegateCredentials, Data, ref Token);

          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
          {
          }

          // Only statuses 0 and 1 keep the key exchange going; any other value closes the
          // connection.
          if ((MajorStatus != 1u) && (MajorStatus != 0u))
          {
              DoError(103);
              CloseByError("GSSKEX: could not reply to token");
              return;
          }

          // The reply is sent for both accepted statuses, so a last token produced together with
          // status 0 still reaches the server.
          this.SSH2SendKexGSSContinue(Token);
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref Data);
              SBUtils.__Global.ReleaseArray(ref Token);
          }

      }

      /// <summary>
      /// Parses a GSS kex error packet from the server, logs its status codes and text, and reports
      /// the text and codes through FErrorString and DoError.
      /// </summary>
      protected internal void SSH2ParseKexGSSError(byte[] Buffer, int Size)
      {
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSError", "");
          
          
          var MajStat = default(UInt32);
          var MinStat = default(UInt32);
          var Msg = default(byte[]);
          var   Lang = default(byte[]);
          try
          {
          try
          {
              // The fields are read in order: major status (4 bytes), minor status (4 bytes),
              // message string, then language string. Pos moves 1, 5, 9 and then 13 + message
              // length, so a 20-byte message puts the language string at offset 33.
              Int32 Pos = 1;
              MajStat = SBSSHUtils.__Global.ReadLength(Buffer, Pos, Size);
              Pos = Pos + 4;
              MinStat = SBSSHUtils.__Global.ReadLength(Buffer, Pos, Size);
              Pos = Pos + 4;
              Msg = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);
              Pos = Pos + (4 + (Msg != null ? Msg.Length : 0));
              Lang = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);

              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              {
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSError", "GSSKEX server error: " + SBStrUtils.__Global.IntToStr(MajStat) + ", " + SBStrUtils.__Global.IntToStr(MinStat));
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSError", SBStrUtils.__Global.UTF8ToStr(Lang) + ": " + SBStrUtils.__Global.UTF8ToStr(Msg));
              };
              // FErrorString is filled before DoError so the error handling can read it. A message
              // "denied" with statuses 5 and 3 gives "denied (5, 3)".
              FErrorString = DecodeString(Msg);
              FErrorString = FErrorString + " (" + SBStrUtils.__Global.IntToStr(MajStat) + ", " + SBStrUtils.__Global.IntToStr(MinStat) + ")";
              // A well-formed error packet only reports the error here; this path does not call
              // CloseByError.
              DoError(601);
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref Msg);
              SBUtils.__Global.ReleaseArray(ref Lang);
          }
          }
          catch (System.Exception E)
          {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
              
                // A malformed error packet gets the generic invalid-packet error and closes the
                // connection, unlike a well-formed one.
                DoError(6);
              CloseByError("Invalid packet");
          }
      }

      /// <summary>
      /// Reads the server host key blob sent during GSS kex and keeps it in FHandshakeParams. It
      /// then checks that the blob converts to key material under the negotiated host key
      /// algorithm, and closes the connection if it does not.
      /// </summary>
      protected internal void SSH2ParseKexGSSHostKey(byte[] Buffer, int Size)
      {
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexGSSHostKey", "");
          
          
          var Mat = default(SBPublicKeyCrypto.TElPublicKeyMaterial);
          var HK = default(byte[]);
          bool Result;
          try
          {
          try
          {
              HK = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);

              // PubHostKey is kept in SSH string form: a 4-byte big-endian length followed by the
              // blob. A 279-byte key is stored as 00 00 01 17 followed by its 279 bytes.
              byte[] Len = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)((HK != null ? HK.Length : 0)));
              FHandshakeParams.PubHostKey = SBBufferUtils.__Global.SBConcatArrays(Len, HK);
              SBUtils.__Global.ReleaseArray(ref Len);
          }
          catch (System.Exception E)
          {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
              
                DoError(6);
              CloseByError("Invalid packet");
              return;
          }

          
          // Result starts true and can be cleared by the conversion through its ref parameter; a
          // null material also makes it false.
          Result = true;
              Mat = PublicKeyToKeyMaterial(HK, FSSH2Params.ServerHostKeyAlgorithm, true, ref Result);
          if (Mat != null)
          {
              // The material is used only to show that the key converts, so it is freed at once.
              // FreeAndNil takes an object reference, which is why the temporary MatObj is needed.
              object MatObj = Mat;
              SBUtils.__Global.FreeAndNil(ref MatObj);
              Mat = null;
          }
          else
          {
              Result = false;
          }
          
          }
          finally
          {
              // HK is released on every path, including the early return from the catch above.
              SBUtils.__Global.ReleaseArray(ref HK);
          }
          

          // Checked after the try so HK has already been released before the connection is closed.
          if (!Result)
          {
              DoError(109);
              CloseByError("Host key not verifiable");
              return;
          }

      }

      /// <summary>
      /// Handles the server's reply naming the chosen GSSAPI mechanism. It sets up a fresh target
      /// name and credential context for that mechanism, then starts the token exchange.
      /// </summary>
      protected internal void SSH2ParseServerUserauthGSSAPIResponse(byte[] Buffer, int Size)
      {
          var OID = default(byte[]);
          try
          {
          try
          {
              // The mechanism OID is one SSH string following the message byte.
              OID = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
          }
          catch (System.Exception E)
          {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
              
                DoError(6);
              CloseByError("Invalid packet");
              return;
          }

          // Cleared first so the token handler treats the new context as unfinished.
          FGSSExchangeComplete = false;


          // A context or target name left from an earlier attempt is released before new ones are
          // created into the same fields.
          if (FGSSContext != null)
          {
              FGSSMechanism.ReleaseContext(ref FGSSContext);
          }
          if (FGSSTargetName != null)
          {
              FGSSMechanism.ReleaseName(ref FGSSTargetName);
          }

          // The decoded OID is the form passed to IsMechSupported, ImportName and AcquireCred
          // below.
          OID = SBGSSAPIBase.__Global.DecodeMechOID(OID);

          // Failures from this point on go through SSH2GSSAPIAuthFailure rather than CloseByError.
          if (!this.GSSMechanism.IsMechSupported(OID))
          {
              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIResponse", "GSSAPI authentication: wrong response from server");
              
              SSH2GSSAPIAuthFailure();
              return;
          }

          // The target name is built from FGSSHostName under the chosen mechanism; any nonzero
          // status counts as failure.
          if (this.GSSMechanism.ImportName(OID, FGSSHostName, ref FGSSTargetName) != 0u)
          {
              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIResponse", "GSSAPI: import name failed");
              
              SSH2GSSAPIAuthFailure();
              return;
          }

          // Credentials are acquired into FGSSContext, which the token handler then uses for every
          // InitSecContext and GetMIC call.
          if (this.GSSMechanism.AcquireCred(OID, ref FGSSContext) != 0u)
          {
              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIResponse", "GSSAPI authentication: failed to get credentials");
              
              SSH2GSSAPIAuthFailure();
              return;
          }

          // A null buffer with size 0 makes the token handler start the context with empty input
          // and send the client's first token.
          SSH2ParseServerUserauthGSSAPIToken(null, 0);
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref OID);
          }
      }
      
      /// <summary>
      /// Runs one InitSecContext step on the server's token, or on empty input for the first call,
      /// and sends any output token. When the context completes, it sends either an
      /// exchange-complete message or a MIC over the authentication request fields.
      /// </summary>
      protected internal void SSH2ParseServerUserauthGSSAPIToken(byte[] Buffer, int Size)
      {
          byte[] Data = default;
          var Token = default(byte[]);
          try
          {

          // Size 0 marks the first call, made from the response handler; Data is then an empty
          // array instead of being read from Buffer.
          if (Size > 0)
          {
              try
              {
                  Data = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
              }
              catch (System.Exception E)
              {
                  if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                      throw;
                  DoError(6);
                  CloseByError("Invalid packet");
                  return;
              }
          }
          else
          {
              Data = SBUtils.__Global.EmptyArray();
          }

          // After completion, empty input needs no further step and returns at once.
          if (this.FGSSExchangeComplete && ((Data != null ? Data.Length : 0) == 0))
              return;

          uint MajorStatus = this.GSSMechanism.InitSecContext(this.FGSSContext, FGSSTargetName, FGSSDelegateCredentials, Data, ref Token);
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
          {
          }

          // Once the exchange is complete, a later nonempty token is still passed to
          // InitSecContext. Its status and output are then ignored, and nothing is sent.
          if (this.FGSSExchangeComplete)
          {
              return;
          }
          
          // Any status other than 0 or 1 ends this GSSAPI attempt through SSH2GSSAPIAuthFailure.
          if ((MajorStatus != 1u) && (MajorStatus != 0u))
          {
              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "GSSAPI authentication: initialisation failed");
              
              this.SSH2GSSAPIAuthFailure();
              return;
          }

          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && Size == 0)
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "GSSAPI authentication: initialised");

          // An empty output token is not sent. With status 1, a nonempty token is sent and the
          // client waits for the server's next token.
          if ((Token != null ? Token.Length : 0) > 0)
          {
              this.SSH2SendUserauthGSSAPIToken(Token);
          };

          // Status 0 can come with a last output token, which has already been sent above, before
          // the completion message or the MIC.
          if (MajorStatus == 0u)
          {
              /* The initialisation is complete. Verify integrety if available. */
              this.FGSSExchangeComplete = true;

              // Without per-message integrity no MIC can be computed, so only the
              // exchange-complete message is sent.
              if (!this.GSSMechanism.IsIntegrityAvailable(this.FGSSContext))
              {
                  if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                          "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "GSSAPI authentication finished. Mechanism doesn't support per-message integrity protection. Sending exchange complete message.");
                  
                  this.SSH2SendUserauthGSSAPIExchangeComplete();

                  return;
              }

              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              {
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "GSSAPI authentication finished. Sending MIC.");
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "Username: " + FUserName);
              }

              // The MIC covers this exact field sequence: session ID string, the byte 50, user
              // name string, the ssh-connection string and the gssapi-with-mic string. The server
              // checks the MIC against its own copy of these fields, so changing any field, its
              // encoding or their order makes the check fail.
              byte[] UserName = this.EncodeString(FUserName);
              byte[] SessID = SBSSHUtils.__Global.WriteString(this.FSSH2Params.SessionID, false);
              byte[] RequestType = SBBufferUtils.__Global.GetByteArrayFromByte(50);
              byte[] Service = SBSSHUtils.__Global.WriteString(UserName, false);

              byte[] Service1 = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_SSH_CONNECTION, false);
              byte[] AuthType = SBSSHUtils.__Global.WriteString(SBSSHConstants.__Global.SSH_CONST_BUF_GSSAPI_WITH_MIC, false);


              byte[] Buf = SBBufferUtils.__Global.SBConcatArrays(SessID, RequestType, Service, Service1, AuthType);
              SBUtils.__Global.ReleaseArray(ref SessID);
              SBUtils.__Global.ReleaseArray(ref RequestType);
              SBUtils.__Global.ReleaseArray(ref Service);
              SBUtils.__Global.ReleaseArray(ref Service1);
              SBUtils.__Global.ReleaseArray(ref AuthType);
              SBUtils.__Global.ReleaseArray(ref UserName);


              // Token is reused to receive the MIC; the earlier output token was already sent
              // above.
              MajorStatus = this.GSSMechanism.GetMIC(this.FGSSContext, Buf, ref Token);
              SBUtils.__Global.ReleaseArray(ref Buf);

              
              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              {
              }

              // Only a GetMIC status of 0 sends the MIC; any other status ends the attempt through
              // SSH2GSSAPIAuthFailure.
              if (MajorStatus == 0u)
              {
                  this.SSH2SendUserauthGSSAPIMIC(Token);
              }
              else
              {
                  if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                          "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIToken", "GSSAPI authentication: get MIC failed.");
                  
                  this.SSH2GSSAPIAuthFailure();
              }
          }
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref Data);
              SBUtils.__Global.ReleaseArray(ref Token);
          }
      }

      /// <summary>
      /// Parses a GSSAPI authentication error packet with the same layout as the kex error packet.
      /// It reports the result through FErrorString and error code 603, without closing on the
      /// well-formed path.
      /// </summary>
      protected internal void SSH2ParseServerUserauthGSSAPIError(byte[] Buffer, int Size)
      {
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIError", "");
          
          
          var MajStat = default(UInt32);
          var MinStat = default(UInt32);
          var Msg = default(byte[]);
          var Lang = default(byte[]);
          try
          {
          try
          {
              Int32 Pos = 1;
              // Same offsets as the kex error parser: statuses at 1 and 5, message at 9, language
              // at 13 + message length.
              MajStat = SBSSHUtils.__Global.ReadLength(Buffer, Pos, Size);
              Pos = Pos + 4;
              MinStat = SBSSHUtils.__Global.ReadLength(Buffer, Pos, Size);
              Pos = Pos + 4;
              Msg = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);
              Pos = Pos + (4 + (Msg != null ? Msg.Length : 0));
              Lang = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);

              if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              {
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIError", "GSSAPI server error: " + SBStrUtils.__Global.IntToStr(MajStat) + ", " + SBStrUtils.__Global.IntToStr(MinStat));
                  SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                      "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerUserauthGSSAPIError", SBStrUtils.__Global.UTF8ToStr(Lang) + ": " + SBStrUtils.__Global.UTF8ToStr(Msg));
              }
              FErrorString = DecodeString(Msg);
              FErrorString = FErrorString + " (" + SBStrUtils.__Global.IntToStr(MajStat) + ", " + SBStrUtils.__Global.IntToStr(MinStat) + ")";
              DoError(603);
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref Msg);
              SBUtils.__Global.ReleaseArray(ref Lang);
          }
          }
          catch (System.Exception E)
          {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
              
                // Only a malformed packet takes the invalid-packet path and closes the connection.
                DoError(6);
              CloseByError("Invalid packet");
          }
      }

      /// <summary>
      /// Feeds a server error token to InitSecContext on the authentication context. The returned
      /// status and any output token are discarded, and nothing is sent back.
      /// </summary>
      protected internal void SSH2ParseServerUserauthGSSAPIErrorToken(byte[] Buffer, int Size)
      {
          var Token = default(byte[]);
          var Data = default(byte[]);
          try
          {
          try
          {
              // A token that cannot be read closes the connection before the context is touched.
              Data = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
          }
          catch (System.Exception E)
          {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                  throw;
            
                DoError(6);
              CloseByError("Invalid packet");
              return;
          }
          
          this.FGSSMechanism.InitSecContext(this.FGSSContext, this.FGSSTargetName, this.FGSSDelegateCredentials, Data, ref Token);
          }
          finally
          {
              SBUtils.__Global.ReleaseArray(ref Data);
              SBUtils.__Global.ReleaseArray(ref Token);
          }
      }

      /// <summary>
      /// Parses a server global request made of a name string, a want-reply boolean and optional
      /// request data, and replies only when a reply is asked for.
      /// </summary>
      protected internal void SSH2ParseServerGlobalRequest(byte[] Buffer, int Size)
      {
          
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerGlobalRequest", "");
          
          
          var Name = default(String);
          Boolean ReplyReq;
          var Data = default(byte[]);
          
          try
          {
              try
              {
                  // The request name is an SSH string starting right after the message byte.
                  Name = SBSSHUtils.__Global.ReadString(Buffer, 1, Size);
                  if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                      SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                          "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerGlobalRequest", 
                          "Request name : " + Name);
                  // The flag follows the name string, at 1 + 4 + Name.Length. A 15-character name
                  // puts the flag at offset 20 and any data at offset 21.
                  int Pos = 5 + (Name != null ? Name.Length : 0);
                  ReplyReq = SBSSHUtils.__Global.ReadBoolean(Buffer, Pos, Size);
                  if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                  {
                      if (ReplyReq)
                          SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                              "SSH", "SBSSHClient", "TElSSHClient", "SSHParseServerGlobalRequest", "Reply is requested");
                  }
                  Pos++;
                  // The data field is optional and is read only when bytes remain past the flag.
                  if (Pos < Size)
                  {
                      Data = SBSSHUtils.__Global.ReadBuffer(Buffer, Pos, Size);
                  }
              }
            catch (System.Exception E)
            {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                throw;
             
                DoError(6);
              CloseByError("Invalid packet");
              return;
              }

              // Only this one request name is answered with success, with an empty payload. Any
              // other name gets a failure reply, and no reply at all is sent when none is
              // requested.
              if (Name == "ping-mocana-com" && ReplyReq)
              {
                  SSH2SendRequestSuccess(SBUtils.__Global.EmptyArray());
              }
              else if (ReplyReq)
              {
                  SSH2SendRequestFailure();
              }
          }
          finally
          {
              SBUtils.__Global.ReleaseString(ref Name);
              SBUtils.__Global.ReleaseArray(ref Data);
          }
      }

      /// <summary>
      /// Completes a channel the client asked to open. It records the server's channel number,
      /// window and packet limit on the matching tunnel connection, then starts the session request
      /// that suits the tunnel type.
      /// </summary>
      protected internal void SSH2ParseServerChannelOpenConfirmation(byte[] Buffer, int Size)
  {
      uint LocChan;
      uint RemChan;
      uint Win;
      uint MaxPacket;
      
      try
      {
          // Four uint32 fields follow the message byte at offsets 1, 5, 9 and 13: local channel,
          // remote channel, initial window size and maximum packet size.
          LocChan = (uint)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 1, Size);
          RemChan = (uint)SBSSHUtils.__Global.ReadLengthInt32(Buffer, 5, Size);
          Win = SBSSHUtils.__Global.ReadLength(Buffer, 9, Size);
          MaxPacket = SBSSHUtils.__Global.ReadLength(Buffer, 13, Size);
      }
      catch (System.Exception E)
      {
          if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
            throw;

          DoError(6);
          CloseByError("Invalid packet");
          return;
      }

      if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
          SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
              "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenConfirmation", SBStrUtils.__Global.IntToStr(LocChan) + ", " + SBStrUtils.__Global.IntToStr(RemChan) + ", " + SBStrUtils.__Global.IntToStr(Win) + ", " + SBStrUtils.__Global.IntToStr(MaxPacket));
      
      
      // If the remote window size is zero, then adjust it to some value in order to allow receiving packets.
      if ((Win == 0) && (!FIsCrushFTPSSHD))
      {
          // When the server flag tested above is set, a zero window is kept exactly as the server
          // sent it.
          Win = 131072u;
          if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
              SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
                  "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseServerChannelOpenConfirmation", "Zero window size is provided. Adjusting it to 131072.");
      }
      
      // New tunnel request confirmed
      TElSSHClientTunnelConnection con = SSH1GetTunnelConnectionByLocalChannel((int)LocChan);
      // A confirmation for an unknown local channel is ignored, with no error and no reply.
      if (con == null)
        return;
      // Remote channel, window and packet limit are stored before any request is sent on this
      // channel, because those sends rely on them.
      con.RemoteChannel = (int)RemChan;
      con.WindowSize = Win;
      con.MaxPacketSize = (int)MaxPacket;

      // If an X11 tunnel matches this connection's tunnel, it takes precedence. InternalState
      // records the step, the X11 request is sent, and the type dispatch below is skipped.
      var x11 = FindX11Tunnel(con.Tunnel);
      
      if (x11 != null)
      {
        con.InternalState = 11;
        SSH2SendChannelRequestX11(con.RemoteChannel, x11.AuthenticationProtocol, x11.ScreenNumber, x11.Cookie);
        return;
      }
      else {
        
        // Dispatches on the tunnel's runtime type. Local port forwards are only opened through
        // DoOpen, with no channel request, and a tunnel of any other type gets no action here.
        if (con.Tunnel is SBSSHCommon.TElShellSSHTunnel)
        {
          SSH2EstablishShell(con);
        }
        else if (con.Tunnel is SBSSHCommon.TElCommandSSHTunnel)
        {
          SSH2EstablishCommand(con);
        }
        else if (con.Tunnel is SBSSHCommon.TElSubsystemSSHTunnel)
        {
          SSH2EstablishSubsystem(con);
        }
        else if (con.Tunnel is SBSSHCommon.TElLocalPortForwardSSHTunnel)
        {
          con.Tunnel.DoOpen(con);
        }
        else if (con.Tunnel is SBSSHCommon.TElX11ForwardSSHTunnel)
        {
          SSH2EstablishX11(con);
        }
      }
      
      
  }
  }
}
