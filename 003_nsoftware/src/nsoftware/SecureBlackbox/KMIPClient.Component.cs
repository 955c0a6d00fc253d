/*
 * Exposes a KMIP client component as a wrapper around an inner KMIPClient2 instance, obj. Each
 * public method, property and event forwards to obj, and failures of type SecureBlackboxErrorBase
 * are rethrown as this library's exception types. The operation methods first run a runtime
 * license check, which stays passed once rtk_pass is set by the constructor or by a first
 * successful call. Most operations have an Async twin that runs on a task, allows only one async
 * call per instance through the shared asyncMethodName field, and reports through a matching
 * Completed event. The Fire methods raise the user events and route exceptions from handlers to
 * OnError and obj.SetError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using Core;

namespace nsoftware.SecureBlackbox {
	#region KMIPClient Class
	/// <summary>
	/// Implements IDisposable so that obj, and lob when it is set, are released through Dispose.
	/// The two event interfaces are implemented by members of this class. The class holds no state
	/// of its own apart from the license fields, the async busy flag and the inner object, so
	/// almost every behaviour shown here is forwarding plus error translation.
	/// </summary>
	public class KMIPClient : ITlsMessageEvents, ISupercoreEvents, IDisposable {
	
		#region Public Methods
		
		/// <summary>
		/// The license check runs only until it first succeeds. If CheckRuntimeLicense throws,
		/// rtk_pass stays false and the next call checks again. Every method in this region opens
		/// with the same prefix. A SecureBlackboxErrorBase from obj.Activate becomes
		/// SecureBlackboxKMIPClientException, and other exception types pass through unchanged.
		/// </summary>
		public void Activate(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				// The key used is the rtk field. It stays null when neither the constructor
				// argument nor the RuntimeLicense property supplied one.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Activate(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Runs the same operation as Activate on a pool task. The license check runs on the
		/// calling thread before the busy test. A licensing failure therefore throws straight to
		/// the caller, leaves asyncMethodName untouched and starts no task.
		/// </summary>
		public Task ActivateAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			// asyncMethodName is one field shared by every Async method of this instance, so a
			// running operation blocks all others, not only its own kind. For example, if
			// ReadAsync is still running, a call to EncryptAsync throws InvalidOperationException
			// naming 'ReadAsync'. The synchronous methods never look at this flag.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			// The flag is set on the calling thread before the task is queued. A second call made
			// right after this one returns therefore already sees the busy state, even if the
			// worker has not started yet.
			asyncMethodName = "ActivateAsync";
			// The worker catches only SecureBlackboxErrorBase. Such a failure is reported through
			// ActivateCompleted's ErrorCode and Description, and the returned Task still completes
			// successfully; with no handler attached it faults the Task. Any other exception faults
			// the Task, and finally still clears the busy flag.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Activate(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ActivateCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					// The flag is cleared before the Completed event is raised. A handler can
					// therefore start another Async call from inside the event without hitting the
					// busy check.
					asyncMethodName = "";
					// With no subscriber, an error caught above has been rethrown and faults the
					// Task.
					if (ActivateCompleted != null) {
						// The args object is created only when a handler is attached. On success
						// ErrorCode and Description keep whatever defaults the args class gives
						// them. A handler that throws here faults the Task, because the call sits
						// in the finally block.
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						ActivateCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>Adds an item to the database using Import operation.</summary>
		public string Add(bool addPrivateKey, string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				// This is the same one-time license gate. A successful check here also unlocks
				// every other method on this instance, because rtk_pass is a single instance
				// field.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// The result is the string that obj.Add2 produces. addPrivateKey, group and
				// activate pass straight through, and nothing here checks them for null or empty
				// values.
				return obj.Add2(addPrivateKey, group, activate);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Returns Task&lt;string&gt; from StartNew over a delegate that returns retval. On success
		/// the task result is exactly what obj.Add2 returned on the worker thread.
		/// </summary>
		public Task<string> AddAsync(bool addPrivateKey, string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "AddAsync";
			// On a caught SecureBlackboxErrorBase, retval stays null and the Task result is null.
			// The error shows in AddCompleted, or faults the Task when no handler is attached.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				// C# requires retval to be definitely assigned before the final return. The null
				// starting value is also what the caller receives when a failure is caught and
				// AddCompleted is attached.
				string retval = null;
				try {
					retval = obj.Add2(addPrivateKey, group, activate);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (AddCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (AddCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// AddCompleted's args carry no copy of the returned identifier. The value
						// reaches the caller only through the Task result, so an event-only caller
						// cannot read it from the event.
						AddCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>Adds a secret key to the database using Import operation.</summary>
		public string AddKey(string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// group and activate are forwarded to obj.AddKey. Unlike Add, there is no
				// addPrivateKey choice, and the returned string comes back as is.
				return obj.AddKey(group, activate);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// This is the Async form of AddKey. The busy check, flag handling and error routing match
		/// AddAsync, and only the inner call and the event differ.
		/// </summary>
		public Task<string> AddKeyAsync(string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "AddKeyAsync";
			// Same single-flight pattern as AddAsync. A caught error yields a null result, and the
			// details appear in AddKeyCompleted; with no handler attached it faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				string retval = null;
				try {
					retval = obj.AddKey(group, activate);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (AddKeyCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (AddKeyCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// As with AddCompleted, the event args hold no copy of the new key's
						// identifier, which reaches the caller only through the Task result.
						AddKeyCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>Configures the internal component parameters.</summary>
		public string Config(string configurationString) {
			
			// check the runtime licensing
			if(!rtk_pass){
				// Config is gated like the operation methods, so even a NodeID lookup needs a
				// passing license check first.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			// C# string == is an ordinal, case-sensitive comparison. Only the exact text NodeID is
			// answered here from NodeInfo.NodeIdentity, without reaching obj. 'nodeid' or
			// 'NodeID=1' fall through to obj.HandleConfig, and so does a null argument, which
			// compares unequal.
			if(configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
			
			try{
				// process the other settings
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}

		/// <summary>Sends a custom request to a KMIP server.</summary>
		/// <remarks>
		/// <para>This method is used to send a custom request, which has been previously prepared using the <a href="KMIPClient_SetRequestBytes.html">SetRequestBytes</a> method, to the KMIP server. The returned response may then be decoded using the <a href="KMIPClient_SetResponseBytes.html">SetResponseBytes</a> method.</para>
		/// </remarks>
		public byte[] CustomRequest(byte[] data) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// data goes to obj without any copy or check here, and the reply bytes come back
				// as the result.
				return obj.CustomRequest(data);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// The Async form of CustomRequest. The data array is captured by reference, so changing
		/// its contents before the worker runs changes what is sent.
		/// </summary>
		public Task<byte[]> CustomRequestAsync(byte[] data) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "CustomRequestAsync";
			// With CustomRequestCompleted attached, a caught error yields a null byte array as the
			// Task result; with no handler attached it faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				byte[] retval = null;
				try {
					retval = obj.CustomRequest(data);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (CustomRequestCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (CustomRequestCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// The event args carry only error details. The response bytes are
						// available solely as the Task result.
						CustomRequestCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>
		/// Same wrapper shape as Activate: license gate, one forwarded call, and translation of
		/// SecureBlackboxErrorBase into SecureBlackboxKMIPClientException.
		/// </summary>
		public void Deactivate(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Deactivate(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Deactivate. Like the other void-returning Async methods, it gives back a
		/// plain Task with no result value.
		/// </summary>
		public Task DeactivateAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DeactivateAsync";
			// When DeactivateCompleted is attached, a caught failure leaves the Task completed
			// successfully, so callers must check the event's ErrorCode. With nothing attached the
			// same failure faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Deactivate(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (DeactivateCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (DeactivateCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						DeactivateCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// objectId, algorithm, IV, blockMode, paddingMethod and tagLength reach obj untouched. No
		/// value is checked at this layer, and the method returns nothing itself.
		/// </summary>
		public void Decrypt(string objectId, string algorithm, byte[] IV, string blockMode, string paddingMethod, int tagLength) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Decrypt(objectId, algorithm, IV, blockMode, paddingMethod, tagLength);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Decrypt, guarded by the same shared busy flag as every other Async method
		/// on the instance.
		/// </summary>
		public Task DecryptAsync(string objectId, string algorithm, byte[] IV, string blockMode, string paddingMethod, int tagLength) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DecryptAsync";
			// The delegate captures the parameters when the call is made. The IV array is shared
			// by reference, so editing its bytes before the worker runs changes what obj.Decrypt
			// receives.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Decrypt(objectId, algorithm, IV, blockMode, paddingMethod, tagLength);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (DecryptCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (DecryptCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// Raised on the worker thread after the busy flag is cleared. A handler
						// that touches UI elements must marshal back to their thread itself.
						DecryptCompleted(this, xargs);
					}
				}
			});
		}
		/// <summary>
		/// DoAction has no Async twin. actionID and actionParams go to obj.DoAction unparsed, and
		/// its string result is returned unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}

		/// <summary>
		/// This mirrors Decrypt: the same six parameters are forwarded without checks, and nothing
		/// is returned by this method.
		/// </summary>
		public void Encrypt(string objectId, string algorithm, byte[] IV, string blockMode, string paddingMethod, int tagLength) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Encrypt(objectId, algorithm, IV, blockMode, paddingMethod, tagLength);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Encrypt. It is rejected with InvalidOperationException while any other
		/// Async call on the instance is unfinished.
		/// </summary>
		public Task EncryptAsync(string objectId, string algorithm, byte[] IV, string blockMode, string paddingMethod, int tagLength) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAsync";
			// IV is captured by reference here too, so its contents must stay unchanged until the
			// task has run obj.Encrypt.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Encrypt(objectId, algorithm, IV, blockMode, paddingMethod, tagLength);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (EncryptCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (EncryptCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// The args report only success or the error code and description. Any
						// output produced by the operation is not carried by the event.
						EncryptCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// publicKeyId and activate pass to obj.Generate, and its string result is returned
		/// unchanged.
		/// </summary>
		public string Generate(string publicKeyId, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				return obj.Generate(publicKeyId, activate);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Generate. The returned string becomes the Task result, or null when a
		/// caught failure is routed to GenerateCompleted.
		/// </summary>
		public Task<string> GenerateAsync(string publicKeyId, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateAsync";
			// On a caught failure the result is null, and GenerateCompleted carries the details;
			// with no handler attached the failure faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				string retval = null;
				try {
					retval = obj.Generate(publicKeyId, activate);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (GenerateCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (GenerateCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						GenerateCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>Generates a KMIP object defining a secret key.</summary>
		/// <remarks>
		/// <para>This method is used to generate an KMIP object defining a secret key and to save it in the KMIP server. The ID of the saved object is returned in the method's return value.</para>
		/// </remarks>
		public string GenerateKey(string keyAlgorithm, string scheme, string schemeParams, int keyBits, string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// keyBits is passed as given, so a zero or negative value reaches obj unchanged.
				// The same holds for empty scheme or schemeParams strings.
				return obj.GenerateKey(keyAlgorithm, scheme, schemeParams, keyBits, group, activate);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of GenerateKey. All six arguments are captured by the delegate at call time
		/// and forwarded unchanged on the worker.
		/// </summary>
		public Task<string> GenerateKeyAsync(string keyAlgorithm, string scheme, string schemeParams, int keyBits, string group, bool activate) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GenerateKeyAsync";
			// On a caught failure the result is null, and GenerateKeyCompleted carries the
			// details; with no handler attached the failure faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				string retval = null;
				try {
					retval = obj.GenerateKey(keyAlgorithm, scheme, schemeParams, keyBits, group, activate);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (GenerateKeyCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (GenerateKeyCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						GenerateKeyCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>
		/// objectTypes, filter, offsetItems, maximumItems and freshOnly reach obj.List unchecked,
		/// so paging and filtering are decided entirely there. The method returns nothing itself.
		/// </summary>
		public void List(int objectTypes, string filter, int offsetItems, int maximumItems, bool freshOnly) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.List(objectTypes, filter, offsetItems, maximumItems, freshOnly);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of List. Only one list or other Async operation can be outstanding on this
		/// instance at any time.
		/// </summary>
		public Task ListAsync(int objectTypes, string filter, int offsetItems, int maximumItems, bool freshOnly) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ListAsync";
			// With ListCompleted attached, a failed listing still completes the Task normally, so
			// the event's ErrorCode is the only failure signal.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.List(objectTypes, filter, offsetItems, maximumItems, freshOnly);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ListCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (ListCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						ListCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>Retrieves the previously generated or imported cryptographic object from the server.</summary>
		public void Read(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				// Read, ReadKey and ReadObject share this shape: one objectId is forwarded and
				// nothing is returned by the method itself.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Read(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Read. The busy flag blocks this call while any other Async method is still
		/// running.
		/// </summary>
		public Task ReadAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ReadAsync";
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Read(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ReadCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (ReadCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						// No object data travels with this event; only the error fields are ever
						// set on the args.
						ReadCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// objectId and name go to obj.ReadAttribute, and its string is returned unchanged,
		/// whatever obj produces.
		/// </summary>
		public string ReadAttribute(string objectId, string name) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				return obj.ReadAttribute(objectId, name);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of ReadAttribute. The attribute value becomes the Task result, and the
		/// completion event does not carry it.
		/// </summary>
		public Task<string> ReadAttributeAsync(string objectId, string name) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ReadAttributeAsync";
			// On a caught failure the result is null, and ReadAttributeCompleted carries the
			// details; with no handler attached the failure faults the Task.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				string retval = null;
				try {
					retval = obj.ReadAttribute(objectId, name);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ReadAttributeCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (ReadAttributeCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						ReadAttributeCompleted(this, xargs);
					}
				}
				return retval;
			});
		}

		/// <summary>Retrieves the previously generated or imported key from the server.</summary>
		public void ReadKey(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// Forwards to obj.ReadKey, a distinct inner call from obj.Read and obj.ReadObject,
				// although all three take just the identifier.
				obj.ReadKey(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of ReadKey, following the same single-flight and error-routing rules as the
		/// other void Async methods.
		/// </summary>
		public Task ReadKeyAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ReadKeyAsync";
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.ReadKey(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ReadKeyCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (ReadKeyCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						ReadKeyCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// Forwards objectId to obj.ReadObject. Failures are translated exactly as in the other
		/// synchronous wrappers.
		/// </summary>
		public void ReadObject(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.ReadObject(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of ReadObject. The objectId string is captured when the call is made.
		/// </summary>
		public Task ReadObjectAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "ReadObjectAsync";
			// Same single-flight rule. When obj raises SecureBlackboxErrorBase, the failure surfaces
			// through ReadObjectCompleted, or faults the Task when no handler is attached.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.ReadObject(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (ReadObjectCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (ReadObjectCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						ReadObjectCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// Forwards objectId to obj.Remove, and nothing is returned. A SecureBlackboxErrorBase from
		/// obj is rethrown as SecureBlackboxKMIPClientException.
		/// </summary>
		public void Remove(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Remove(objectId);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Remove. It is rejected while another Async operation on this instance has
		/// not reached its finally block.
		/// </summary>
		public Task RemoveAsync(string objectId) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "RemoveAsync";
			// With RemoveCompleted attached, a failed removal leaves the Task in a successful state;
			// check its ErrorCode. With no handler the Task faults.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Remove(objectId);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (RemoveCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (RemoveCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						RemoveCompleted(this, xargs);
					}
				}
			});
		}
		
		/// <summary>Resets the component to the initial state.</summary>
		public void Reset() {
			
			// check the runtime licensing
			if(!rtk_pass){
				// Reset is gated by the license check too, so it cannot be used to clear state
				// before a key has been accepted.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			// Reset does not touch asyncMethodName. Calling it while an Async method runs leaves
			// that flag set until the worker's finally block clears it.
			try{
				// reset component
				obj.Reset();
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}

		#region Attribute Operations

		/// <summary>
		/// objectId, name, value and delete are all forwarded. How value is treated when delete is
		/// true is decided inside obj.SetAttribute.
		/// </summary>
		public void SetAttribute(string objectId, string name, string value, bool delete) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.SetAttribute(objectId, name, value, delete);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of SetAttribute. All four arguments are captured at call time for the worker.
		/// </summary>
		public Task SetAttributeAsync(string objectId, string name, string value, bool delete) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SetAttributeAsync";
			// Failure is reported through SetAttributeCompleted, and the Task itself still
			// succeeds; with no handler attached the Task faults.
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.SetAttribute(objectId, name, value, delete);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (SetAttributeCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (SetAttributeCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						SetAttributeCompleted(this, xargs);
					}
				}
			});
		}
		#endregion
		/// <summary>Pass the binary representation of the request to this method.</summary>
		public void SetRequestBytes(byte[] value) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// Unlike the DataBytes and InputBytes setters, this passes value to obj without
				// cloning it here.
				obj.SetRequestBytes(value);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}

		/// <summary>Pass the binary representation of the response to this method.</summary>
		public void SetResponseBytes(byte[] value) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				// Like SetRequestBytes, the array goes to obj as is, and a null value is forwarded
				// rather than rejected.
				obj.SetResponseBytes(value);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}

		/// <summary>
		/// objectId, algorithm, paddingMethod, hashAlgorithm and inputIsHash reach obj.Sign
		/// unchanged, and no result is returned by this method.
		/// </summary>
		public void Sign(string objectId, string algorithm, string paddingMethod, string hashAlgorithm, bool inputIsHash) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Sign(objectId, algorithm, paddingMethod, hashAlgorithm, inputIsHash);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Sign. The shared busy flag also keeps a Sign and a Verify from overlapping
		/// on one instance.
		/// </summary>
		public Task SignAsync(string objectId, string algorithm, string paddingMethod, string hashAlgorithm, bool inputIsHash) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Sign(objectId, algorithm, paddingMethod, hashAlgorithm, inputIsHash);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (SignCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (SignCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						SignCompleted(this, xargs);
					}
				}
			});
		}

		/// <summary>
		/// Verify takes the same five parameters as Sign and forwards them to obj.Verify.
		/// SignatureValidationResult reads obj's validity state, but this method itself returns
		/// nothing.
		/// </summary>
		public void Verify(string objectId, string algorithm, string paddingMethod, string hashAlgorithm, bool inputIsHash) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			try{
				obj.Verify(objectId, algorithm, paddingMethod, hashAlgorithm, inputIsHash);
			}
			catch (SecureBlackboxErrorBase _e){
				throw new SecureBlackboxKMIPClientException(_e);
			}
		}
		
		/// <summary>
		/// Async form of Verify. A caught failure goes to VerifyCompleted when a handler is
		/// attached; otherwise it faults the Task.
		/// </summary>
		public Task VerifyAsync(string objectId, string algorithm, string paddingMethod, string hashAlgorithm, bool inputIsHash) {
			
			// check the runtime licensing
			if(!rtk_pass){
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
			}
			
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "VerifyAsync";
			return Task.Factory.StartNew(delegate() {
				SecureBlackboxErrorBase ex = null;				
				try {
					obj.Verify(objectId, algorithm, paddingMethod, hashAlgorithm, inputIsHash);
				}
				catch (SecureBlackboxErrorBase _e){
					ex = _e;
					if (VerifyCompleted == null) throw new SecureBlackboxKMIPClientException(_e);
				}
				finally {
					asyncMethodName = "";
					if (VerifyCompleted != null) {
						KMIPClientAsyncCompletedEventArgs xargs = new KMIPClientAsyncCompletedEventArgs();
						if(ex != null)
						{              
							xargs._ErrorCode = ex.GetErrorCode();
							xargs._Description = ex.GetDescription();         
						}              
						VerifyCompleted(this, xargs);
					}
				}
			});
		}
		#endregion

		#region Public Events
		/// <summary>
		/// Every Completed handler type takes the same KMIPClientAsyncCompletedEventArgs, while the
		/// remaining handler types each take their own args class.
		/// </summary>
		public delegate void OnActivateCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnAddCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnAddKeyCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnCustomRequestCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnDeactivateCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnDecryptCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnEncryptCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, KMIPClientErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, KMIPClientExternalSignEventArgs e);
		public delegate void OnGenerateCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnGenerateKeyCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnListCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, KMIPClientNotificationEventArgs e);
		public delegate void OnReadAttributeCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnReadCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnReadKeyCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnReadObjectCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnRemoveCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnRequestHandler(object sender, KMIPClientRequestEventArgs e);
		public delegate void OnResponseHandler(object sender, KMIPClientResponseEventArgs e);
		public delegate void OnSetAttributeCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnSignCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, KMIPClientSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, KMIPClientTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, KMIPClientTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, KMIPClientTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, KMIPClientTLSHandshakeEventArgs e);
		public delegate void OnTLSPSKHandler(object sender, KMIPClientTLSPSKEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, KMIPClientTLSShutdownEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, KMIPClientAsyncCompletedEventArgs e);

		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>Provides information about errors during KMIP operations.</summary>
		[Description("Provides information about errors during KMIP operations.")]
		public event OnErrorHandler OnError;
		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>KMIPClient fires this event to notify the user about the request being sent to the KMIP server.</summary>
		[Description("KMIPClient fires this event to notify the user about the request being sent to the KMIP server.")]
		public event OnRequestHandler OnRequest;
		/// <summary>KMIPClient uses this event to notify the user about the response being received.</summary>
		[Description("KMIPClient uses this event to notify the user about the response being received.")]
		public event OnResponseHandler OnResponse;
		/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		/// <summary>Notifies the application about the PSK key exchange.</summary>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;
		/// <summary>Reports the graceful closure of a TLS connection.</summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnActivateCompletedHandler ActivateCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnAddCompletedHandler AddCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnAddKeyCompletedHandler AddKeyCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnCustomRequestCompletedHandler CustomRequestCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnDeactivateCompletedHandler DeactivateCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnDecryptCompletedHandler DecryptCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnEncryptCompletedHandler EncryptCompleted;
	/// <summary>Fires when an asynchronous operation completes.</summary>
	public event OnGenerateCompletedHandler GenerateCompleted;
	/// <summary>Fires when an asynchronous operation completes.</summary>
	public event OnGenerateKeyCompletedHandler GenerateKeyCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnListCompletedHandler ListCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnReadCompletedHandler ReadCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnReadAttributeCompletedHandler ReadAttributeCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnReadKeyCompletedHandler ReadKeyCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnReadObjectCompletedHandler ReadObjectCompleted;
		/// <summary>Fires when an asynchronous operation completes.</summary>
		public event OnRemoveCompletedHandler RemoveCompleted;
	/// <summary>Fires when an asynchronous operation completes.</summary>
	public event OnSetAttributeCompletedHandler SetAttributeCompleted;
	/// <summary>Fires when an asynchronous operation completes.</summary>
	public event OnSignCompletedHandler SignCompleted;
	/// <summary>Fires when an asynchronous operation completes.</summary>
	public event OnVerifyCompletedHandler VerifyCompleted;
	#endregion
		
		#region Public Properties
		/// <summary>
		/// Reads and writes go to obj's context slot. The syncObj built in the constructor is a
		/// separate object that is handed to KMIPClient2.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return obj.GetContext(); } set { obj.SetContext(value); } }
		#endregion
		
		#region Event Firing Methods
		/// <summary>Allows to work with underlying SBB component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// With no subscriber the method returns at once without calling obj. Otherwise a fresh
			// args object is built per firing, and obj.GetName() is copied into Charset.
			if (OnSupercoreIntercept != null) {
				KMIPClientSupercoreInterceptEventArgs e = new KMIPClientSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				// Any exception from the handler is caught, so it cannot unwind into the code that
				// fired the event. It is wrapped in a SecureBlackboxErrorBase with code -1 and a
				// message naming the event.
				try {
				OnSupercoreIntercept(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is told first, if it is attached. An exception thrown by OnError
					// here is not caught and propagates out of this method.
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					// The wrapped error is stored on obj whether or not OnError was listening.
					obj.SetError(ec);
				}
			}
		}

		/// <summary>Provides information about errors during KMIP operations.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Unlike the other Fire methods, a failing OnError handler is not reported back to
			// OnError, which would call the handler that just threw. It is only recorded through
			// obj.SetError.
			if (OnError != null) {
				KMIPClientErrorEventArgs e = new KMIPClientErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				OnError(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(ec);
				}
			}
		}

		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			// signedData is an in/out slot. Element 0 seeds e._SignedData and receives it back
			// afterwards, so the array needs at least one element, even though only index 0 is
			// used.
			if (OnExternalSign != null) {
				KMIPClientExternalSignEventArgs e = new KMIPClientExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
				OnExternalSign(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
				// Written back after the try/catch, so this runs even when the handler threw and
				// returns whatever the args held at that point. With no subscriber, signedData is
				// left untouched.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			// eventID and eventParam are copied into the args as given. The method has no out
			// slot, so nothing flows back to the caller.
			if (OnNotification != null) {
				KMIPClientNotificationEventArgs e = new KMIPClientNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
				OnNotification(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
			}
		}

		/// <summary>KMIPClient fires this event to notify the user about the request being sent to the KMIP server.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRequest(byte[] requestData) {
			// requestData is given to the handler as the same array reference, with no copy made
			// here.
			if (OnRequest != null) {
				KMIPClientRequestEventArgs e = new KMIPClientRequestEventArgs();
				e.Charset = obj.GetName();
				e._RequestData = requestData;
				try {
				OnRequest(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Request event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
			}
		}

		/// <summary>KMIPClient uses this event to notify the user about the response being received.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResponse(byte[] responseData) {
			// responseData is shared the same way as in FireRequest, and a handler exception is
			// handled by the same OnError and SetError path.
			if (OnResponse != null) {
				KMIPClientResponseEventArgs e = new KMIPClientResponseEventArgs();
				e.Charset = obj.GetName();
				e._ResponseData = responseData;
				try {
				OnResponse(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Response event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
			}
		}

		/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			// host and CANames are passed to the handler. This method returns nothing to the
			// caller.
			if (OnTLSCertNeeded != null) {
				KMIPClientTLSCertNeededEventArgs e = new KMIPClientTLSCertNeededEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try {
				OnTLSCertNeeded(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
			}
		}

		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		// accept[0] carries the incoming decision in and the handler's decision out. With no
		// subscriber the array keeps its original value.
		if (OnTLSCertValidate != null) {
			KMIPClientTLSCertValidateEventArgs e = new KMIPClientTLSCertValidateEventArgs();
			e.Charset = obj.GetName();
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			try {
			OnTLSCertValidate(this, e);
			}
			catch (Exception ex) {
				SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null) {
					KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
					err._ErrorCode = ec.GetErrorCode();
					err._Description = ec.GetDescription();
					OnError(this, err);
				}

				obj.SetError(ec);
			}
			// Copied back even after a handler exception, so a decision the handler set before
			// throwing is still returned.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		// abort[0] is read into the args before the handler runs and written back after it, in the
		// same way as accept in FireTLSCertValidate.
		if (OnTLSEstablished != null) {
			KMIPClientTLSEstablishedEventArgs e = new KMIPClientTLSEstablishedEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];
			try {
			OnTLSEstablished(this, e);
			}
			catch (Exception ex) {
				SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
				if (OnError != null) {
					KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
					err._ErrorCode = ec.GetErrorCode();
					err._Description = ec.GetDescription();
					OnError(this, err);
				}

				obj.SetError(ec);
			}
			// As with accept, this write-back happens even when the handler threw.
			abort[0] = e._Abort;
		}
	}

	/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
		// This has the same in/out abort slot as FireTLSEstablished, with only the host supplied
		// as input.
		if (OnTLSHandshake != null) {
			KMIPClientTLSHandshakeEventArgs e = new KMIPClientTLSHandshakeEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Abort = abort[0];
			try {
			OnTLSHandshake(this, e);
			}
			catch (Exception ex) {
				SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
				if (OnError != null) {
					KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
					err._ErrorCode = ec.GetErrorCode();
					err._Description = ec.GetDescription();
					OnError(this, err);
				}

				obj.SetError(ec);
			}
			// Returns the handler's abort choice through index 0. A handler that never sets it
			// leaves the incoming value in place.
			abort[0] = e._Abort;
		}
	}

	/// <summary>Notifies the application about the PSK key exchange.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSPSK(string host, string hint) {
		// host and hint are passed in, and nothing is written back to the caller from this method.
		if (OnTLSPSK != null) {
			KMIPClientTLSPSKEventArgs e = new KMIPClientTLSPSKEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Hint = hint;
			try {
			OnTLSPSK(this, e);
			}
			catch (Exception ex) {
				SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
				if (OnError != null) {
					KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
					err._ErrorCode = ec.GetErrorCode();
					err._Description = ec.GetDescription();
					OnError(this, err);
				}

				obj.SetError(ec);
			}
		}
	}

		/// <summary>Reports the graceful closure of a TLS connection.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			// Only the host is passed. The error handling matches the other Fire methods.
			if (OnTLSShutdown != null) {
				KMIPClientTLSShutdownEventArgs e = new KMIPClientTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				try {
				OnTLSShutdown(this, e);
				}
				catch (Exception ex) {
					SecureBlackboxErrorBase ec = new SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null) {
						KMIPClientErrorEventArgs err = new KMIPClientErrorEventArgs();
						err._ErrorCode = ec.GetErrorCode();
						err._Description = ec.GetDescription();
						OnError(this, err);
					}

					obj.SetError(ec);
				}
			}
		}

		#endregion

		#region KMIPClient Properties
		
		/// <summary>The certificates that must be rejected as trust anchors.</summary>
		[Category("KMIPClient")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList BlockedCertificates {
			// Each read builds a new CertificateList around what obj returns, so two reads give
			// distinct wrapper objects. A null from obj gives null.
			get {
				try {
					CertificateList2 rval = obj.GetBlockedCertificates();
					return rval != null ? new CertificateList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					// List-valued properties raise SecureBlackboxException, while the
					// single-object and scalar properties raise SecureBlackboxKMIPClientException.
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					// The setter unwraps the list to the CertificateList2 underneath through
					// GetUnderlyingObject. A null value is passed to obj as null.
					obj.SetBlockedCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>The certificate or request object to perform operations on.</summary>
		[Category("KMIPClient")]
		[Description("The certificate or request object to perform operations on.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate Certificate {
			// Certificate is backed by obj's pinned certificate. Each read wraps the
			// CertificateEntry in a new Certificate instance.
			get {
				try{
					CertificateEntry rval = obj.GetPinnedCertificate();
					return rval != null ? new Certificate(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
			set {
				try {
					// Unwrap gives obj the inner entry, not the wrapper. Null is forwarded as
					// null.
					obj.SetPinnedCertificate(value != null ? value.Unwrap() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
		}
		
		/// <summary>
		/// Found by name through the ShouldSerialize convention that the component designer uses.
		/// It reports true only while a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			// This calls the getter, so the serialization check reads obj and can throw
			// SecureBlackboxKMIPClientException.
			return (Certificate != null);
		}
		
		/// <summary>Returns the details of the underlying network connection.</summary>
		[Category("KMIPClient")]
		[Description("Returns the details of the underlying network connection.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TLSConnectionInfo ConnectionInfo {
			// Read-only. Each access builds a new TLSConnectionInfo around obj's handshake
			// information, or returns null when obj has none.
			get {
				try{
					ConnectionInfoCore rval = obj.GetHandshakeInfo();
					return rval != null ? new TLSConnectionInfo(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			// Always false, so designer serialization never writes this read-only connection data.
			return false;
		}
		
		/// <summary>Provides access to external signing and DC parameters.</summary>
		[Category("KMIPClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto {
			// Read-only. It returns a new ExternalCrypto wrapper over obj's signing policy on each
			// access.
			get {
				try{
					ExternalCryptoSettings rval = obj.GetSigningPolicy();
					return rval != null ? new ExternalCrypto(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			// Always false, so the designer does not serialize the ExternalCrypto property.
			return false;
		}
		

		[Category("KMIPClient")]
		[Description("The key to perform the operations on.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CryptoKey Key {
			// Key is backed by obj's pinned key, and CryptoKey2 is wrapped in a new CryptoKey on
			// each read.
			get {
				try{
					CryptoKey2 rval = obj.GetPinnedKey();
					return rval != null ? new CryptoKey(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
			set {
				try {
					// The setter unwraps to CryptoKey2. A null value is passed through unchanged.
					obj.SetPinnedKey(value != null ? value.Unwrap() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			// Serializes Key only while it is non-null. Like ShouldSerializeCertificate, it calls
			// the getter and so reaches obj.
			return (Key != null);
		}
		
		/// <summary>Additional certificates for chain validation.</summary>
		[Category("KMIPClient")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList KnownCertificates {
			// Same pattern as BlockedCertificates, applied to obj's known-certificates list.
			get {
				try {
					CertificateList2 rval = obj.GetKnownCertificates();
					return rval != null ? new CertificateList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					obj.SetKnownCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>Additional CRLs for chain validation.</summary>
		[Category("KMIPClient")]
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CRLList KnownCRLs {
			// CRL list version of the same pattern: a new CRLList wrapper on each read, and an
			// unwrap to CrlList on write.
			get {
				try {
					CrlList rval = obj.GetKnownCrls();
					return rval != null ? new CRLList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					obj.SetKnownCrls(value != null ? (CrlList) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>Additional OCSP responses for chain validation.</summary>
		[Category("KMIPClient")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs {
			// OCSP list version of the same pattern, wrapping OcspResponseList in
			// OCSPResponseList.
			get {
				try {
					OcspResponseList rval = obj.GetKnownOcsps();
					return rval != null ? new OCSPResponseList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					obj.SetKnownOcsps(value != null ? (OcspResponseList) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>A list of objects returned by List .</summary>
		[Category("KMIPClient")]
		[Description("A list of objects returned by List .")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public KMIPObjectList Objects {
			// Read-only. The wrapper is built with true as its second argument, as TLSServerChain
			// does, whereas the writable lists pass false.
			get {
				try {
					TypedObjectList rval = obj.GetObjectCache();
					return rval != null ? new KMIPObjectList(rval, true, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>The proxy server settings.</summary>
		[Category("KMIPClient")]
		[Description("The proxy server settings.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy {
			// No setter is offered. Each read returns a new ProxySettings around obj's protocol
			// settings.
			get {
				try{
					ProxyOptions rval = obj.GetProtocolSettings();
					return rval != null ? new ProxySettings(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			// Always false, so the designer leaves the Proxy property unwritten.
			return false;
		}
		
		/// <summary>Manages network connection settings.</summary>
		[Category("KMIPClient")]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings {
			// Read-only. Each access wraps obj's socket settings in a new SocketSettings.
			get {
				try{
					SocketSettingsStore rval = obj.GetSocketSettings();
					return rval != null ? new SocketSettings(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			// Always false, so the designer does not serialize SocketSettings.
			return false;
		}
		
		/// <summary>The TLS client certificate chain.</summary>
		[Category("KMIPClient")]
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TLSClientChain {
			// Same pattern as the other writable certificate lists, backed by obj's client chain.
			get {
				try {
					CertificateList2 rval = obj.GetClientChain();
					return rval != null ? new CertificateList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					obj.SetClientChain(value != null ? (CertificateList2) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>The TLS server's certificate chain.</summary>
		[Category("KMIPClient")]
		[Description("The TLS server's certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			// Read-only, and built with true as the second wrapper argument, as Objects is.
			get {
				try {
					CertificateList2 rval = obj.GetReceivedCertificates();
					return rval != null ? new CertificateList(rval, true, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		

		/// <summary>Manages TLS layer settings.</summary>
		[Category("KMIPClient")]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings {
			// Read-only. Each read wraps obj's session settings in a new TLSSettings.
			get {
				try{
					TlsSettingsData rval = obj.GetSessionSettings();
					return rval != null ? new TLSSettings(rval) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			// Always false, so the designer does not write TLSSettings.
			return false;
		}
		
		/// <summary>A list of trusted certificates for chain validation.</summary>
		[Category("KMIPClient")]
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TrustedCertificates {
			// Same read and write pattern as KnownCertificates, backed by obj's trusted list.
			get {
				try {
					CertificateList2 rval = obj.GetTrustedCertificates();
					return rval != null ? new CertificateList(rval, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxException(_e);
				}
			}
		}
		
		/// <summary>Defines allowed HTTP authentication types.</summary>
		[Category("KMIPClient")]
		[Description("Defines allowed HTTP authentication types.")]
		[DefaultValue(0)]
		[Browsable(true)]
		public int AuthTypes {
			// Any int is forwarded to obj's authentication flags. No mask or range check happens
			// at this layer.
			get {
				try {
					return obj.GetAuthenticationFlags();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetAuthenticationFlags(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		

		/// <summary>Contains the auxiliary result of the last performed operation.</summary>
		[Category("KMIPClient")]
		[Description("Contains the auxiliary result of the last performed operation.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AuxResult { 
			// Read-only view of obj.GetIvCounterNonce(). The getter has no other side effect.
			get {
				try{
					return obj.GetIvCounterNonce();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
		}
		

		[Category("KMIPClient")]
		[Description("Specifies the url of the KMIP server.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string BaseURL {
			// Forwards to obj's server URL. An empty or null string is passed through without any
			// check here.
			get {
				try {
					return obj.GetServerUrl();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetServerUrl(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		/// <summary>Use this property to pass the secondary input to the component in the byte array form.</summary>
		[Category("KMIPClient")]
		[Description("Use this property to pass the secondary input to the component in the byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DataBytes {
			// Returns obj's buffer as given. No clone is made here, unlike in the setter.
			get {
				try {
					return obj.GetDataBuffer();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					// The clone means later edits to the caller's array do not reach obj. A null
					// value is forwarded as null.
					obj.SetDataBuffer(value != null ? (byte[]) value.Clone() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("Use this property to pass the secondary input to the component from a file.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string DataFile {
			// The file name is stored on obj as a string. Whether the file exists is not checked
			// when the property is set.
			get {
				try {
					return obj.GetDataFileName();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetDataFileName(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("Use this property to pass the secondary input to the component as a stream.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public Stream DataStream {
			// The stream object itself is handed over. This class neither rewinds nor disposes it,
			// including in Dispose.
			get {
				try {
					return obj.GetDataStream();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetDataStream(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}

		[Category("KMIPClient")]
		[Description("Specifies the KMIP encoding type.")]
		[Browsable(true)]
		[DefaultValue(KMIPClientEncodings.etTTLV)]
		public KMIPClientEncodings Encoding {
			get {
				try {
					// The int from obj is cast straight to KMIPClientEncodings. A value with no
					// named member still casts without error.
					return (KMIPClientEncodings) obj.GetKmipEncoding();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					// Any enum value, named or not, is converted to int and forwarded.
					obj.SetKmipEncoding((int) value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("Reserved.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool FIPSMode {
			get {
				try {
					// Backed by obj's GetDirty and SetDirty pair, and the constructor sets it to
					// false.
					return obj.GetDirty();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetDirty(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		/// <summary>Use this property to pass the input to component in byte array form.</summary>
		[Category("KMIPClient")]
		[Description("Use this property to pass the input to component in byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				try {
					// Like DataBytes, the getter returns obj's buffer without cloning it.
					return obj.GetInputBuffer();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					// Cloned on write, so the caller's array can be reused right after the
					// assignment.
					obj.SetInputBuffer(value != null ? (byte[]) value.Clone() : null);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Description("A path to the file containing the data to be passed as input to a cryptographic operation.")]
		[Category("KMIPClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InputFile {
			get {
				try {
					// The path is stored on obj as given, with no existence check at this layer.
					return obj.GetInputFileName();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetInputFileName(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("A stream containing the data to be passed as input to a cryptographic operation.")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream InputStream {
			get {
				try {
					// Same stream handover as DataStream: the reference is passed, with no rewind
					// or disposal here.
					return obj.GetInputStream();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetInputStream(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}

		[Category("KMIPClient")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes {
			get {
				try {
					// Read-only, and the array comes from obj without a clone made here.
					return obj.GetOutputBuffer();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
		}
		
		[Category("KMIPClient")]
		[Description("Specifies the file where the signed, encrypted, or decrypted data should be saved.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string OutputFile {
			get {
				try {
					// The output path is forwarded as given. An empty string is the constructor's
					// starting value.
					return obj.GetOutputFileName();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetOutputFileName(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("The stream where the signed, encrypted, or decrypted document should be saved.")]
		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream OutputStream {
			get {
				try {
					// The reference is passed to obj, and this class does not close it.
					return obj.GetOutputStream();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetOutputStream(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		[Category("KMIPClient")]
		[Description("Specifies a password to authenticate to the KMIP server.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Password {
			get {
				try {
					// The value is returned exactly as obj stores it, with no masking at this
					// layer.
					return obj.GetPassword();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetPassword(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}
		
		/// <summary>The signature validation result.</summary>
		[Category("KMIPClient")]
		[Description("The signature validation result.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue(KMIPClientSignatureValidationResults.svtValid)]
		[Browsable(false)]
		public KMIPClientSignatureValidationResults SignatureValidationResult {
			get {
				try {
					// Read-only. obj's int validity state is cast to
					// KMIPClientSignatureValidationResults without a range check.
					return (KMIPClientSignatureValidationResults) obj.GetValidityState();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
		}
		

		[Category("KMIPClient")]
		[Description("The username to authenticate to the KMIP server.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Username {
			get {
				try {
					// The user name passes both ways unchanged, and the constructor starts it as
					// an empty string.
					return obj.GetUserName();
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}
			set {
				try { 
					obj.SetUserName(value);
				}
				catch (SecureBlackboxErrorBase _e) {
					throw new SecureBlackboxKMIPClientException(_e);
				}
			}		
		}

		#endregion

		#region KMIPClient-Specific Constructors
		/// <summary>
		/// All three shorter constructors lead into (container, rtk). The parameterless one passes
		/// a null key, so licensing waits for FeatureFlags or for the first method call.
		/// </summary>
		public KMIPClient(): this((IContainer)null) { }
		/// <summary>
		/// The cast to IContainer selects the two-argument overload, with rtk as the runtime key.
		/// </summary>
		public KMIPClient(string rtk) : this((IContainer)null, rtk) {}
		/// <summary>
		/// Casting null to string makes the call bind to the two-argument constructor.
		/// </summary>
		public KMIPClient(IContainer container) : this(container, (string)null) { }


		/// <summary>
		/// An empty string means no Async operation is running. Otherwise it holds the running
		/// method's name, which the busy check includes in its exception message.
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// A handle is added to a container before the inner object exists. The inner object
		/// is then created and its string, flag and encoding settings are given the same defaults
		/// that the property DefaultValue attributes declare. The license state is decided last.
		/// </summary>
		public KMIPClient(IContainer container, string rtk) {
			// The handle is added before any other step, so the container still holds it if a
			// later license check throws.
			if (container != null) container.Add(new ContainerHandle(this));

			// Runs on every construction, before obj exists.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			
			
			try {
				// syncObj is created new for each instance and handed to KMIPClient2 together with
				// this.
				syncObj = new object();
				// Passing this gives obj a reference to the component that owns it.
				obj = new KMIPClient2(this, syncObj);
				obj.SetAuthenticationFlags(0);
				obj.SetServerUrl("");
				obj.SetDataFileName("");
				obj.SetKmipEncoding(0);
				obj.SetDirty(false);
				obj.SetInputFileName("");
				obj.SetOutputFileName("");
				obj.SetPassword("");
				obj.SetUserName("");
				
			} 
			catch (SecureBlackboxErrorBase) {
			
				
			}
			
			// check the runtime license
			if(FeatureFlags.IsSupported() == true) {
				// When IsSupported is true, rtk_pass is set without any key, and the rtk argument
				// is ignored even when it is non-null.
				rtk_pass = true;
				return;
			}
			// check the provided license key
			if(rtk != null) {
				// An empty string is non-null and still takes this path, so it is stored and
				// checked like any other key.
				this.rtk = rtk;
				// A throw here propagates out of the constructor, so no instance is returned, and
				// the container handle added earlier stays in the container.
				RuntimeKeyStore.CheckRuntimeLicense(211, typeof(KMIPClient), rtk);
				rtk_pass = true;
				// The key is also passed to the endpoint, as the RuntimeLicense setter does.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				// When rtk is null both branches are skipped and rtk_pass stays false. The first
				// gated method call then runs CheckRuntimeLicense with a null key.
				return;
			}
	}

		#endregion

		#region Key-Property Persistence Methods
		/// <summary>This method is not intended to be called directly.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private static object GetHttpContext() {
			// Uses the static httpCtx when it is set, and otherwise asks GetHttpContextBase. Any
			// exception on either path returns null.
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>This method is not intended to be called directly.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private static object GetHttpContextBase() {
			// Returns null in every case.
			return null;
		}
		#endregion
	
		#region Error Handlers

		/// <summary>
		/// Every public member delegates to this object, which the constructor assigns inside its
		/// try block.
		/// </summary>
		private KMIPClient2 obj;
		/// <summary>
		/// Created in the constructor and passed to KMIPClient2. No other member of this class
		/// reads it.
		/// </summary>
		private object syncObj;

		/// <summary>Runtime license key.</summary>
		private string rtk;
		/// <summary>This flag allows APIs when RTK checked.</summary>
		private bool rtk_pass;

		/// <summary>
		/// Disposed and set back to null by MyDispose whenever it is non-null.
		/// </summary>
		private System.ComponentModel.License lob = null;
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static, so every instance shares it. GetHttpContext returns it when it is non-null.
		/// </summary>
		private static object httpCtx = null;        
	
	#endregion


    /// <summary>
    /// When disposing is false, nothing is released. Only the explicit Dispose path frees lob and
    /// obj.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (disposing) {
            MyDispose();
        }
    }
    private void MyDispose() {
        // lob is set to null after disposal, so a repeated call skips it.
        if (lob != null) {
            lob.Dispose();
            lob = null;
        }
        if (obj != null) {
            obj.Dispose();
        }
    }

    /// <summary>
    /// Follows the standard pattern: resources are released through Dispose(true), then the GC is
    /// told this instance needs no finalization.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


	#region RTK Support
	/// <summary>Set the component runtime license key.</summary>
	/// <remarks>
	/// <para>To set the license key in runtime mode, type the following code at the beginning of your program:</para>
	/// <para> ' Dim c As New KMIPClient()</para>
	/// <para> ' c.RuntimeLicense = "XXX-XXX-XXX-XXX-XXX-XXX-XXX"</para>
	/// <para>where c is an instance of the component.</para>
	/// </remarks>
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("KMIPClient")]
	[Browsable(false)]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A cached non-empty key is returned at once. Otherwise the key store is searched, and a
		// hit is cached in rtk, where later reads and the gated methods pick it up.
		get {
			if(rtk != null && rtk.Length > 0) return rtk;
			try {
				// The lookup fills rtype by reference, but the value is not read afterwards.
				int rtype = 0;
				// Any exception from the search is swallowed, and rtk keeps its earlier value.
				rtk = RuntimeKeyStore.FindRuntimeLicense(211, typeof(KMIPClient), ref rtype);
			}
			catch (System.Exception) {
				// do nothing
			}
			// pass a found runtime license to the endpoint
			if(!String.IsNullOrEmpty(rtk)) {
				// Only a found, non-empty key is sent to the endpoint, so a failed lookup sends
				// nothing.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			// Never returns null: a missing key reads as the empty string.
			return rtk != null ? rtk : "";
		}
		// A null or empty value changes nothing. The setter never touches rtk_pass, so once a
		// check has passed, later keys are not checked again by the operation methods.
		set { 
			// A single dash is the reset token: rtk goes back to null and the endpoint is given an
			// empty key.
			if(value == "-") { 
				rtk = null; // resetting local value
				Neo.NeoOuterLayerEndpoint.SetRtk("");
			} else if(value != null && value.Length > 0) {
				// set runtime license in endpoint
				rtk = value;
				// The stored key takes effect at the next gated call only while rtk_pass is still
				// false.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk); 
			}
		}
	}
	#endregion
	}
	#endregion
}
