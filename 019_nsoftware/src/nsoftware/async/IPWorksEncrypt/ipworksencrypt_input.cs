namespace nsoftware.@async.IPWorksEncrypt {
  using nsoftware.async.IPWorksEncrypt;
  using System;
  using System.Text;
  using System.Net.Sockets;
  using System.ComponentModel;
  using System.ComponentModel.Design;


#if XMLENCRYPT_COMPONENT // XMLEncryptExtraValues: the licence provider of XMLEncrypt, a component absent here
      /// <summary>
      /// License provider for the XMLEncrypt component.
      /// </summary>
      internal sealed class XMLEncryptExtraValues : LicenseProvider  {
        public override System.ComponentModel.License GetLicense(LicenseContext context, 
          Type type, object instance, bool allowExceptions) {
          
          XmlEncryption.LicenseFile license = null;
          // Without a context there is nowhere to read or store a key, so no license is returned,
          // even when allowExceptions is true.
          if (context == null)  return null;
          
          if (context.UsageMode == LicenseUsageMode.Runtime)
          {
            string key = null;
            try  {
              // A failure to read the saved key is ignored, and the lookup falls through as if no
              // key were saved.
              key = context.GetSavedLicenseKey(type, null);
            }
            catch (Exception) { }
            
            if (key != null)
            {
              // The saved key gets a trailing NUL and is encoded with the machine's default ANSI
              // code page, so the same key can yield different bytes on machines with different
              // code pages.
              license = new XmlEncryption.LicenseFile(Encoding.Default.GetBytes(key + "\0"));
              
              // The instance must be an XMLEncrypt: another type throws InvalidCastException, and
              // a null instance throws NullReferenceException on the next line.
              XMLEncrypt c = (XMLEncrypt)instance;
              c.RuntimeLicense = key;
            }
            
            if (license != null)  return license;
          }
          
          if (license == null)
          {
            string key = null;
            int flags = 0;
            try  {
              key = XmlEncryption.LicenseKeyReader.C(46, type, ref flags);
            }
            catch (Exception) { }
            
            // Only a non-null key is saved.
            if (key != null)
              context.SetSavedLicenseKey(type, key);
          }
          // A license object is returned even when no key was found, so this method never reports
          // a missing license through null or an exception here.
          return new XmlEncryption.LicenseFile(null);
        }
      }
#endif



      /// <summary>
      /// Contains information about an error encountered while signing.
      /// </summary>
      public class XMLSigErrorEventArgs : EventArgs {
        
        internal string Charset = null;
        
        internal int _ErrorCode = 0;
        /// <summary>
        /// The error code.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
        
        internal string _Description = null;
        /// <summary>
        /// A text description of the error.
        /// </summary>
        public string Description { get { return _Description; } }
        
      }


      /// <summary>
      /// Reports the progress of signing and verifying.
      /// </summary>
      public class XMLSigProgressEventArgs : EventArgs {
        
        internal string Charset = null;
        
        internal long _BytesProcessed = 0;
        /// <summary>
        /// The number of bytes processed.
        /// </summary>
        public long BytesProcessed { get { return _BytesProcessed; } }
        
        internal int _PercentProcessed = 0;
        /// <summary>
        /// The percent of total data processed.
        /// </summary>
        public int PercentProcessed { get { return _PercentProcessed; } }
        
        internal int _Operation = 0;
        /// <summary>
        /// Identifies which operation is being performed.
        /// </summary>
        public int Operation { get { return _Operation; } }
        
        /// <summary>
        /// This is the only property a handler can set.
        /// </summary>
        internal bool _IsEOF = false;
        /// <summary>
        /// This parameter indicates whether the EOF of the data being read has been reached.
        /// </summary>
        public bool IsEOF { get { return _IsEOF; } set { _IsEOF = value; } }
        
      }


      /// <summary>
      /// Carries information about a signature found during verification.
      /// </summary>
      public class XMLSigSignatureInfoEventArgs : EventArgs {
        
        internal string Charset = null;
        
        internal string _SignatureId = null;
        /// <summary>
        /// Id of signature that is currently being verified.
        /// </summary>
        public string SignatureId { get { return _SignatureId; } }
        
        internal bool _SignerCertParsed = false;
        /// <summary>
        /// Whether the signer certificate is available.
        /// </summary>
        public bool SignerCertParsed { get { return _SignerCertParsed; } }
        
      }


      /// <summary>
      /// Carries a status message.
      /// </summary>
      public class XMLSigStatusEventArgs : EventArgs {
        
        internal string Charset = null;
        
        internal string _Message = null;
        /// <summary>
        /// Describes the current status.
        /// </summary>
        public string Message { get { return _Message; } }
        
      }



}
