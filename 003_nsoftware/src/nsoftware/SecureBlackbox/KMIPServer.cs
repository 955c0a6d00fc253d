/*
 * Exposes a KMIP server as a component by wrapping the KmipServerComponent held in obj. Most
 * properties and methods forward to obj and rethrow its SecureBlackboxErrorBase failures as
 * SecureBlackboxKMIPServerException or SecureBlackboxException. The constructor hands obj this
 * instance, and the public FireXxx methods are the entry points for events: each fills an
 * event-args object, runs the matching OnXxx handler if one is attached, and copies the handler's
 * answers back into one-element arrays used as in/out slots. Licensing state lives in rtk and
 * rtk_pass, settled by the constructor or the first public method call. The XxxAsync methods share
 * asyncMethodName, refusing a second async call while one runs.
 */
using System;
using System.ComponentModel;
using Core;
using Neo;

namespace nsoftware.SecureBlackbox {
   /// <summary>
   /// The public FireXxx methods below carry EditorBrowsable(Never), which hides them from
   /// IntelliSense while keeping them public; application code attaches OnXxx handlers rather than
   /// calling them. Dispose releases the inner component, so an instance should be disposed, either
   /// directly or through the container it was added to in the constructor.
   /// </summary>
   public class KMIPServer : IDisposable, IKmipEvents, ISupercoreEvents {
      private static readonly object licenseManagerLock = new Object();
      private static object httpCtx = null;

      private static object GetHttpContextBase() {
         return null;
      }

      private static object GetHttpContext() {
         try {
            return httpCtx ?? GetHttpContextBase();
         } catch {
            return null;
         }
      }

      /// <summary>
      /// Every shorter constructor chains into the two-argument one, passing null for the missing
      /// container or key. With a null key nothing is validated at construction unless the feature
      /// check passes; the first public method call then validates instead.
      /// </summary>
      public KMIPServer() : this((System.ComponentModel.IContainer)null, null) {}

      /// <summary>
      /// Passing a key lets the constructor store and validate it at once, but only when the
      /// feature check fails; if that check passes, this argument is neither stored nor forwarded.
      /// </summary>
      public KMIPServer(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

      /// <summary>
      /// Container-only form: the instance registers itself with the container and leaves the key
      /// null, so licensing follows the same path as the parameterless constructor.
      /// </summary>
      public KMIPServer(System.ComponentModel.IContainer container) : this(container, null) {}

      /// <summary>
      /// Name of the async method whose task is still running, or empty when none is. It is set
      /// before the task starts and cleared in the task's finally block, so a failed task frees it
      /// too; while it is non-empty, each XxxAsync call throws InvalidOperationException before
      /// starting anything.
      /// </summary>
      private string asyncMethodName = "";

      /// <summary>
      /// When a container is given, the component adds a handle to it so the container can dispose
      /// it. The inner component is built, the defaults are written, and then the license state is
      /// decided.
      /// </summary>
      public KMIPServer(System.ComponentModel.IContainer container, string rtk) {
         // Registration comes first, so the container already holds the handle even if a later
         // step throws out of the constructor.
         if (container != null)
            container.Add(new ContainerHandle(this));

         // Called before obj exists, so the endpoint is set up before the component is constructed
         // and before any key is forwarded to it with SetRtk further down.
         NeoOuterLayerEndpoint.ConnectToSupercore();

         try {
            // A fresh lock object per instance, handed to the component's constructor. The
            // SyncRoot property does not return this field; it reads whatever context the
            // component reports.
            syncObj = new Object();
            // The component receives this wrapper as its event target. Every property, method and
            // FireXxx call dereferences obj, so it must be assigned before anything else touches
            // the instance.
            obj = new KmipServerComponent(this, syncObj);

            // The writes from here down set the same values that the DefaultValue attributes
            // declare on the matching properties, so the designer sees a fresh instance as
            // unchanged and persists nothing. Changing one default means changing both places, for
            // example 6 for CompressionLevel here and DefaultValue(6) on that property.
            obj.WriteAllowKeepAlive(true);
            obj.WriteAuthRealm("SecureBlackbox");
            obj.WriteAuthMethods(0);
            obj.WriteCompressionLevel(6);
            // SetDirty is what the FIPSMode property reads and writes, so this line amounts to
            // FIPSMode = false, matching its DefaultValue(false).
            obj.SetDirty(false);
            // HandshakeTimeout is in milliseconds, so 20000 allows 20 seconds for the handshake.
            obj.WriteHandshakeTimeout(20000);
            obj.WriteHost("");
            // ListenPort backs the Port property, and 5696 matches its DefaultValue. BoundPort is
            // read through a separate call and is not set here.
            obj.WriteListenPort(5696);
            // SessionTimeout is in milliseconds: 360000 / 1000 = 360 seconds, which is six
            // minutes.
            obj.WriteSessionTimeout(360000);
            // ServerKeyName backs the StorageFileName property, so the storage path starts empty.
            obj.WriteServerKeyName("");
            // ReadOnly and UseHTTP are not written in this block, so they start with whatever
            // value the component itself holds.
            obj.WriteUseChunkedTransfer(false);
            obj.WriteUseCompression(false);
         } catch (SecureBlackboxErrorBase) {
            
         }

         // When the feature check passes, licensing is settled without a key: rtk_pass is set, the
         // rtk argument is neither stored nor forwarded, and the RuntimeLicense getter will look a
         // key up from the store on its first read.
         if (FeatureFlags.IsSupported()) {
            rtk_pass = true;
            return;
         }

         // Reached only when the feature check fails. The key is stored before validation, so if
         // ValidateRuntimeLicense throws out of the constructor, rtk holds the key while rtk_pass
         // stays false and SetRtk is not called. With a null key neither branch runs, and rtk_pass
         // stays false until a public method validates.
         if (rtk != null) {
            this.rtk = rtk;
            RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk);
            rtk_pass = true;
            // Forwarding happens only after validation has returned, so the endpoint receives a
            // key from this path only once it has passed the check above.
            NeoOuterLayerEndpoint.SetRtk(rtk);
            return;
         }
      }

      /// <summary>
      /// Disposes the held license object when there is one and clears that field, then disposes
      /// the inner component. Only the disposing path of Dispose(bool) calls it.
      /// </summary>
      private void MyDispose() {
         if (lob != null) {
            lob.Dispose();
            lob = null;
         }

         if (obj != null) {
            obj.Dispose();
            
         }

      }

      /// <summary>
      /// The inner component behind almost every member. Event args take their Charset from
      /// obj.GetName(), and exceptions thrown by handlers are recorded on it with SetError.
      /// </summary>
      private KmipServerComponent obj;
      /// <summary>
      /// Lock object created per instance and passed to the component's constructor; no other
      /// member of this class reads it.
      /// </summary>
      private object syncObj;
      /// <summary>
      /// Runtime key, or null. Written by the constructor's key path, by the RuntimeLicense getter
      /// when the store returns one, and by the RuntimeLicense setter; read by the license check at
      /// the top of every public method.
      /// </summary>
      private string rtk;
      /// <summary>
      /// False until licensing is settled by the feature check, a constructor validation, or the
      /// first public method call whose validation returns. Nothing in this class sets it back to
      /// false, so every later call skips validation.
      /// </summary>
      private bool rtk_pass;
      /// <summary>
      /// License object released by MyDispose; it is disposed and set to null there when non-null.
      /// </summary>
      private System.ComponentModel.License lob;

      /// <summary>
      /// Browsable(false) keeps this out of the property grid, while the Content serialization
      /// visibility still lets designer code reach it. Reading it has side effects: a key found in
      /// the store is cached in rtk and forwarded to the endpoint.
      /// </summary>
      [Category("KMIPServer")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      [Description("Runtime license key (derived automatically from the development license).")]
      [DefaultValue("")]
      public string RuntimeLicense {
         // A cached non-empty key wins, and the store is not consulted again.
         get {
            if (rtk != null && rtk.Length > 0) return rtk;
            // The lookup's ref output rtf is read into a local and then dropped. An exception from
            // the lookup does not reach the caller; rtk keeps the value it had before, null or
            // empty.
            try {
               int rtf = 0;
               rtk = RuntimeKeyStore.GetRuntimeLicense(212, typeof(KMIPServer), ref rtf);
            }
            catch (System.Exception) {}
            // A key found in the store is forwarded to the endpoint and stays cached in rtk, so
            // the license checks in later method calls pass it to ValidateRuntimeLicense.
            if (!string.IsNullOrEmpty(rtk))
               NeoOuterLayerEndpoint.SetRtk(rtk);
            // Callers never get null back: a null rtk reads as an empty string, and an empty rtk
            // is returned as it is.
            if (rtk != null) return rtk;
            return "";
         }
         // Setting changes only rtk and the endpoint; rtk_pass is untouched, so once licensing is
         // settled a new key is forwarded without being validated.
         set {
            // A single dash clears the key: rtk becomes null and the endpoint gets an empty key.
            // The next getter read, finding rtk null, goes back to the store.
            if (value == "-") {
               this.rtk = null; NeoOuterLayerEndpoint.SetRtk(""); return;
            }
            // Null and empty strings are ignored and the previous key stays; only the dash clears
            // it.
            if (value != null && value.Length > 0) {
               rtk = value; NeoOuterLayerEndpoint.SetRtk(rtk);
            }
         }
      }

      /// <summary>
      /// Only the disposing path does work; a call with false leaves both held objects alone. An
      /// override should call this base method so that MyDispose still runs.
      /// </summary>
      protected virtual void Dispose(bool disposing) {
         if (disposing)
            MyDispose();
      }

      /// <summary>
      /// Public entry point: runs the disposing path, then calls GC.SuppressFinalize so the runtime
      /// skips finalization of this instance.
      /// </summary>
      public void Dispose() {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Allows to work with underlying SBB component.
      /// </summary>
      [Description("Allows to work with underlying SBB component.")]
      public event OnSupercoreInterceptHandler OnSupercoreIntercept;
      /// <summary>
      /// All handler delegates share the (sender, args) shape; the FireXxx methods always pass this
      /// wrapper as sender, never the inner component.
      /// </summary>
      public delegate void OnSupercoreInterceptHandler(object sender, KMIPServerSupercoreInterceptEventArgs e);

      /// <summary>
      /// Reports an incoming connection.
      /// </summary>
      [Description("Reports an incoming connection.")]
      public event OnAcceptHandler OnAccept;
      public delegate void OnAcceptHandler(object sender, KMIPServerAcceptEventArgs e);

      /// <summary>
      /// Notifies the application about the object activation request.
      /// </summary>
      [Description("Notifies the application about the object activation request.")]
      public event OnActivateObjectHandler OnActivateObject;
      public delegate void OnActivateObjectHandler(object sender, KMIPServerActivateObjectEventArgs e);

      /// <summary>
      /// Passes the certificate import request to the application.
      /// </summary>
      [Description("Passes the certificate import request to the application.")]
      public event OnAddHandler OnAdd;
      public delegate void OnAddHandler(object sender, KMIPServerAddEventArgs e);

      /// <summary>
      /// Expects the application to handle the key import request.
      /// </summary>
      [Description("Expects the application to handle the key import request.")]
      public event OnAddKeyHandler OnAddKey;
      public delegate void OnAddKeyHandler(object sender, KMIPServerAddKeyEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the certificate import operation.
      /// </summary>
      [Description("Notifies the application about completion of the certificate import operation.")]
      public event OnAfterAddHandler OnAfterAdd;
      public delegate void OnAfterAddHandler(object sender, KMIPServerAfterAddEventArgs e);

      /// <summary>
      /// Reports the completion of the key import procedure.
      /// </summary>
      [Description("Reports the completion of the key import procedure.")]
      public event OnAfterAddKeyHandler OnAfterAddKey;
      public delegate void OnAfterAddKeyHandler(object sender, KMIPServerAfterAddKeyEventArgs e);

      /// <summary>
      /// KMIP server uses this event to notify the application about the completion of the browsing (attribute request) operation.
      /// </summary>
      [Description("KMIP server uses this event to notify the application about the completion of the browsing (attribute request) operation.")]
      public event OnAfterBrowseHandler OnAfterBrowse;
      public delegate void OnAfterBrowseHandler(object sender, KMIPServerAfterBrowseEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the decryption call.
      /// </summary>
      [Description("Notifies the application about completion of the decryption call.")]
      public event OnAfterDecryptHandler OnAfterDecrypt;
      public delegate void OnAfterDecryptHandler(object sender, KMIPServerAfterDecryptEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the key derivation request.
      /// </summary>
      [Description("Notifies the application about completion of the key derivation request.")]
      public event OnAfterDeriveKeyHandler OnAfterDeriveKey;
      public delegate void OnAfterDeriveKeyHandler(object sender, KMIPServerAfterDeriveKeyEventArgs e);

      /// <summary>
      /// Notifies the application of completion of the object editing operation.
      /// </summary>
      [Description("Notifies the application of completion of the object editing operation.")]
      public event OnAfterEditHandler OnAfterEdit;
      public delegate void OnAfterEditHandler(object sender, KMIPServerAfterEditEventArgs e);

      /// <summary>
      /// Notifies the application about the completion of the encryption call.
      /// </summary>
      [Description("Notifies the application about the completion of the encryption call.")]
      public event OnAfterEncryptHandler OnAfterEncrypt;
      public delegate void OnAfterEncryptHandler(object sender, KMIPServerAfterEncryptEventArgs e);

      /// <summary>
      /// Signifies completion of certificate generation.
      /// </summary>
      [Description("Signifies completion of certificate generation.")]
      public event OnAfterGenerateHandler OnAfterGenerate;
      public delegate void OnAfterGenerateHandler(object sender, KMIPServerAfterGenerateEventArgs e);

      /// <summary>
      /// Notifies the application of the completion of key generation procedure.
      /// </summary>
      [Description("Notifies the application of the completion of key generation procedure.")]
      public event OnAfterGenerateKeyHandler OnAfterGenerateKey;
      public delegate void OnAfterGenerateKeyHandler(object sender, KMIPServerAfterGenerateKeyEventArgs e);

      /// <summary>
      /// Notifies the application of the completion of keypair generation.
      /// </summary>
      [Description("Notifies the application of the completion of keypair generation.")]
      public event OnAfterGenerateKeyPairHandler OnAfterGenerateKeyPair;
      public delegate void OnAfterGenerateKeyPairHandler(object sender, KMIPServerAfterGenerateKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the hashing call.
      /// </summary>
      [Description("Notifies the application about completion of the hashing call.")]
      public event OnAfterHashHandler OnAfterHash;
      public delegate void OnAfterHashHandler(object sender, KMIPServerAfterHashEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the list command.
      /// </summary>
      [Description("Notifies the application about completion of the list command.")]
      public event OnAfterListHandler OnAfterList;
      public delegate void OnAfterListHandler(object sender, KMIPServerAfterListEventArgs e);

      /// <summary>
      /// Reports the completion of lease allocation operation.
      /// </summary>
      [Description("Reports the completion of lease allocation operation.")]
      public event OnAfterObtainLeaseHandler OnAfterObtainLease;
      public delegate void OnAfterObtainLeaseHandler(object sender, KMIPServerAfterObtainLeaseEventArgs e);

      /// <summary>
      /// Notifies the application of the completion of the read operation on the object.
      /// </summary>
      [Description("Notifies the application of the completion of the read operation on the object.")]
      public event OnAfterReadObjectHandler OnAfterReadObject;
      public delegate void OnAfterReadObjectHandler(object sender, KMIPServerAfterReadObjectEventArgs e);

      /// <summary>
      /// Notifies the application about the completion of the re-certify operation.
      /// </summary>
      [Description("Notifies the application about the completion of the re-certify operation.")]
      public event OnAfterReCertifyHandler OnAfterReCertify;
      public delegate void OnAfterReCertifyHandler(object sender, KMIPServerAfterReCertifyEventArgs e);

      /// <summary>
      /// Notifies the application about the completion of the re-key operation.
      /// </summary>
      [Description("Notifies the application about the completion of the re-key operation.")]
      public event OnAfterReKeyHandler OnAfterReKey;
      public delegate void OnAfterReKeyHandler(object sender, KMIPServerAfterReKeyEventArgs e);

      /// <summary>
      /// Notifies the application about the completion of the re-key keypair operation.
      /// </summary>
      [Description("Notifies the application about the completion of the re-key keypair operation.")]
      public event OnAfterRekeyKeyPairHandler OnAfterRekeyKeyPair;
      public delegate void OnAfterRekeyKeyPairHandler(object sender, KMIPServerAfterRekeyKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the object removal request.
      /// </summary>
      [Description("Notifies the application about completion of the object removal request.")]
      public event OnAfterRemoveObjectHandler OnAfterRemoveObject;
      public delegate void OnAfterRemoveObjectHandler(object sender, KMIPServerAfterRemoveObjectEventArgs e);

      /// <summary>
      /// Notifies the application of completion of a signing operation.
      /// </summary>
      [Description("Notifies the application of completion of a signing operation.")]
      public event OnAfterSignHandler OnAfterSign;
      public delegate void OnAfterSignHandler(object sender, KMIPServerAfterSignEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the Verify operation.
      /// </summary>
      [Description("Notifies the application about completion of the Verify operation.")]
      public event OnAfterVerifyHandler OnAfterVerify;
      public delegate void OnAfterVerifyHandler(object sender, KMIPServerAfterVerifyEventArgs e);

      /// <summary>
      /// Notifies the application about completion of the hash verification.
      /// </summary>
      [Description("Notifies the application about completion of the hash verification.")]
      public event OnAfterVerifyHashHandler OnAfterVerifyHash;
      public delegate void OnAfterVerifyHashHandler(object sender, KMIPServerAfterVerifyHashEventArgs e);

      /// <summary>
      /// Notifies the application about the received object archival request.
      /// </summary>
      [Description("Notifies the application about the received object archival request.")]
      public event OnArchiveObjectHandler OnArchiveObject;
      public delegate void OnArchiveObjectHandler(object sender, KMIPServerArchiveObjectEventArgs e);

      /// <summary>
      /// Fires when a connected client makes an authentication attempt.
      /// </summary>
      [Description("Fires when a connected client makes an authentication attempt.")]
      public event OnAuthAttemptHandler OnAuthAttempt;
      public delegate void OnAuthAttemptHandler(object sender, KMIPServerAuthAttemptEventArgs e);

      /// <summary>
      /// Fires when a certificate import request is received from a client.
      /// </summary>
      [Description("Fires when a certificate import request is received from a client.")]
      public event OnBeforeAddHandler OnBeforeAdd;
      public delegate void OnBeforeAddHandler(object sender, KMIPServerBeforeAddEventArgs e);

      /// <summary>
      /// Fires when a key import request is received from the client.
      /// </summary>
      [Description("Fires when a key import request is received from the client.")]
      public event OnBeforeAddKeyHandler OnBeforeAddKey;
      public delegate void OnBeforeAddKeyHandler(object sender, KMIPServerBeforeAddKeyEventArgs e);

      /// <summary>
      /// Notifies the application about the browse request being received.
      /// </summary>
      [Description("Notifies the application about the browse request being received.")]
      public event OnBeforeBrowseHandler OnBeforeBrowse;
      public delegate void OnBeforeBrowseHandler(object sender, KMIPServerBeforeBrowseEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of the decryption operation.
      /// </summary>
      [Description("Notifies the application about the initiation of the decryption operation.")]
      public event OnBeforeDecryptHandler OnBeforeDecrypt;
      public delegate void OnBeforeDecryptHandler(object sender, KMIPServerBeforeDecryptEventArgs e);

      /// <summary>
      /// Fires when a derive key request is received.
      /// </summary>
      [Description("Fires when a derive key request is received.")]
      public event OnBeforeDeriveKeyHandler OnBeforeDeriveKey;
      public delegate void OnBeforeDeriveKeyHandler(object sender, KMIPServerBeforeDeriveKeyEventArgs e);

      /// <summary>
      /// Notifies the application about the start of the object editing operation.
      /// </summary>
      [Description("Notifies the application about the start of the object editing operation.")]
      public event OnBeforeEditHandler OnBeforeEdit;
      public delegate void OnBeforeEditHandler(object sender, KMIPServerBeforeEditEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of an encryption operation.
      /// </summary>
      [Description("Notifies the application about the initiation of an encryption operation.")]
      public event OnBeforeEncryptHandler OnBeforeEncrypt;
      public delegate void OnBeforeEncryptHandler(object sender, KMIPServerBeforeEncryptEventArgs e);

      /// <summary>
      /// Fires when a certificate generation request is received.
      /// </summary>
      [Description("Fires when a certificate generation request is received.")]
      public event OnBeforeGenerateHandler OnBeforeGenerate;
      public delegate void OnBeforeGenerateHandler(object sender, KMIPServerBeforeGenerateEventArgs e);

      /// <summary>
      /// Fires when a key generation request is received.
      /// </summary>
      [Description("Fires when a key generation request is received.")]
      public event OnBeforeGenerateKeyHandler OnBeforeGenerateKey;
      public delegate void OnBeforeGenerateKeyHandler(object sender, KMIPServerBeforeGenerateKeyEventArgs e);

      /// <summary>
      /// Fires when a key generation request is received.
      /// </summary>
      [Description("Fires when a key generation request is received.")]
      public event OnBeforeGenerateKeyPairHandler OnBeforeGenerateKeyPair;
      public delegate void OnBeforeGenerateKeyPairHandler(object sender, KMIPServerBeforeGenerateKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of the hashing operation.
      /// </summary>
      [Description("Notifies the application about the initiation of the hashing operation.")]
      public event OnBeforeHashHandler OnBeforeHash;
      public delegate void OnBeforeHashHandler(object sender, KMIPServerBeforeHashEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of the list operation.
      /// </summary>
      [Description("Notifies the application about the initiation of the list operation.")]
      public event OnBeforeListHandler OnBeforeList;
      public delegate void OnBeforeListHandler(object sender, KMIPServerBeforeListEventArgs e);

      /// <summary>
      /// Notifies the application about the client requesting an object lease.
      /// </summary>
      [Description("Notifies the application about the client requesting an object lease.")]
      public event OnBeforeObtainLeaseHandler OnBeforeObtainLease;
      public delegate void OnBeforeObtainLeaseHandler(object sender, KMIPServerBeforeObtainLeaseEventArgs e);

      /// <summary>
      /// Notifies the application about the start of the object reading request.
      /// </summary>
      [Description("Notifies the application about the start of the object reading request.")]
      public event OnBeforeReadObjectHandler OnBeforeReadObject;
      public delegate void OnBeforeReadObjectHandler(object sender, KMIPServerBeforeReadObjectEventArgs e);

      /// <summary>
      /// Notifies the application about a re-certification request.
      /// </summary>
      [Description("Notifies the application about a re-certification request.")]
      public event OnBeforeReCertifyHandler OnBeforeReCertify;
      public delegate void OnBeforeReCertifyHandler(object sender, KMIPServerBeforeReCertifyEventArgs e);

      /// <summary>
      /// Notifies the application about a re-key request received.
      /// </summary>
      [Description("Notifies the application about a re-key request received.")]
      public event OnBeforeReKeyHandler OnBeforeReKey;
      public delegate void OnBeforeReKeyHandler(object sender, KMIPServerBeforeReKeyEventArgs e);

      /// <summary>
      /// Notifies the application about a keypair re-key request received.
      /// </summary>
      [Description("Notifies the application about a keypair re-key request received.")]
      public event OnBeforeRekeyKeyPairHandler OnBeforeRekeyKeyPair;
      public delegate void OnBeforeRekeyKeyPairHandler(object sender, KMIPServerBeforeRekeyKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Remove Object request.
      /// </summary>
      [Description("Notifies the application about an incoming Remove Object request.")]
      public event OnBeforeRemoveObjectHandler OnBeforeRemoveObject;
      public delegate void OnBeforeRemoveObjectHandler(object sender, KMIPServerBeforeRemoveObjectEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of a signing operation.
      /// </summary>
      [Description("Notifies the application about the initiation of a signing operation.")]
      public event OnBeforeSignHandler OnBeforeSign;
      public delegate void OnBeforeSignHandler(object sender, KMIPServerBeforeSignEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of the verify operation.
      /// </summary>
      [Description("Notifies the application about the initiation of the verify operation.")]
      public event OnBeforeVerifyHandler OnBeforeVerify;
      public delegate void OnBeforeVerifyHandler(object sender, KMIPServerBeforeVerifyEventArgs e);

      /// <summary>
      /// Notifies the application about the initiation of the hash verification operation.
      /// </summary>
      [Description("Notifies the application about the initiation of the hash verification operation.")]
      public event OnBeforeVerifyHashHandler OnBeforeVerifyHash;
      public delegate void OnBeforeVerifyHashHandler(object sender, KMIPServerBeforeVerifyHashEventArgs e);

      /// <summary>
      /// Reports a cancellation request received from the client.
      /// </summary>
      [Description("Reports a cancellation request received from the client.")]
      public event OnCancelHandler OnCancel;
      public delegate void OnCancelHandler(object sender, KMIPServerCancelEventArgs e);

      /// <summary>
      /// Notifies the application about a Check request received.
      /// </summary>
      [Description("Notifies the application about a Check request received.")]
      public event OnCheckHandler OnCheck;
      public delegate void OnCheckHandler(object sender, KMIPServerCheckEventArgs e);

      /// <summary>
      /// Reports an accepted connection.
      /// </summary>
      [Description("Reports an accepted connection.")]
      public event OnConnectHandler OnConnect;
      public delegate void OnConnectHandler(object sender, KMIPServerConnectEventArgs e);

      /// <summary>
      /// Instructs the application to decrypt a chunk of data.
      /// </summary>
      [Description("Instructs the application to decrypt a chunk of data.")]
      public event OnDecryptHandler OnDecrypt;
      public delegate void OnDecryptHandler(object sender, KMIPServerDecryptEventArgs e);

      /// <summary>
      /// Instructs the application to delete an object attribute.
      /// </summary>
      [Description("Instructs the application to delete an object attribute.")]
      public event OnDeleteAttributeHandler OnDeleteAttribute;
      public delegate void OnDeleteAttributeHandler(object sender, KMIPServerDeleteAttributeEventArgs e);

      /// <summary>
      /// Notifies the application of key derivation request.
      /// </summary>
      [Description("Notifies the application of key derivation request.")]
      public event OnDeriveKeyHandler OnDeriveKey;
      public delegate void OnDeriveKeyHandler(object sender, KMIPServerDeriveKeyEventArgs e);

      /// <summary>
      /// Fires to report a disconnected client.
      /// </summary>
      [Description("Fires to report a disconnected client.")]
      public event OnDisconnectHandler OnDisconnect;
      public delegate void OnDisconnectHandler(object sender, KMIPServerDisconnectEventArgs e);

      /// <summary>
      /// Instructs the application to encrypt a chunk of data.
      /// </summary>
      [Description("Instructs the application to encrypt a chunk of data.")]
      public event OnEncryptHandler OnEncrypt;
      public delegate void OnEncryptHandler(object sender, KMIPServerEncryptEventArgs e);

      /// <summary>
      /// Information about errors during data delivery.
      /// </summary>
      [Description("Information about errors during data delivery.")]
      public event OnErrorHandler OnError;
      /// <summary>
      /// OnError is raised from two places: FireError, for errors the component reports, and the
      /// catch block of every other FireXxx method, for exceptions thrown by handlers. In the
      /// second case only ErrorCode and Description are filled in.
      /// </summary>
      public delegate void OnErrorHandler(object sender, KMIPServerErrorEventArgs e);

      /// <summary>
      /// Handles remote or external signing initiated by the server protocol.
      /// </summary>
      [Description("Handles remote or external signing initiated by the server protocol.")]
      public event OnExternalSignHandler OnExternalSign;
      public delegate void OnExternalSignHandler(object sender, KMIPServerExternalSignEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Generate request.
      /// </summary>
      [Description("Notifies the application about an incoming Generate request.")]
      public event OnGenerateHandler OnGenerate;
      public delegate void OnGenerateHandler(object sender, KMIPServerGenerateEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Generate request.
      /// </summary>
      [Description("Notifies the application about an incoming Generate request.")]
      public event OnGenerateKeyHandler OnGenerateKey;
      public delegate void OnGenerateKeyHandler(object sender, KMIPServerGenerateKeyEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Generate request.
      /// </summary>
      [Description("Notifies the application about an incoming Generate request.")]
      public event OnGenerateKeyPairHandler OnGenerateKeyPair;
      public delegate void OnGenerateKeyPairHandler(object sender, KMIPServerGenerateKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Get Usage Allocation request.
      /// </summary>
      [Description("Notifies the application about an incoming Get Usage Allocation request.")]
      public event OnGetUsageAllocationHandler OnGetUsageAllocation;
      public delegate void OnGetUsageAllocationHandler(object sender, KMIPServerGetUsageAllocationEventArgs e);

      /// <summary>
      /// Instructs the application to update the current hashing operation.
      /// </summary>
      [Description("Instructs the application to update the current hashing operation.")]
      public event OnHashHandler OnHash;
      public delegate void OnHashHandler(object sender, KMIPServerHashEventArgs e);

      /// <summary>
      /// Fires when the response headers have been formed and are ready to be sent to the server.
      /// </summary>
      [Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
      public event OnHeadersPreparedHandler OnHeadersPrepared;
      public delegate void OnHeadersPreparedHandler(object sender, KMIPServerHeadersPreparedEventArgs e);

      /// <summary>
      /// Fires when a connected client makes an authentication attempt.
      /// </summary>
      [Description("Fires when a connected client makes an authentication attempt.")]
      public event OnKMIPAuthAttemptHandler OnKMIPAuthAttempt;
      public delegate void OnKMIPAuthAttemptHandler(object sender, KMIPServerKMIPAuthAttemptEventArgs e);

      /// <summary>
      /// Instructs the application to return the list of objects that match the specified criteria.
      /// </summary>
      [Description("Instructs the application to return the list of objects that match the specified criteria.")]
      public event OnListHandler OnList;
      public delegate void OnListHandler(object sender, KMIPServerListEventArgs e);

      /// <summary>
      /// Requests a list of object attribute names from the application.
      /// </summary>
      [Description("Requests a list of object attribute names from the application.")]
      public event OnListAttributesHandler OnListAttributes;
      public delegate void OnListAttributesHandler(object sender, KMIPServerListAttributesEventArgs e);

      /// <summary>
      /// This event notifies the application about an underlying control flow event.
      /// </summary>
      [Description("This event notifies the application about an underlying control flow event.")]
      public event OnNotificationHandler OnNotification;
      public delegate void OnNotificationHandler(object sender, KMIPServerNotificationEventArgs e);

      /// <summary>
      /// Lets the application handle the lease request.
      /// </summary>
      [Description("Lets the application handle the lease request.")]
      public event OnObtainLeaseHandler OnObtainLease;
      public delegate void OnObtainLeaseHandler(object sender, KMIPServerObtainLeaseEventArgs e);

      /// <summary>
      /// Fires when a request is received from the client.
      /// </summary>
      [Description("Fires when a request is received from the client.")]
      public event OnOperationAttemptHandler OnOperationAttempt;
      public delegate void OnOperationAttemptHandler(object sender, KMIPServerOperationAttemptEventArgs e);

      /// <summary>
      /// Notifies the application about the received Poll request.
      /// </summary>
      [Description("Notifies the application about the received Poll request.")]
      public event OnPollHandler OnPoll;
      public delegate void OnPollHandler(object sender, KMIPServerPollEventArgs e);

      /// <summary>
      /// Requests an object attribute value from the application.
      /// </summary>
      [Description("Requests an object attribute value from the application.")]
      public event OnReadAttributeHandler OnReadAttribute;
      public delegate void OnReadAttributeHandler(object sender, KMIPServerReadAttributeEventArgs e);

      /// <summary>
      /// Requests the details of the object from the application.
      /// </summary>
      [Description("Requests the details of the object from the application.")]
      public event OnReadObjectHandler OnReadObject;
      public delegate void OnReadObjectHandler(object sender, KMIPServerReadObjectEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming re-certification request.
      /// </summary>
      [Description("Notifies the application about an incoming re-certification request.")]
      public event OnReCertifyHandler OnReCertify;
      public delegate void OnReCertifyHandler(object sender, KMIPServerReCertifyEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming Recover Object request.
      /// </summary>
      [Description("Notifies the application about an incoming Recover Object request.")]
      public event OnRecoverObjectHandler OnRecoverObject;
      public delegate void OnRecoverObjectHandler(object sender, KMIPServerRecoverObjectEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming re-key request.
      /// </summary>
      [Description("Notifies the application about an incoming re-key request.")]
      public event OnReKeyHandler OnReKey;
      public delegate void OnReKeyHandler(object sender, KMIPServerReKeyEventArgs e);

      /// <summary>
      /// Notifies the application about an incoming re-key request.
      /// </summary>
      [Description("Notifies the application about an incoming re-key request.")]
      public event OnRekeyKeyPairHandler OnRekeyKeyPair;
      public delegate void OnRekeyKeyPairHandler(object sender, KMIPServerRekeyKeyPairEventArgs e);

      /// <summary>
      /// Notifies the application about the object deletion request.
      /// </summary>
      [Description("Notifies the application about the object deletion request.")]
      public event OnRemoveObjectHandler OnRemoveObject;
      public delegate void OnRemoveObjectHandler(object sender, KMIPServerRemoveObjectEventArgs e);

      /// <summary>
      /// Notifies the application about KMIP requests being received.
      /// </summary>
      [Description("Notifies the application about KMIP requests being received.")]
      public event OnRequestHandler OnRequest;
      public delegate void OnRequestHandler(object sender, KMIPServerRequestEventArgs e);

      /// <summary>
      /// Notifies the application about KMIP responses being sent back.
      /// </summary>
      [Description("Notifies the application about KMIP responses being sent back.")]
      public event OnResponseHandler OnResponse;
      public delegate void OnResponseHandler(object sender, KMIPServerResponseEventArgs e);

      /// <summary>
      /// Instructs the application to revoke an object.
      /// </summary>
      [Description("Instructs the application to revoke an object.")]
      public event OnRevokeObjectHandler OnRevokeObject;
      public delegate void OnRevokeObjectHandler(object sender, KMIPServerRevokeObjectEventArgs e);

      /// <summary>
      /// Asks the application for another block of random numbers.
      /// </summary>
      [Description("Asks the application for another block of random numbers.")]
      public event OnRNGGenerateHandler OnRNGGenerate;
      public delegate void OnRNGGenerateHandler(object sender, KMIPServerRNGGenerateEventArgs e);

      /// <summary>
      /// Tells the application to seed the random number generator.
      /// </summary>
      [Description("Tells the application to seed the random number generator.")]
      public event OnRNGSeedHandler OnRNGSeed;
      public delegate void OnRNGSeedHandler(object sender, KMIPServerRNGSeedEventArgs e);

      /// <summary>
      /// Passes a set-attribute request to the application.
      /// </summary>
      [Description("Passes a set-attribute request to the application.")]
      public event OnSetAttributeHandler OnSetAttribute;
      public delegate void OnSetAttributeHandler(object sender, KMIPServerSetAttributeEventArgs e);

      /// <summary>
      /// Instructs the application to sign data with a private key.
      /// </summary>
      [Description("Instructs the application to sign data with a private key.")]
      public event OnSignHandler OnSign;
      public delegate void OnSignHandler(object sender, KMIPServerSignEventArgs e);

      /// <summary>
      /// Fires when a client certificate needs to be validated.
      /// </summary>
      [Description("Fires when a client certificate needs to be validated.")]
      public event OnTLSCertValidateHandler OnTLSCertValidate;
      public delegate void OnTLSCertValidateHandler(object sender, KMIPServerTLSCertValidateEventArgs e);

      /// <summary>
      /// Reports the setup of a TLS session.
      /// </summary>
      [Description("Reports the setup of a TLS session.")]
      public event OnTLSEstablishedHandler OnTLSEstablished;
      public delegate void OnTLSEstablishedHandler(object sender, KMIPServerTLSEstablishedEventArgs e);

      /// <summary>
      /// Fires when a newly established client connection initiates a TLS handshake.
      /// </summary>
      [Description("Fires when a newly established client connection initiates a TLS handshake.")]
      public event OnTLSHandshakeHandler OnTLSHandshake;
      public delegate void OnTLSHandshakeHandler(object sender, KMIPServerTLSHandshakeEventArgs e);

      /// <summary>
      /// Requests a pre-shared key for TLS-PSK.
      /// </summary>
      [Description("Requests a pre-shared key for TLS-PSK.")]
      public event OnTLSPSKHandler OnTLSPSK;
      public delegate void OnTLSPSKHandler(object sender, KMIPServerTLSPSKEventArgs e);

      /// <summary>
      /// Reports closure of a TLS session.
      /// </summary>
      [Description("Reports closure of a TLS session.")]
      public event OnTLSShutdownHandler OnTLSShutdown;
      public delegate void OnTLSShutdownHandler(object sender, KMIPServerTLSShutdownEventArgs e);

      /// <summary>
      /// Passes the chain validation request to the application.
      /// </summary>
      [Description("Passes the chain validation request to the application.")]
      public event OnValidateChainHandler OnValidateChain;
      public delegate void OnValidateChainHandler(object sender, KMIPServerValidateChainEventArgs e);

      /// <summary>
      /// KMIPServer fires this event to notify the application about a verification operation request, and expects the application to perform it.
      /// </summary>
      [Description("KMIPServer fires this event to notify the application about a verification operation request, and expects the application to perform it.")]
      public event OnVerifyHandler OnVerify;
      public delegate void OnVerifyHandler(object sender, KMIPServerVerifyEventArgs e);

      /// <summary>
      /// Delegates the hash verification operation to a custom handler.
      /// </summary>
      [Description("Delegates the hash verification operation to a custom handler.")]
      public event OnVerifyHashHandler OnVerifyHash;
      public delegate void OnVerifyHashHandler(object sender, KMIPServerVerifyHashEventArgs e);
      /// <summary>
      /// The three Completed events are raised from inside the tasks started by CleanupAsync,
      /// StartAsync and StopAsync, on the task's thread. Attaching one also changes how failures
      /// surface: the error moves into the args and the task completes normally.
      /// </summary>
      public event OnCleanupCompletedHandler CleanupCompleted;
      /// <summary>
      /// The args carry ErrorCode and Description only when the operation failed; on success a
      /// fresh args object is passed with neither assigned.
      /// </summary>
      public delegate void OnCleanupCompletedHandler(object sender, KMIPServerAsyncCompletedEventArgs e);
      /// <summary>
      /// Raised only by StartAsync; the synchronous Start never raises it.
      /// </summary>
      public event OnStartCompletedHandler StartCompleted;
      public delegate void OnStartCompletedHandler(object sender, KMIPServerAsyncCompletedEventArgs e);
      /// <summary>
      /// Raised only by StopAsync; the synchronous Stop never raises it.
      /// </summary>
      public event OnStopCompletedHandler StopCompleted;
      public delegate void OnStopCompletedHandler(object sender, KMIPServerAsyncCompletedEventArgs e);

      /// <summary>
      /// Reads and writes the component's context through GetContext and SetContext; the syncObj
      /// field created in the constructor is not involved. Hidden from designers and not
      /// serialized.
      /// </summary>
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Description("Gets or sets an object that can be used to synchronize access to this component.")]
      [Browsable(false)]
      public object SyncRoot {
         get { return obj.GetContext(); }
         set { obj.SetContext(value); }
      }

            /// <summary>
            /// Hands the inner object for the operation identified by opId and id to a handler.
            /// Nothing is copied back afterwards, so a handler can only act on sbbObj itself.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
                // No args object is built when no handler is attached, so an event nobody listens
                // to costs only this null check.
                if (OnSupercoreIntercept != null) {
                    KMIPServerSupercoreInterceptEventArgs e = new KMIPServerSupercoreInterceptEventArgs();
                    // Each args object takes its Charset from the component's name before any
                    // other field is filled.
                    e.Charset = obj.GetName();
                    e._opId = opId;
                    e._id = id;
                    e._obj = sbbObj;
                    try {
                        // The handler runs synchronously on the thread that called this method, so
                        // that caller waits until the handler returns or throws.
                        OnSupercoreIntercept(this, e);
                    } catch (Exception ex) {
                        // A handler exception is wrapped with code -1 and a message naming the
                        // event, and the original exception is passed to the wrapper's
                        // constructor.
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                        // OnError receives only ErrorCode and Description here; ConnectionID,
                        // Fatal and Remote keep their defaults. If OnError itself throws, that
                        // exception leaves this method and the SetError call below does not run.
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        // The error is recorded on the component whether or not OnError is
                        // attached, and it is not rethrown, so this method returns normally to its
                        // caller.
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// accept[0] carries the proposed decision in and the handler's decision out; address
            /// and port are input only. Every array parameter of a FireXxx method must have at
            /// least one element, because element 0 is read before the handler runs; an empty array
            /// throws IndexOutOfRangeException from the method itself, outside the try.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
                if (OnAccept != null) {
                    KMIPServerAcceptEventArgs e = new KMIPServerAcceptEventArgs();
                    e.Charset = obj.GetName();
                    e._RemoteAddress = remoteAddress;
                    e._RemotePort = remotePort;
                    // The handler starts from the caller's value, so a handler that ignores Accept
                    // leaves the decision as it came in.
                    e._Accept = accept[0];
                    try {
                        OnAccept(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // Copy-back sits outside the try, so a value the handler set before throwing
                    // still returns; with no handler attached the slot keeps the caller's value.
                    accept[0] = e._Accept;
                }
            }

            /// <summary>
            /// Only operationStatus travels both ways; connectionId and objectId are read-only for
            /// the handler. Whatever status the args hold when the handler returns or throws is
            /// written back to element 0.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireActivateObject(long connectionId, string objectId, int[] operationStatus) {
                if (OnActivateObject != null) {
                    KMIPServerActivateObjectEventArgs e = new KMIPServerActivateObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnActivateObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ActivateObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Three slots go in and come back: group, certId and operationStatus. A handler that
            /// sets CertId to "c1" leaves certId[0] equal to "c1" afterwards; one that leaves Group
            /// alone returns the group unchanged.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAdd(long connectionId, string[] group, string[] certId, int[] operationStatus) {
                if (OnAdd != null) {
                    KMIPServerAddEventArgs e = new KMIPServerAddEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._CertId = certId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAdd(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Add event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    // Each out slot is overwritten even when the handler left the field alone, so
                    // the caller always receives the args' current values.
                    certId[0] = e._CertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Same slot layout as FireAdd but for a key: group, keyId and operationStatus are
            /// copied into the args and back again, so the handler may replace the key id the
            /// caller proposed.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAddKey(long connectionId, string[] group, string[] keyId, int[] operationStatus) {
                if (OnAddKey != null) {
                    KMIPServerAddKeyEventArgs e = new KMIPServerAddKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._KeyId = keyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAddKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AddKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    keyId[0] = e._KeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Completion handler for a certificate import with the same three in/out slots as
            /// FireAdd, so the handler can still change the group, the certificate id or the status
            /// before they return to the caller.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterAdd(long connectionId, string[] group, string[] certId, int[] operationStatus) {
                if (OnAfterAdd != null) {
                    KMIPServerAfterAddEventArgs e = new KMIPServerAfterAddEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._CertId = certId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterAdd(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterAdd event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    certId[0] = e._CertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Completion counterpart of FireAddKey, with the same group, keyId and operationStatus
            /// slots copied in and back out.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterAddKey(long connectionId, string[] group, string[] keyId, int[] operationStatus) {
                if (OnAfterAddKey != null) {
                    KMIPServerAfterAddKeyEventArgs e = new KMIPServerAfterAddKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._KeyId = keyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterAddKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterAddKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    keyId[0] = e._KeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The args field is _ConnectionID here, while most operation events use _ConnectionId;
            /// the value is the same connection number passed in. Only operationStatus returns to
            /// the caller.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterBrowse(long connectionID, string objectId, int[] operationStatus) {
                if (OnAfterBrowse != null) {
                    KMIPServerAfterBrowseEventArgs e = new KMIPServerAfterBrowseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterBrowse(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterBrowse event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The decrypted bytes reach the handler as input only and are not copied back; what
            /// returns to the caller is the correlation value slot and the status slot.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterDecrypt(long connectionId, string objectId, byte[] decryptedData, string[] correlationValue, int[] operationStatus) {
                if (OnAfterDecrypt != null) {
                    KMIPServerAfterDecryptEventArgs e = new KMIPServerAfterDecryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._DecryptedData = decryptedData;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterDecrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterDecrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // The correlation value goes back before the status, but both come from the
                    // same args object, so the order does not change the result.
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// newKeyId[0] comes in holding the derived key's id and goes back holding whatever
            /// NewKeyId the handler left, together with the status.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterDeriveKey(long connectionId, string[] newKeyId, int[] operationStatus) {
                if (OnAfterDeriveKey != null) {
                    KMIPServerAfterDeriveKeyEventArgs e = new KMIPServerAfterDeriveKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._NewKeyId = newKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterDeriveKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterDeriveKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newKeyId[0] = e._NewKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Completion of an edit: connection and object id are input, using the _ConnectionID
            /// spelling, and only operationStatus comes back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterEdit(long connectionID, string objectId, int[] operationStatus) {
                if (OnAfterEdit != null) {
                    KMIPServerAfterEditEventArgs e = new KMIPServerAfterEditEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterEdit(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterEdit event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The encrypted bytes are input only; the handler may replace the correlation value
            /// and status, and both are copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterEncrypt(long connectionId, string objectId, byte[] encryptedData, string[] correlationValue, int[] operationStatus) {
                if (OnAfterEncrypt != null) {
                    KMIPServerAfterEncryptEventArgs e = new KMIPServerAfterEncryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._EncryptedData = encryptedData;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterEncrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterEncrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The generated certificate's id travels in certId[0] and may be replaced by the
            /// handler before the status and id return.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterGenerate(long connectionId, string[] certId, int[] operationStatus) {
                if (OnAfterGenerate != null) {
                    KMIPServerAfterGenerateEventArgs e = new KMIPServerAfterGenerateEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._CertId = certId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterGenerate(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterGenerate event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    certId[0] = e._CertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Completion of key generation: keyId[0] and operationStatus[0] both go in and come
            /// back, so a handler can report a different key id.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterGenerateKey(long connectionId, string[] keyId, int[] operationStatus) {
                if (OnAfterGenerateKey != null) {
                    KMIPServerAfterGenerateKeyEventArgs e = new KMIPServerAfterGenerateKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._KeyId = keyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterGenerateKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterGenerateKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    keyId[0] = e._KeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Two id slots, one for the private key and one for the public key, are copied in and
            /// back separately, so a handler can change either without affecting the other.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterGenerateKeyPair(long connectionId, string[] privateKeyId, string[] publicKeyId, int[] operationStatus) {
                if (OnAfterGenerateKeyPair != null) {
                    KMIPServerAfterGenerateKeyPairEventArgs e = new KMIPServerAfterGenerateKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._PrivateKeyId = privateKeyId[0];
                    e._PublicKeyId = publicKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterGenerateKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterGenerateKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    privateKeyId[0] = e._PrivateKeyId;
                    publicKeyId[0] = e._PublicKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The hash bytes are input only; correlationValue and operationStatus return,
            /// mirroring the other After events for streaming operations.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterHash(long connectionId, string objectId, byte[] hashData, string[] correlationValue, int[] operationStatus) {
                if (OnAfterHash != null) {
                    KMIPServerAfterHashEventArgs e = new KMIPServerAfterHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashData = hashData;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterHash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The list filters, object type, object status and the fresh-only flag, are inputs.
            /// objectIds[0] is a single string, so the whole set of ids travels as one value that
            /// the handler can replace.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterList(long connectionId, int objectType, int objectStatus, bool onlyFreshObjects, string[] objectIds, int[] operationStatus) {
                if (OnAfterList != null) {
                    KMIPServerAfterListEventArgs e = new KMIPServerAfterListEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectType = objectType;
                    e._ObjectStatus = objectStatus;
                    e._OnlyFreshObjects = onlyFreshObjects;
                    e._ObjectIds = objectIds[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterList(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterList event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // The replaced id string goes back as a whole; nothing here splits or counts
                    // the ids it contains.
                    objectIds[0] = e._ObjectIds;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Two result slots besides the status: leaseTime[0], an int, and lastChangeDate[0], a
            /// string, both copied back after the handler runs.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterObtainLease(long connectionId, string objectId, int[] leaseTime, string[] lastChangeDate, int[] operationStatus) {
                if (OnAfterObtainLease != null) {
                    KMIPServerAfterObtainLeaseEventArgs e = new KMIPServerAfterObtainLeaseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._LeaseTime = leaseTime[0];
                    e._LastChangeDate = lastChangeDate[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterObtainLease(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterObtainLease event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    leaseTime[0] = e._LeaseTime;
                    lastChangeDate[0] = e._LastChangeDate;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// objectType is a plain int here, input only; FireReadObject instead passes it as an
            /// in/out slot.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterReadObject(long connectionId, string objectId, int objectType, int[] operationStatus) {
                if (OnAfterReadObject != null) {
                    KMIPServerAfterReadObjectEventArgs e = new KMIPServerAfterReadObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._ObjectType = objectType;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterReadObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterReadObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// newCertId[0] holds the re-certified certificate's id on the way in and whatever
            /// NewCertId the handler left on the way out, together with the status.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterReCertify(long connectionId, string[] newCertId, int[] operationStatus) {
                if (OnAfterReCertify != null) {
                    KMIPServerAfterReCertifyEventArgs e = new KMIPServerAfterReCertifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._NewCertId = newCertId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterReCertify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterReCertify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newCertId[0] = e._NewCertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Completion of a re-key: newKeyId[0] and operationStatus[0] are the only values that
            /// can change for the caller.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterReKey(long connectionId, string[] newKeyId, int[] operationStatus) {
                if (OnAfterReKey != null) {
                    KMIPServerAfterReKeyEventArgs e = new KMIPServerAfterReKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._NewKeyId = newKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterReKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterReKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newKeyId[0] = e._NewKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Both new key ids, private and public, are returned separately with the status, as in
            /// FireAfterGenerateKeyPair.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterRekeyKeyPair(long connectionId, string[] newPrivateKeyId, string[] newPublicKeyId, int[] operationStatus) {
                if (OnAfterRekeyKeyPair != null) {
                    KMIPServerAfterRekeyKeyPairEventArgs e = new KMIPServerAfterRekeyKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._NewPrivateKeyId = newPrivateKeyId[0];
                    e._NewPublicKeyId = newPublicKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterRekeyKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterRekeyKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newPrivateKeyId[0] = e._NewPrivateKeyId;
                    newPublicKeyId[0] = e._NewPublicKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Only the status comes back; the removed object's id is input only.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterRemoveObject(long connectionId, string objectId, int[] operationStatus) {
                if (OnAfterRemoveObject != null) {
                    KMIPServerAfterRemoveObjectEventArgs e = new KMIPServerAfterRemoveObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterRemoveObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterRemoveObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// inputIsHash and the signature bytes are input only; the handler may change the
            /// correlation value and the status, which are copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterSign(long connectionId, string objectId, bool inputIsHash, byte[] signatureData, string[] correlationValue, int[] operationStatus) {
                if (OnAfterSign != null) {
                    KMIPServerAfterSignEventArgs e = new KMIPServerAfterSignEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._InputIsHash = inputIsHash;
                    e._SignatureData = signatureData;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterSign(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterSign event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// validationResult[0] is an int slot copied in and back, so a handler can overwrite
            /// the verification outcome before the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterVerify(long connectionId, string objectId, bool inputIsHash, int[] validationResult, string[] correlationValue, int[] operationStatus) {
                if (OnAfterVerify != null) {
                    KMIPServerAfterVerifyEventArgs e = new KMIPServerAfterVerifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._InputIsHash = inputIsHash;
                    e._ValidationResult = validationResult[0];
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterVerify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterVerify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // The result, correlation value and status are written back in that order from
                    // the same args object.
                    validationResult[0] = e._ValidationResult;
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// isValid[0] is a bool slot here, where FireAfterVerify uses an int result; both are
            /// copied in and back along with correlation value and status.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAfterVerifyHash(long connectionId, string objectId, bool[] isValid, string[] correlationValue, int[] operationStatus) {
                if (OnAfterVerifyHash != null) {
                    KMIPServerAfterVerifyHashEventArgs e = new KMIPServerAfterVerifyHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._IsValid = isValid[0];
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnAfterVerifyHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterVerifyHash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    isValid[0] = e._IsValid;
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Archival request: only operationStatus returns, set from the handler's
            /// OperationStatus or left as it came in.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireArchiveObject(long connectionId, string objectId, int[] operationStatus) {
                if (OnArchiveObject != null) {
                    KMIPServerArchiveObjectEventArgs e = new KMIPServerArchiveObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnArchiveObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ArchiveObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// HTTP-level authentication check: method, URI, auth method, user name and password
            /// are inputs, and allow[0] carries the decision. Whatever Allow holds when the handler
            /// returns or throws is copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow) {
                if (OnAuthAttempt != null) {
                    KMIPServerAuthAttemptEventArgs e = new KMIPServerAuthAttemptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._HTTPMethod = HTTPMethod;
                    e._URI = URI;
                    e._AuthMethod = authMethod;
                    e._Username = username;
                    e._Password = password;
                    e._Allow = allow[0];
                    try {
                        OnAuthAttempt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // With no handler attached this line does not run, so allow[0] keeps the value
                    // the caller proposed.
                    allow[0] = e._Allow;
                }
            }

            /// <summary>
            /// Before-event for a certificate import: the proposed group and the action code go in,
            /// and the handler's group and action come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeAdd(long connectionId, string[] group, int[] action) {
                if (OnBeforeAdd != null) {
                    KMIPServerBeforeAddEventArgs e = new KMIPServerBeforeAddEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._Action = action[0];
                    try {
                        OnBeforeAdd(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeAdd event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Same two slots as FireBeforeAdd, group and action, for a key import.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeAddKey(long connectionId, string[] group, int[] action) {
                if (OnBeforeAddKey != null) {
                    KMIPServerBeforeAddKeyEventArgs e = new KMIPServerBeforeAddKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Group = group[0];
                    e._Action = action[0];
                    try {
                        OnBeforeAddKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeAddKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    group[0] = e._Group;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Only the action slot returns; connection and object id are input and the args use
            /// the _ConnectionID spelling.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeBrowse(long connectionID, string objectId, int[] action) {
                if (OnBeforeBrowse != null) {
                    KMIPServerBeforeBrowseEventArgs e = new KMIPServerBeforeBrowseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ObjectId = objectId;
                    e._Action = action[0];
                    try {
                        OnBeforeBrowse(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeBrowse event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for decryption: correlationValue[0] and action[0] both go in and come
            /// back, so the handler can set a correlation value before the operation starts.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeDecrypt(long connectionId, string objectId, string[] correlationValue, int[] action) {
                if (OnBeforeDecrypt != null) {
                    KMIPServerBeforeDecryptEventArgs e = new KMIPServerBeforeDecryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeDecrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeDecrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// objectIds arrives as one plain string, input only, unlike the slot forms used by the
            /// list events; only action[0] returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeDeriveKey(long connectionId, int objectType, string objectIds, string derivationMethod, int[] action) {
                if (OnBeforeDeriveKey != null) {
                    KMIPServerBeforeDeriveKeyEventArgs e = new KMIPServerBeforeDeriveKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectType = objectType;
                    e._ObjectIds = objectIds;
                    e._DerivationMethod = derivationMethod;
                    e._Action = action[0];
                    try {
                        OnBeforeDeriveKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeDeriveKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for an edit: only the action returns, and the args use the
            /// _ConnectionID spelling.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeEdit(long connectionID, string objectId, int[] action) {
                if (OnBeforeEdit != null) {
                    KMIPServerBeforeEditEventArgs e = new KMIPServerBeforeEditEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ObjectId = objectId;
                    e._Action = action[0];
                    try {
                        OnBeforeEdit(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeEdit event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Mirror of FireBeforeDecrypt for encryption: correlation value and action are copied
            /// in and back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeEncrypt(long connectionId, string objectId, string[] correlationValue, int[] action) {
                if (OnBeforeEncrypt != null) {
                    KMIPServerBeforeEncryptEventArgs e = new KMIPServerBeforeEncryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeEncrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeEncrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// The public key id is input only; only the action returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeGenerate(long connectionId, string publicKeyId, int[] action) {
                if (OnBeforeGenerate != null) {
                    KMIPServerBeforeGenerateEventArgs e = new KMIPServerBeforeGenerateEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._PublicKeyId = publicKeyId;
                    e._Action = action[0];
                    try {
                        OnBeforeGenerate(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeGenerate event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// keyAlgorithm[0] and keyLength[0] go in and come back with the action, so a handler
            /// can change the parameters here; FireGenerateKey later receives its algorithm and
            /// length as plain inputs.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeGenerateKey(long connectionId, string[] keyAlgorithm, int[] keyLength, int[] action) {
                if (OnBeforeGenerateKey != null) {
                    KMIPServerBeforeGenerateKeyEventArgs e = new KMIPServerBeforeGenerateKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._KeyAlgorithm = keyAlgorithm[0];
                    e._KeyLength = keyLength[0];
                    e._Action = action[0];
                    try {
                        OnBeforeGenerateKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeGenerateKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    keyAlgorithm[0] = e._KeyAlgorithm;
                    keyLength[0] = e._KeyLength;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Four parameter slots, algorithm, length, scheme and scheme parameters, plus the
            /// action, all copied in and back, so the handler can adjust any of them before key
            /// pair generation.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeGenerateKeyPair(long connectionId, string[] keyAlgorithm, int[] keyLength, string[] scheme, string[] schemeParams, int[] action) {
                if (OnBeforeGenerateKeyPair != null) {
                    KMIPServerBeforeGenerateKeyPairEventArgs e = new KMIPServerBeforeGenerateKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._KeyAlgorithm = keyAlgorithm[0];
                    e._KeyLength = keyLength[0];
                    e._Scheme = scheme[0];
                    e._SchemeParams = schemeParams[0];
                    e._Action = action[0];
                    try {
                        OnBeforeGenerateKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeGenerateKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    keyAlgorithm[0] = e._KeyAlgorithm;
                    keyLength[0] = e._KeyLength;
                    scheme[0] = e._Scheme;
                    schemeParams[0] = e._SchemeParams;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// hashAlgorithm is input only; the correlation value and the action come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeHash(long connectionId, string objectId, string hashAlgorithm, string[] correlationValue, int[] action) {
                if (OnBeforeHash != null) {
                    KMIPServerBeforeHashEventArgs e = new KMIPServerBeforeHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeHash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for a list: the filters are plain inputs and only the action returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeList(long connectionId, int objectType, int objectStatus, bool onlyFreshObjects, int[] action) {
                if (OnBeforeList != null) {
                    KMIPServerBeforeListEventArgs e = new KMIPServerBeforeListEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectType = objectType;
                    e._ObjectStatus = objectStatus;
                    e._OnlyFreshObjects = onlyFreshObjects;
                    e._Action = action[0];
                    try {
                        OnBeforeList(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeList event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for a lease request: only the action slot returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeObtainLease(long connectionId, string objectId, int[] action) {
                if (OnBeforeObtainLease != null) {
                    KMIPServerBeforeObtainLeaseEventArgs e = new KMIPServerBeforeObtainLeaseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Action = action[0];
                    try {
                        OnBeforeObtainLease(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeObtainLease event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for reading an object: only the action returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeReadObject(long connectionId, string objectId, int[] action) {
                if (OnBeforeReadObject != null) {
                    KMIPServerBeforeReadObjectEventArgs e = new KMIPServerBeforeReadObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Action = action[0];
                    try {
                        OnBeforeReadObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeReadObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// The old certificate id is input only; the action comes back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeReCertify(long connectionId, string oldCertId, int[] action) {
                if (OnBeforeReCertify != null) {
                    KMIPServerBeforeReCertifyEventArgs e = new KMIPServerBeforeReCertifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldCertId = oldCertId;
                    e._Action = action[0];
                    try {
                        OnBeforeReCertify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeReCertify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// The old key id is input only; the action comes back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeReKey(long connectionId, string oldKeyId, int[] action) {
                if (OnBeforeReKey != null) {
                    KMIPServerBeforeReKeyEventArgs e = new KMIPServerBeforeReKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldKeyId = oldKeyId;
                    e._Action = action[0];
                    try {
                        OnBeforeReKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeReKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Only the old private key id is passed, as input; the action comes back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeRekeyKeyPair(long connectionId, string oldPrivateKeyId, int[] action) {
                if (OnBeforeRekeyKeyPair != null) {
                    KMIPServerBeforeRekeyKeyPairEventArgs e = new KMIPServerBeforeRekeyKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldPrivateKeyId = oldPrivateKeyId;
                    e._Action = action[0];
                    try {
                        OnBeforeRekeyKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeRekeyKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Before-event for removal: only the action returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeRemoveObject(long connectionId, string objectId, int[] action) {
                if (OnBeforeRemoveObject != null) {
                    KMIPServerBeforeRemoveObjectEventArgs e = new KMIPServerBeforeRemoveObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Action = action[0];
                    try {
                        OnBeforeRemoveObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeRemoveObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Algorithm, hash algorithm and the input-is-hash flag are input only; correlation
            /// value and action go in and come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeSign(long connectionId, string objectId, string algorithm, string hashAlgorithm, bool inputIsHash, string[] correlationValue, int[] action) {
                if (OnBeforeSign != null) {
                    KMIPServerBeforeSignEventArgs e = new KMIPServerBeforeSignEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Algorithm = algorithm;
                    e._HashAlgorithm = hashAlgorithm;
                    e._InputIsHash = inputIsHash;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeSign(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeSign event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Like FireBeforeSign without an algorithm argument: the hash algorithm and flag are
            /// inputs, correlation value and action are returned.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeVerify(long connectionId, string objectId, string hashAlgorithm, bool inputIsHash, string[] correlationValue, int[] action) {
                if (OnBeforeVerify != null) {
                    KMIPServerBeforeVerifyEventArgs e = new KMIPServerBeforeVerifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._InputIsHash = inputIsHash;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeVerify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeVerify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// Hash algorithm is input only; correlation value and action are returned.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireBeforeVerifyHash(long connectionId, string objectId, string hashAlgorithm, string[] correlationValue, int[] action) {
                if (OnBeforeVerifyHash != null) {
                    KMIPServerBeforeVerifyHashEventArgs e = new KMIPServerBeforeVerifyHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._CorrelationValue = correlationValue[0];
                    e._Action = action[0];
                    try {
                        OnBeforeVerifyHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeVerifyHash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    action[0] = e._Action;
                }
            }

            /// <summary>
            /// The async correlation value being cancelled is input only; cancellationResult[0] and
            /// operationStatus[0] go in and come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireCancel(long connectionId, string asyncCorrelationValue, int[] cancellationResult, int[] operationStatus) {
                if (OnCancel != null) {
                    KMIPServerCancelEventArgs e = new KMIPServerCancelEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._AsyncCorrelationValue = asyncCorrelationValue;
                    e._CancellationResult = cancellationResult[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnCancel(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Cancel event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    cancellationResult[0] = e._CancellationResult;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Three result slots plus status: usageLimitsCount[0] is a long, while
            /// cryptographicUsageMask[0] and leaseTime[0] are ints. Each is copied in before the
            /// handler and back after it.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireCheck(long connectionId, string objectId, long[] usageLimitsCount, int[] cryptographicUsageMask, int[] leaseTime, int[] operationStatus) {
                if (OnCheck != null) {
                    KMIPServerCheckEventArgs e = new KMIPServerCheckEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._UsageLimitsCount = usageLimitsCount[0];
                    e._CryptographicUsageMask = cryptographicUsageMask[0];
                    e._LeaseTime = leaseTime[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnCheck(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Check event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // Write-back covers all four slots, so a handler that only sets LeaseTime
                    // still returns the other three unchanged from the args.
                    usageLimitsCount[0] = e._UsageLimitsCount;
                    cryptographicUsageMask[0] = e._CryptographicUsageMask;
                    leaseTime[0] = e._LeaseTime;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Connection notification only: nothing is copied back, so a handler cannot change
            /// anything through this method.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireConnect(long connectionID, string remoteAddress, int remotePort) {
                if (OnConnect != null) {
                    KMIPServerConnectEventArgs e = new KMIPServerConnectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._RemoteAddress = remoteAddress;
                    e._RemotePort = remotePort;
                    try {
                        OnConnect(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// Chunk parameters such as the init and final flags, cipher mode, tag length and
            /// padding are input only, and here IV is a plain string input. Only the correlation
            /// value and status return.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireDecrypt(long connectionId, string objectId, byte[] data, string IV, bool initIndicator, bool finalIndicator, string blockCipherMode, int tagLength, string paddingMethod, string[] correlationValue, int[] operationStatus) {
                if (OnDecrypt != null) {
                    KMIPServerDecryptEventArgs e = new KMIPServerDecryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Data = data;
                    e._IV = IV;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._BlockCipherMode = blockCipherMode;
                    e._TagLength = tagLength;
                    e._PaddingMethod = paddingMethod;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnDecrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Decrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// attributeValue[0] goes in and comes back, so the handler can report the value it
            /// deleted; the attribute name is input only.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireDeleteAttribute(long connectionId, string objectId, string attributeName, string[] attributeValue, int[] operationStatus) {
                if (OnDeleteAttribute != null) {
                    KMIPServerDeleteAttributeEventArgs e = new KMIPServerDeleteAttributeEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._AttributeName = attributeName;
                    e._AttributeValue = attributeValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnDeleteAttribute(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DeleteAttribute event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    attributeValue[0] = e._AttributeValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The derivation inputs, object ids, method, initialization vector and data, reach the
            /// handler as plain values; newKeyId[0] and operationStatus[0] are the slots that come
            /// back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireDeriveKey(long connectionId, int objectType, string objectIds, string derivationMethod, byte[] initializationVector, byte[] derivationData, string[] newKeyId, int[] operationStatus) {
                if (OnDeriveKey != null) {
                    KMIPServerDeriveKeyEventArgs e = new KMIPServerDeriveKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectType = objectType;
                    e._ObjectIds = objectIds;
                    e._DerivationMethod = derivationMethod;
                    e._InitializationVector = initializationVector;
                    e._DerivationData = derivationData;
                    e._NewKeyId = newKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnDeriveKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DeriveKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newKeyId[0] = e._NewKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Disconnect notification: the connection id is the only field and nothing returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireDisconnect(long connectionID) {
                if (OnDisconnect != null) {
                    KMIPServerDisconnectEventArgs e = new KMIPServerDisconnectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    try {
                        OnDisconnect(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// Unlike FireDecrypt, IV is a slot here: IV[0] goes in and comes back, so when
            /// randomIV is set a handler can supply the vector it used. Correlation value and
            /// status return too.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireEncrypt(long connectionId, string objectId, byte[] data, bool initIndicator, bool finalIndicator, string blockCipherMode, int tagLength, string paddingMethod, bool randomIV, string[] IV, string[] correlationValue, int[] operationStatus) {
                if (OnEncrypt != null) {
                    KMIPServerEncryptEventArgs e = new KMIPServerEncryptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Data = data;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._BlockCipherMode = blockCipherMode;
                    e._TagLength = tagLength;
                    e._PaddingMethod = paddingMethod;
                    e._RandomIV = randomIV;
                    e._IV = IV[0];
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnEncrypt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Encrypt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // IV is written back first, then correlation value and status, all from the
                    // same args object.
                    IV[0] = e._IV;
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Carries full error details, connection id, code, fatal and remote flags and
            /// description, to OnError. Nothing is copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
                if (OnError != null) {
                    KMIPServerErrorEventArgs e = new KMIPServerErrorEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ErrorCode = errorCode;
                    e._Fatal = fatal;
                    e._Remote = remote;
                    e._Description = description;
                    try {
                        OnError(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                        // Unlike the other FireXxx methods, a handler exception here is only
                        // recorded with SetError; OnError is not raised a second time, which would
                        // call the same failing handler again.
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// All inputs are strings, including the data and parameters; signedData[0] is the only
            /// slot, copied in and back, so the handler returns its signature through it.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
                if (OnExternalSign != null) {
                    KMIPServerExternalSignEventArgs e = new KMIPServerExternalSignEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._OperationId = operationId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._Pars = pars;
                    e._Data = data;
                    e._SignedData = signedData[0];
                    try {
                        OnExternalSign(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    signedData[0] = e._SignedData;
                }
            }

            /// <summary>
            /// The public key id is input only; certId[0] and operationStatus[0] come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireGenerate(long connectionId, string publicKeyId, string[] certId, int[] operationStatus) {
                if (OnGenerate != null) {
                    KMIPServerGenerateEventArgs e = new KMIPServerGenerateEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._PublicKeyId = publicKeyId;
                    e._CertId = certId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnGenerate(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Generate event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    certId[0] = e._CertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Algorithm, length and group are plain inputs here, fixed by the time this runs;
            /// keyId[0] and the status are the slots the handler fills.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireGenerateKey(long connectionId, string keyAlgorithm, int keyLength, string group, string[] keyId, int[] operationStatus) {
                if (OnGenerateKey != null) {
                    KMIPServerGenerateKeyEventArgs e = new KMIPServerGenerateKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._KeyAlgorithm = keyAlgorithm;
                    e._KeyLength = keyLength;
                    e._Group = group;
                    e._KeyId = keyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnGenerateKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the GenerateKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    keyId[0] = e._KeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Algorithm, length, scheme, scheme parameters and group are inputs; the private and
            /// public key id slots and the status come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireGenerateKeyPair(long connectionId, string keyAlgorithm, int keyLength, string scheme, string schemeParams, string group, string[] privateKeyId, string[] publicKeyId, int[] operationStatus) {
                if (OnGenerateKeyPair != null) {
                    KMIPServerGenerateKeyPairEventArgs e = new KMIPServerGenerateKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._KeyAlgorithm = keyAlgorithm;
                    e._KeyLength = keyLength;
                    e._Scheme = scheme;
                    e._SchemeParams = schemeParams;
                    e._Group = group;
                    e._PrivateKeyId = privateKeyId[0];
                    e._PublicKeyId = publicKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnGenerateKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the GenerateKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    privateKeyId[0] = e._PrivateKeyId;
                    publicKeyId[0] = e._PublicKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// usageLimitsCount is a plain int input here, while FireCheck passes a long slot; only
            /// the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireGetUsageAllocation(long connectionId, string objectId, int usageLimitsCount, int[] operationStatus) {
                if (OnGetUsageAllocation != null) {
                    KMIPServerGetUsageAllocationEventArgs e = new KMIPServerGetUsageAllocationEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._UsageLimitsCount = usageLimitsCount;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnGetUsageAllocation(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the GetUsageAllocation event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Streaming hash step: algorithm, data and the init and final flags are inputs, and
            /// correlation value and status are returned.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireHash(long connectionId, string objectId, string hashAlgorithm, byte[] data, bool initIndicator, bool finalIndicator, string[] correlationValue, int[] operationStatus) {
                if (OnHash != null) {
                    KMIPServerHashEventArgs e = new KMIPServerHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._Data = data;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Hash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Notification with only a connection id; nothing returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireHeadersPrepared(long connectionID) {
                if (OnHeadersPrepared != null) {
                    KMIPServerHeadersPreparedEventArgs e = new KMIPServerHeadersPreparedEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    try {
                        OnHeadersPrepared(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// KMIP-level authentication, separate from FireAuthAttempt: user name and password are
            /// inputs and accept[0] carries the decision in and out.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireKMIPAuthAttempt(long connectionId, string username, string password, bool[] accept) {
                if (OnKMIPAuthAttempt != null) {
                    KMIPServerKMIPAuthAttemptEventArgs e = new KMIPServerKMIPAuthAttemptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Username = username;
                    e._Password = password;
                    e._Accept = accept[0];
                    try {
                        OnKMIPAuthAttempt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the KMIPAuthAttempt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    accept[0] = e._Accept;
                }
            }

            /// <summary>
            /// offsetItems and maximumItems are plain inputs beside the filters; objectIds[0], a
            /// single string, and locatedItems[0], an int, come back with the status.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireList(long connectionId, int objectType, int objectStatus, bool onlyFreshObjects, int offsetItems, int maximumItems, string[] objectIds, int[] locatedItems, int[] operationStatus) {
                if (OnList != null) {
                    KMIPServerListEventArgs e = new KMIPServerListEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectType = objectType;
                    e._ObjectStatus = objectStatus;
                    e._OnlyFreshObjects = onlyFreshObjects;
                    e._OffsetItems = offsetItems;
                    e._MaximumItems = maximumItems;
                    e._ObjectIds = objectIds[0];
                    e._LocatedItems = locatedItems[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnList(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the List event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    objectIds[0] = e._ObjectIds;
                    // The id string and the located count are written back independently, so
                    // nothing here checks that they agree.
                    locatedItems[0] = e._LocatedItems;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// attributeNames[0] is one string slot, copied in and back, so the handler returns all
            /// names in a single value.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireListAttributes(long connectionId, string objectId, string[] attributeNames, int[] operationStatus) {
                if (OnListAttributes != null) {
                    KMIPServerListAttributesEventArgs e = new KMIPServerListAttributesEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._AttributeNames = attributeNames[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnListAttributes(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ListAttributes event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    attributeNames[0] = e._AttributeNames;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Carries no connection id; event id and parameter are inputs and nothing returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireNotification(string eventID, string eventParam) {
                if (OnNotification != null) {
                    KMIPServerNotificationEventArgs e = new KMIPServerNotificationEventArgs();
                    e.Charset = obj.GetName();
                    e._EventID = eventID;
                    e._EventParam = eventParam;
                    try {
                        OnNotification(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// Same slots as FireAfterObtainLease: leaseTime[0], lastChangeDate[0] and
            /// operationStatus[0] are copied in and back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireObtainLease(long connectionId, string objectId, int[] leaseTime, string[] lastChangeDate, int[] operationStatus) {
                if (OnObtainLease != null) {
                    KMIPServerObtainLeaseEventArgs e = new KMIPServerObtainLeaseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._LeaseTime = leaseTime[0];
                    e._LastChangeDate = lastChangeDate[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnObtainLease(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ObtainLease event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    leaseTime[0] = e._LeaseTime;
                    lastChangeDate[0] = e._LastChangeDate;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// reject[0] carries the decision with the opposite sense to the accept slots: a
            /// handler that sets Reject returns true here. The operation name and user name are
            /// inputs.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireOperationAttempt(long connectionId, string operation, string username, bool[] reject) {
                if (OnOperationAttempt != null) {
                    KMIPServerOperationAttemptEventArgs e = new KMIPServerOperationAttemptEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Operation = operation;
                    e._Username = username;
                    e._Reject = reject[0];
                    try {
                        OnOperationAttempt(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the OperationAttempt event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // With no handler attached this line does not run, so reject[0] keeps the
                    // caller's value.
                    reject[0] = e._Reject;
                }
            }

            /// <summary>
            /// The async correlation value is input only; the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FirePoll(long connectionId, string asyncCorrelationValue, int[] operationStatus) {
                if (OnPoll != null) {
                    KMIPServerPollEventArgs e = new KMIPServerPollEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._AsyncCorrelationValue = asyncCorrelationValue;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnPoll(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Poll event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// attributeValue[0] goes in and comes back, so the handler supplies the value read;
            /// the attribute name is input only.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireReadAttribute(long connectionId, string objectId, string attributeName, string[] attributeValue, int[] operationStatus) {
                if (OnReadAttribute != null) {
                    KMIPServerReadAttributeEventArgs e = new KMIPServerReadAttributeEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._AttributeName = attributeName;
                    e._AttributeValue = attributeValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnReadAttribute(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReadAttribute event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    attributeValue[0] = e._AttributeValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// objectType[0] is a slot here, copied in and back, so the handler reports the
            /// object's type; in FireAfterReadObject it is input only.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireReadObject(long connectionId, string objectId, int[] objectType, int[] operationStatus) {
                if (OnReadObject != null) {
                    KMIPServerReadObjectEventArgs e = new KMIPServerReadObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._ObjectType = objectType[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnReadObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReadObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    objectType[0] = e._ObjectType;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Old certificate id, offset and group are inputs; newCertId[0] and operationStatus[0]
            /// come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireReCertify(long connectionId, string oldCertId, int offset, string group, string[] newCertId, int[] operationStatus) {
                if (OnReCertify != null) {
                    KMIPServerReCertifyEventArgs e = new KMIPServerReCertifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldCertId = oldCertId;
                    e._Offset = offset;
                    e._Group = group;
                    e._NewCertId = newCertId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnReCertify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReCertify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newCertId[0] = e._NewCertId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Recovery request: only operationStatus returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRecoverObject(long connectionId, string objectId, int[] operationStatus) {
                if (OnRecoverObject != null) {
                    KMIPServerRecoverObjectEventArgs e = new KMIPServerRecoverObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRecoverObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RecoverObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Same shape as FireReCertify for a key: old key id, offset and group are inputs,
            /// newKeyId[0] and the status come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireReKey(long connectionId, string oldKeyId, int offset, string group, string[] newKeyId, int[] operationStatus) {
                if (OnReKey != null) {
                    KMIPServerReKeyEventArgs e = new KMIPServerReKeyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldKeyId = oldKeyId;
                    e._Offset = offset;
                    e._Group = group;
                    e._NewKeyId = newKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnReKey(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReKey event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newKeyId[0] = e._NewKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Old private key id, offset and group are inputs; both new key id slots and the
            /// status come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRekeyKeyPair(long connectionId, string oldPrivateKeyId, int offset, string group, string[] newPrivateKeyId, string[] newPublicKeyId, int[] operationStatus) {
                if (OnRekeyKeyPair != null) {
                    KMIPServerRekeyKeyPairEventArgs e = new KMIPServerRekeyKeyPairEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._OldPrivateKeyId = oldPrivateKeyId;
                    e._Offset = offset;
                    e._Group = group;
                    e._NewPrivateKeyId = newPrivateKeyId[0];
                    e._NewPublicKeyId = newPublicKeyId[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRekeyKeyPair(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RekeyKeyPair event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    newPrivateKeyId[0] = e._NewPrivateKeyId;
                    newPublicKeyId[0] = e._NewPublicKeyId;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Removal request: only the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRemoveObject(long connectionId, string objectId, int[] operationStatus) {
                if (OnRemoveObject != null) {
                    KMIPServerRemoveObjectEventArgs e = new KMIPServerRemoveObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRemoveObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RemoveObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Passes the raw request bytes to the handler; nothing is copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRequest(long connectionId, byte[] requestData) {
                if (OnRequest != null) {
                    KMIPServerRequestEventArgs e = new KMIPServerRequestEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._RequestData = requestData;
                    try {
                        OnRequest(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Request event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// Passes the raw response bytes to the handler; nothing is copied back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireResponse(long connectionId, byte[] responseData) {
                if (OnResponse != null) {
                    KMIPServerResponseEventArgs e = new KMIPServerResponseEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ResponseData = responseData;
                    try {
                        OnResponse(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Response event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// Reason code and reason message are inputs; only the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRevokeObject(long connectionId, string objectId, int reasonCode, string reasonMessage, int[] operationStatus) {
                if (OnRevokeObject != null) {
                    KMIPServerRevokeObjectEventArgs e = new KMIPServerRevokeObjectEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._ReasonCode = reasonCode;
                    e._ReasonMessage = reasonMessage;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRevokeObject(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RevokeObject event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The requested length is input only, and operationStatus[0] is the only value copied
            /// back to the caller.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRNGGenerate(long connectionId, int dataLength, int[] operationStatus) {
                if (OnRNGGenerate != null) {
                    KMIPServerRNGGenerateEventArgs e = new KMIPServerRNGGenerateEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._DataLength = dataLength;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRNGGenerate(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RNGGenerate event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// The seed bytes are input; bytesUsed[0] and operationStatus[0] are copied in and
            /// back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireRNGSeed(long connectionId, byte[] data, int[] bytesUsed, int[] operationStatus) {
                if (OnRNGSeed != null) {
                    KMIPServerRNGSeedEventArgs e = new KMIPServerRNGSeedEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._Data = data;
                    e._BytesUsed = bytesUsed[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnRNGSeed(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RNGSeed event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    bytesUsed[0] = e._BytesUsed;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// attributeValue is a plain input here, unlike the read and delete attribute events
            /// where it is a slot; only the status returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireSetAttribute(long connectionId, string objectId, string attributeName, string attributeValue, int[] operationStatus) {
                if (OnSetAttribute != null) {
                    KMIPServerSetAttributeEventArgs e = new KMIPServerSetAttributeEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._AttributeName = attributeName;
                    e._AttributeValue = attributeValue;
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnSetAttribute(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SetAttribute event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Algorithm, hash algorithm, input-is-hash flag, data and the init and final flags are
            /// inputs; correlation value and status are returned.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireSign(long connectionId, string objectId, string algorithm, string hashAlgorithm, bool inputIsHash, byte[] data, bool initIndicator, bool finalIndicator, string[] correlationValue, int[] operationStatus) {
                if (OnSign != null) {
                    KMIPServerSignEventArgs e = new KMIPServerSignEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._Algorithm = algorithm;
                    e._HashAlgorithm = hashAlgorithm;
                    e._InputIsHash = inputIsHash;
                    e._Data = data;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnSign(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Sign event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// accept[0] carries the certificate decision in and out; the connection id is the only
            /// other field.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTLSCertValidate(long connectionID, bool[] accept) {
                if (OnTLSCertValidate != null) {
                    KMIPServerTLSCertValidateEventArgs e = new KMIPServerTLSCertValidateEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._Accept = accept[0];
                    try {
                        OnTLSCertValidate(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    accept[0] = e._Accept;
                }
            }

            /// <summary>
            /// Notification only; nothing returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTLSEstablished(long connectionID) {
                if (OnTLSEstablished != null) {
                    KMIPServerTLSEstablishedEventArgs e = new KMIPServerTLSEstablishedEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    try {
                        OnTLSEstablished(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// abort[0] goes in and comes back; the requested server name is input only.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
                if (OnTLSHandshake != null) {
                    KMIPServerTLSHandshakeEventArgs e = new KMIPServerTLSHandshakeEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._ServerName = serverName;
                    e._Abort = abort[0];
                    try {
                        OnTLSHandshake(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    abort[0] = e._Abort;
                }
            }

            /// <summary>
            /// identity is input; PSK[0] and ciphersuite[0] are both slots, so the handler supplies
            /// the key and may set the suite.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
                if (OnTLSPSK != null) {
                    KMIPServerTLSPSKEventArgs e = new KMIPServerTLSPSKEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    e._Identity = identity;
                    e._PSK = PSK[0];
                    e._Ciphersuite = ciphersuite[0];
                    try {
                        OnTLSPSK(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    // Both slots are overwritten from the args, so a handler that sets only PSK
                    // returns the ciphersuite it received.
                    PSK[0] = e._PSK;
                    ciphersuite[0] = e._Ciphersuite;
                }
            }

            /// <summary>
            /// Notification only; nothing returns.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireTLSShutdown(long connectionID) {
                if (OnTLSShutdown != null) {
                    KMIPServerTLSShutdownEventArgs e = new KMIPServerTLSShutdownEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionID = connectionID;
                    try {
                        OnTLSShutdown(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                }
            }

            /// <summary>
            /// objectIds is one plain string input; validity[0] and operationStatus[0] come back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireValidateChain(long connectionId, string objectIds, int[] validity, int[] operationStatus) {
                if (OnValidateChain != null) {
                    KMIPServerValidateChainEventArgs e = new KMIPServerValidateChainEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectIds = objectIds;
                    e._Validity = validity[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnValidateChain(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ValidateChain event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    validity[0] = e._Validity;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Hash algorithm, flags, data and signature bytes are inputs; validationResult[0],
            /// correlationValue[0] and operationStatus[0] are copied in and back.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireVerify(long connectionId, string objectId, string hashAlgorithm, bool inputIsHash, byte[] data, byte[] signatureData, bool initIndicator, bool finalIndicator, int[] validationResult, string[] correlationValue, int[] operationStatus) {
                if (OnVerify != null) {
                    KMIPServerVerifyEventArgs e = new KMIPServerVerifyEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._InputIsHash = inputIsHash;
                    e._Data = data;
                    e._SignatureData = signatureData;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._ValidationResult = validationResult[0];
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnVerify(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Verify event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    validationResult[0] = e._ValidationResult;
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

            /// <summary>
            /// Like FireVerify but with hash bytes and an isValid bool slot in place of the int
            /// result slot.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public void FireVerifyHash(long connectionId, string objectId, string hashAlgorithm, byte[] data, byte[] hash, bool initIndicator, bool finalIndicator, bool[] isValid, string[] correlationValue, int[] operationStatus) {
                if (OnVerifyHash != null) {
                    KMIPServerVerifyHashEventArgs e = new KMIPServerVerifyHashEventArgs();
                    e.Charset = obj.GetName();
                    e._ConnectionId = connectionId;
                    e._ObjectId = objectId;
                    e._HashAlgorithm = hashAlgorithm;
                    e._Data = data;
                    e._Hash = hash;
                    e._InitIndicator = initIndicator;
                    e._FinalIndicator = finalIndicator;
                    e._IsValid = isValid[0];
                    e._CorrelationValue = correlationValue[0];
                    e._OperationStatus = operationStatus[0];
                    try {
                        OnVerifyHash(this, e);
                    } catch (Exception ex) {
                        SecureBlackboxErrorBase ex2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the VerifyHash event handler: " + ex.Message);
                        if (OnError != null) {
                            KMIPServerErrorEventArgs error = new KMIPServerErrorEventArgs();
                            error._ErrorCode = ex2.GetErrorCode();
                            error._Description = ex2.GetDescription();
                            OnError(this, error);
                        }
                        obj.SetError(ex2);
                    }
                    isValid[0] = e._IsValid;
                    correlationValue[0] = e._CorrelationValue;
                    operationStatus[0] = e._OperationStatus;
                }
            }

      /// <summary>
      /// Each read builds a new Certificate wrapper around the entry the component returns, so two
      /// reads give two different wrapper objects; a null entry reads as null. A null value is
      /// passed through as null, otherwise the wrapper's Unwrap() result is written.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Category("KMIPServer")]
      [Description("The default CA certificate.")]
      public Certificate CACertificate {
         get {
                        try {
                            CertificateEntry zb3 = obj.ReadCaCertificate();
                            // A null entry from the component is not wrapped, so callers must
                            // handle null before using the certificate.
                            return (zb3 != null) ? new Certificate(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
         // Writes go through WriteCaCertificate, the same slot that the getter reads with
         // ReadCaCertificate.
         set {
                        try {
                obj.WriteCaCertificate((value != null) ? value.Unwrap() : null);
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Found by the designer through the ShouldSerialize naming pattern, so it may stay private.
      /// It goes through the getter, which allocates a wrapper and can throw
      /// SecureBlackboxKMIPServerException.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeCACertificate() {
         return !(CACertificate == null);
      }

      /// <summary>
      /// Backed by ReadClientCertificate and WriteClientCertificate; like CACertificate, every read
      /// returns a fresh wrapper, or null.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Description("Contains the certificate that has just been generated or added.")]
      public Certificate Certificate {
         get {
                        try {
                            CertificateEntry zb3 = obj.ReadClientCertificate();
                            return (zb3 != null) ? new Certificate(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
         set {
                        try {
                obj.WriteClientCertificate((value != null) ? value.Unwrap() : null);
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// this. names the property explicitly, since a type called Certificate is also in scope; the
      /// check runs the getter like the other ShouldSerialize methods.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeCertificate() {
         return !(this.Certificate == null);
      }

      /// <summary>
      /// Read-only, with no setter: each read wraps what ReadCryptoProvider returns in a new
      /// ExternalCrypto, or returns null.
      /// </summary>
      [Browsable(true)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      [Category("KMIPServer")]
      [Description("Provides access to external signing and DC parameters.")]
      public ExternalCrypto ExternalCrypto {
         get {
                        try {
                            ExternalCryptoSettings zb3 = obj.ReadCryptoProvider();
                            return (zb3 != null) ? new ExternalCrypto(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Always false, so the designer never persists this object.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeExternalCrypto() {
         return false;
      }

      /// <summary>
      /// Backed by ReadClientKey and WriteClientKey, wrapping the component's key in a new
      /// CryptoKey on every read.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Description("Contains the key that has just been generated or added.")]
      public CryptoKey Key {
         get {
                        try {
                            CryptoKey2 zb3 = obj.ReadClientKey();
                            return (zb3 != null) ? new CryptoKey(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
         set {
                        try {
                obj.WriteClientKey((value != null) ? value.Unwrap() : null);
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Persists the key only when the getter returns non-null.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeKey() {
         return !(Key == null);
      }

      /// <summary>
      /// Read-only: each read wraps ReadPinnedClient's result in a new TLSConnectionInfo, or
      /// returns null.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(false)]
      [ReadOnly(true)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Description("Populates the pinned client details.")]
      public TLSConnectionInfo PinnedClient {
         get {
                        try {
                            ConnectionInfoCore zb3 = obj.ReadPinnedClient();
                            return (zb3 != null) ? new TLSConnectionInfo(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Always false, so the pinned client details are never persisted by the designer.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializePinnedClient() {
         return false;
      }

      /// <summary>
      /// Failures here are rethrown as SecureBlackboxException, not
      /// SecureBlackboxKMIPServerException. Each read builds a new CertificateList around
      /// ReadPinnedCertificates' result.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
      [Description("Contains the certificate chain of the pinned client.")]
      public CertificateList PinnedClientChain {
         get {
                        try {
                            CertificateList2 zb3 = obj.ReadPinnedCertificates();
                            return (zb3 != null) ? new CertificateList(zb3, true, 0) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                        }

         }
      }

      /// <summary>
      /// Read-only: wraps ReadServerOptions' result in a new SocketSettings on each read.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(true)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      [Description("Manages network connection settings.")]
      public SocketSettings SocketSettings {
         get {
                        try {
                            SocketSettingsStore zb3 = obj.ReadServerOptions();
                            return (zb3 != null) ? new SocketSettings(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Always false, so designer serialization skips it.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeSocketSettings() {
         return false;
      }

      /// <summary>
      /// Backed by ReadTrustedStore and WriteTrustedStore, and rethrows as SecureBlackboxException.
      /// The getter passes false as the list's second constructor argument, where PinnedClientChain
      /// passes true.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [Description("The server's TLS certificates.")]
      public CertificateList TLSServerChain {
         get {
                        try {
                            CertificateList2 zb3 = obj.ReadTrustedStore();
                            return (zb3 != null) ? new CertificateList(zb3, false, 0) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                        }

         }
         set {
                        try {
                // The list's underlying object is cast to CertificateList2; a list holding another
                // type throws InvalidCastException, which the catch below does not handle because
                // it only takes SecureBlackboxErrorBase.
                obj.WriteTrustedStore((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                        }

         }
      }

      /// <summary>
      /// Read-only: wraps ReadTlsSettings' result in a new TLSSettings on each read.
      /// </summary>
      [Browsable(true)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [ReadOnly(true)]
      [Category("KMIPServer")]
      [Description("Manages TLS layer settings.")]
      public TLSSettings TLSSettings {
         get {
                        try {
                            TlsSettingsData zb3 = obj.ReadTlsSettings();
                            return (zb3 != null) ? new TLSSettings(zb3) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxKMIPServerException(e);
                        }

         }
      }

      /// <summary>
      /// Always false, so designer serialization skips it.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Never)]
      private bool ShouldSerializeTLSSettings() {
         return false;
      }

      /// <summary>
      /// Backed by ReadActiveUsers and WriteActiveUsers, rethrowing as SecureBlackboxException;
      /// each read wraps the collection in a new UserAccountList.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
      [Category("KMIPServer")]
      [Description("A database of registered users.")]
      public UserAccountList Users {
         get {
                        try {
                            UserCollection zb3 = obj.ReadActiveUsers();
                            return (zb3 != null) ? new UserAccountList(zb3, false, 0) : null;
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                        }

         }
         set {
                        try {
                // As with TLSServerChain, the underlying object is cast, here to UserCollection,
                // and an InvalidCastException passes the catch.
                obj.WriteActiveUsers((value != null) ? (UserCollection)value.GetUnderlyingObject() : null);
                        } catch (SecureBlackboxErrorBase e) {
                    throw new SecureBlackboxException(e);
                        }

         }
      }

      /// <summary>
      /// Read-only flag from CheckActive; it is hidden from designers and not serialized.
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [DefaultValue(false)]
      [Category("KMIPServer")]
      [Description("Indicates if the KMIP server is active and listening to incoming connections.")]
      [ReadOnly(true)]
      public bool Active {
         get {
            try {
               return obj.CheckActive();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadAllowKeepAlive and WriteAllowKeepAlive; the constructor writes true,
      /// matching DefaultValue(true).
      /// </summary>
      [DefaultValue(true)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Enables or disables keep-alive mode.")]
      public bool AllowKeepAlive {
         get {
            try {
               return obj.ReadAllowKeepAlive();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteAllowKeepAlive(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// The constructor writes "SecureBlackbox", matching the DefaultValue, so only a changed
      /// realm is persisted.
      /// </summary>
      [Category("KMIPServer")]
      [Browsable(true)]
      [Description("Specifies authentication realm for digest and NTLM authentication.")]
      [DefaultValue("SecureBlackbox")]
      public string AuthRealm {
         get {
            try {
               return obj.ReadAuthRealm();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteAuthRealm(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadAuthMethods and WriteAuthMethods; the value is an int passed through
      /// unchanged, 0 after construction.
      /// </summary>
      [DefaultValue(0)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Defines allowed HTTP authentication types.")]
      public int AuthTypes {
         get {
            try {
               return obj.ReadAuthMethods();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteAuthMethods(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Read-only counterpart to Port, read through ReadBoundPort rather than ReadListenPort;
      /// there is no setter.
      /// </summary>
      [DefaultValue(0)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Category("KMIPServer")]
      [Description("Indicates the bound listening port.")]
      [ReadOnly(true)]
      [Browsable(false)]
      public int BoundPort {
         get {
            try {
               return obj.ReadBoundPort();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Level 6 is written by the constructor; UseCompression, which starts false, is a separate
      /// property.
      /// </summary>
      [DefaultValue(6)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("The default compression level to use.")]
      public int CompressionLevel {
         get {
            try {
               return obj.ReadCompressionLevel();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteCompressionLevel(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Reads and writes the component through GetDirty and SetDirty; the constructor's
      /// SetDirty(false) gives it its false default.
      /// </summary>
      [DefaultValue(false)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Reserved.")]
      public bool FIPSMode {
         get {
            try {
               return obj.GetDirty();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.SetDirty(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Milliseconds, 20000 after construction, passed through ReadHandshakeTimeout and
      /// WriteHandshakeTimeout.
      /// </summary>
      [DefaultValue(20000)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Specifies the handshake timeout in milliseconds.")]
      public int HandshakeTimeout {
         get {
            try {
               return obj.ReadHandshakeTimeout();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteHandshakeTimeout(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// An empty string after construction; the value is passed through unchanged in both
      /// directions.
      /// </summary>
      [DefaultValue("")]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Specifies the host name of the KMIP server.")]
      public string Host {
         get {
            try {
               return obj.ReadHost();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteHost(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadListenPort and WriteListenPort, 5696 after construction; BoundPort is read
      /// separately.
      /// </summary>
      [DefaultValue(5696)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("A port to listen for connections on.")]
      public int Port {
         get {
            try {
               return obj.ReadListenPort();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteListenPort(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadReadOnlyFlag and WriteReadOnlyFlag. The constructor does not write it, so
      /// its starting value is whatever the component holds, and DefaultValue(false) only guides
      /// the designer.
      /// </summary>
      [DefaultValue(false)]
      [Category("KMIPServer")]
      [Browsable(false)]
      [Description("Controls whether the server works in read-only mode.")]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      public bool ReadOnly {
         get {
            try {
               return obj.ReadReadOnlyFlag();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteReadOnlyFlag(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Milliseconds, 360000 after construction, that is six minutes.
      /// </summary>
      [DefaultValue(360000)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Specifies the default session timeout value in milliseconds.")]
      public int SessionTimeout {
         get {
            try {
               return obj.ReadSessionTimeout();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteSessionTimeout(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadServerKeyName and WriteServerKeyName, which the constructor sets to an empty
      /// string.
      /// </summary>
      [DefaultValue("")]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("A path to the KMIP object database.")]
      public string StorageFileName {
         get {
            try {
               return obj.ReadServerKeyName();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteServerKeyName(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadUseChunkedTransfer and WriteUseChunkedTransfer; false after construction.
      /// </summary>
      [DefaultValue(false)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Enables chunked transfer.")]
      public bool UseChunkedTransfer {
         get {
            try {
               return obj.ReadUseChunkedTransfer();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteUseChunkedTransfer(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// False after construction; CompressionLevel is stored independently of this flag.
      /// </summary>
      [DefaultValue(false)]
      [Browsable(true)]
      [Category("KMIPServer")]
      [Description("Enables or disables server-side compression.")]
      public bool UseCompression {
         get {
            try {
               return obj.ReadUseCompression();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteUseCompression(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Backed by ReadUseHttp and WriteUseHttp. Like ReadOnly, it is not written by the
      /// constructor, and it is hidden from designers.
      /// </summary>
      [DefaultValue(false)]
      [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
      [Category("KMIPServer")]
      [Description("Specifies whether the server should use HTTP instead of KMIP-over-TCP/TLS.")]
      [Browsable(false)]
      public bool UseHTTP {
         get {
            try {
               return obj.ReadUseHttp();
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
         set {
            try {
               obj.WriteUseHttp(value);
            } catch (SecureBlackboxErrorBase e) {
               throw new SecureBlackboxKMIPServerException(e);
            }
         }
      }

      /// <summary>
      /// Synchronous form of CleanupAsync: both call obj.ReservedHook, but this one raises no
      /// completion event and ignores asyncMethodName.
      /// </summary>
      public void Cleanup() {
         // Validates once per instance: on success rtk_pass is set and later calls skip this; if
         // validation throws, rtk_pass stays false and the next call retries. rtk can still be
         // null here when no key was given and RuntimeLicense was never read or set.
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.ReservedHook();
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Runs ReservedHook on a task and reports through CleanupCompleted. The license check runs
      /// on the calling thread, so a license failure throws from this call rather than faulting the
      /// task.
      /// </summary>
      public System.Threading.Tasks.Task CleanupAsync() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         // The guard reads and then sets asyncMethodName; a pending StartAsync or StopAsync blocks
         // this call just as a pending CleanupAsync does.
         if (!string.IsNullOrEmpty(asyncMethodName))
            throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         // Set before the task is created, so a second call arriving before the task runs is
         // already refused.
         asyncMethodName = "CleanupAsync";
         // Only SecureBlackboxErrorBase is turned into an error on the completed args, or faults the
         // returned Task when no handler is attached. Any other exception ends up in the returned Task.
         return System.Threading.Tasks.Task.Factory.StartNew(() => {
             // Stays null on success, which is how the finally block tells success from failure.
             SecureBlackboxErrorBase error = null;
             try {
   obj.ReservedHook();
               return;
             }
             catch (SecureBlackboxErrorBase e) {
                error = e;
                // The throw runs before the finally block, so asyncMethodName is still cleared
                // when the task faults.
                if (CleanupCompleted == null) throw new SecureBlackboxKMIPServerException(e);
                return;
             }
             finally {
               // Cleared before CleanupCompleted runs, so a handler may start another async call
               // from inside the event.
               asyncMethodName = "";
               if (CleanupCompleted != null) {
                  KMIPServerAsyncCompletedEventArgs args = new KMIPServerAsyncCompletedEventArgs();
                  if (error != null) { args._ErrorCode = error.GetErrorCode(); args._Description = error.GetDescription(); }
                  // Raised on the task's thread; an exception from the handler faults the returned
                  // task.
                  CleanupCompleted(this, args);
               }
             }
         });
      }

      /// <summary>
      /// Forwards the setting string to obj.HandleConfig and returns its reply, with one exception
      /// handled here.
      /// </summary>
      public string Config(string configurationString) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
            // Exact, case-sensitive match: "NodeID" is answered from NodeInfo.NodeIdentity and
            // never reaches the component, while "nodeid" is forwarded.
            if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
         try {
            return obj.HandleConfig(configurationString);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Passes the action id and parameter string through to obj.DoAction and returns its string
      /// reply unchanged.
      /// </summary>
      public string DoAction(string actionID, string actionParams) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            return obj.DoAction(actionID, actionParams);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Forwards the connection id and the forced flag to obj.DropClient; the meaning of forced is
      /// left to the component.
      /// </summary>
      public void DropClient(long connectionId, bool forced) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.DropClient(connectionId, forced);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Returns nothing to the caller; it only forwards the connection id to obj.GetClientCert.
      /// </summary>
      public void GetClientCert(long connectionID) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.GetClientCert(connectionID);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Returns nothing to the caller; it only forwards the connection id to obj.GetClientKey.
      /// </summary>
      public void GetClientKey(long connectionID) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.GetClientKey(connectionID);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Returns the component's value for the named request header on that connection.
      /// </summary>
      public string GetRequestHeader(long connectionId, string headerName) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            return obj.GetRequestHeader(connectionId, headerName);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Returns the component's value for the named response header on that connection.
      /// </summary>
      public string GetResponseHeader(long connectionId, string headerName) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            return obj.GetResponseHeader(connectionId, headerName);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Returns the component's client list as one string; any parsing is up to the caller.
      /// </summary>
      public string ListClients() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            return obj.ListClients();
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Forwards the connection id to obj.PinClient; the PinnedClient and PinnedClientChain
      /// properties read pinned data from the component.
      /// </summary>
      public void PinClient(long connectionId) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.PinClient(connectionId);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Passes raw request bytes for a connection to the component and returns the bytes it
      /// produces.
      /// </summary>
      public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            return obj.ProcessGenericRequest(connectionId, requestBytes);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Delegates to obj.Reset; rtk, rtk_pass and asyncMethodName, which live in this wrapper, are
      /// not touched.
      /// </summary>
      public void Reset() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.Reset();
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Forwards the connection id and byte array unchanged to obj.SetClientBytes.
      /// </summary>
      public void SetClientBytes(long connectionID, byte[] value) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.SetClientBytes(connectionID, value);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Forwards only the connection id to obj.SetClientCert.
      /// </summary>
      public void SetClientCert(long connectionID) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.SetClientCert(connectionID);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Forwards only the connection id to obj.SetClientKey.
      /// </summary>
      public void SetClientKey(long connectionID) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.SetClientKey(connectionID);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Sets a response header for a connection through the component.
      /// </summary>
      public void SetResponseHeader(long connectionId, string headerName, string value) {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.SetResponseHeader(connectionId, headerName, value);
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Synchronous start: it blocks until obj.Start returns and does not consult asyncMethodName,
      /// so it is not refused while StartAsync is pending.
      /// </summary>
      public void Start() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.Start();
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Asynchronous form of Start; the same error routing as CleanupAsync applies, driven by
      /// whether StartCompleted has a handler.
      /// </summary>
      public System.Threading.Tasks.Task StartAsync() {
         // License failures throw here on the calling thread, before any task exists.
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         // Refused while any async method on this instance is pending, not only another
         // StartAsync.
         if (!string.IsNullOrEmpty(asyncMethodName))
            throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         // Claimed before the task starts, so StopAsync and CleanupAsync are refused until this
         // task's finally block runs.
         asyncMethodName = "StartAsync";
         return System.Threading.Tasks.Task.Factory.StartNew(() => {
             SecureBlackboxErrorBase error = null;
             try {
   // Runs on the task's thread, so FireXxx calls made during start-up may reach handlers on that
   // thread.
   obj.Start();
               return;
             }
             catch (SecureBlackboxErrorBase e) {
                error = e;
                // Without a StartCompleted handler, the failure faults the returned task, wrapped
                // as SecureBlackboxKMIPServerException.
                if (StartCompleted == null) throw new SecureBlackboxKMIPServerException(e);
                return;
             }
             finally {
               // Cleared before StartCompleted is raised, so the handler can call another async
               // method.
               asyncMethodName = "";
               if (StartCompleted != null) {
                  KMIPServerAsyncCompletedEventArgs args = new KMIPServerAsyncCompletedEventArgs();
                  if (error != null) { args._ErrorCode = error.GetErrorCode(); args._Description = error.GetDescription(); }
                  // The handler runs on the task's thread; an exception it throws faults the
                  // returned task.
                  StartCompleted(this, args);
               }
             }
         });
      }

      /// <summary>
      /// Synchronous stop; like Start, it does not consult asyncMethodName.
      /// </summary>
      public void Stop() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         try {
            obj.Stop();
         } catch (SecureBlackboxErrorBase e) {
            throw new SecureBlackboxKMIPServerException(e);
         }
      }

      /// <summary>
      /// Asynchronous form of Stop, following the same order as StartAsync: license check, guard,
      /// claim, task, then StopCompleted.
      /// </summary>
      public System.Threading.Tasks.Task StopAsync() {
         if (!rtk_pass) {RuntimeKeyStore.ValidateRuntimeLicense(212, typeof(KMIPServer), rtk); rtk_pass = true;}
         // Refused while any async method on this instance is pending.
         if (!string.IsNullOrEmpty(asyncMethodName))
            throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

         asyncMethodName = "StopAsync";
         return System.Threading.Tasks.Task.Factory.StartNew(() => {
             SecureBlackboxErrorBase error = null;
             try {
   obj.Stop();
               return;
             }
             catch (SecureBlackboxErrorBase e) {
                error = e;
                // Without a StopCompleted handler, the failure faults the returned task instead of
                // being reported through event args.
                if (StopCompleted == null) throw new SecureBlackboxKMIPServerException(e);
                return;
             }
             finally {
               // Cleared before StopCompleted is raised, so a handler can call StartAsync again.
               asyncMethodName = "";
               if (StopCompleted != null) {
                  KMIPServerAsyncCompletedEventArgs args = new KMIPServerAsyncCompletedEventArgs();
                  if (error != null) { args._ErrorCode = error.GetErrorCode(); args._Description = error.GetDescription(); }
                  StopCompleted(this, args);
               }
             }
         });
      }
    }
}
