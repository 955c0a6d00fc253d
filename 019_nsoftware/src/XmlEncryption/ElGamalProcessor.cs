/*
 * Runs ElGamal key generation, encryption and decryption over a configurable input and output.
 * OpenStreams picks the source (a caller stream, else the input file, else the input byte array)
 * and the sink (a caller stream, else the output file, else an in-memory stream). Each operation
 * then reads all input and runs the engine. CloseStreams, in a finally block, closes what it
 * should and copies in-memory output into the output bytes. Encryption uses the recipient key and
 * writes two fixed-width blocks, while decryption uses the key and splits its input into two equal
 * halves, so the formats match.
 */
using System;
using System.Text;

namespace XmlEncryption {
internal sealed class ElGamalProcessor : Constants
{
   private ElGamalEngine engine;
   private bool overwrite;
   private bool pemEncoded;
   private int keySize;
   private bool closeInputStream;
   private bool closeOutputStream;
   private ElGamalKeyParameters key = new ElGamalKeyParameters();
   private ElGamalKeyParameters recipientKey = new ElGamalKeyParameters();
   private ByteBuffer3 inputData = new ByteBuffer3();
   private ByteBuffer3 outputData = new ByteBuffer3();
   private ByteBuffer3 inputFile = new ByteBuffer3();
   private ByteBuffer3 outputFile = new ByteBuffer3();
   private ByteStream inputStream = null;
   private ByteStream outputStream = null;
   /// <summary>
   /// Set only when the control passed to the constructor implements IErrorNotifier; otherwise
   /// FireError does nothing.
   /// </summary>
   private IErrorNotifier errorNotifier = null;
   /// <summary>
   /// Per-operation flags computed by OpenStreams and read by CloseStreams, telling whether the
   /// current input and output stream get closed afterwards.
   /// </summary>
   private bool closeInputAfterUse = false;
   private bool closeOutputAfterUse = false;

   public ElGamalProcessor(Object iControl, Object iEnclosingClass) : base(iEnclosingClass)
   {
      if(iControl is IErrorNotifier) {
         this.errorNotifier = (IErrorNotifier) iControl;
      }
      this.engine = new ElGamalEngine();
      this.closeInputStream = true;
      this.closeOutputStream = true;
      // Reset does not touch keySize or the close-stream settings, so those are set separately
      // around the call.
      this.Reset();
      this.keySize = 1024;
   }

   public byte[] GetInputBytes()
   {
      return this.inputData.GetBytes();
   }

   public void SetInputBytes(byte[] newValue)
   {
      this.inputData.SetBytes(newValue);
   }

   public byte[] GetOutputBytes()
   {
      return this.outputData.GetBytes();
   }

   public String GetInputFileName()
   {
      return this.inputFile.GetText();
   }

   public void SetInputFileName(String newValue)
   {
      this.inputFile.SetText(newValue);
   }

   public String GetOutputFileName()
   {
      return this.outputFile.GetText();
   }

   public void SetOutputFileName(String newValue)
   {
      this.outputFile.SetText(newValue);
   }

   public bool GetOverwrite()
   {
      return this.overwrite;
   }

   public void SetOverwrite(bool newValue)
   {
      this.overwrite = newValue;
   }

   public bool GetPemEncoded()
   {
      return this.pemEncoded;
   }

   public void SetPemEncoded(bool newValue)
   {
      this.pemEncoded = newValue;
   }

   public ElGamalKeyParameters GetKey()
   {
      return this.key;
   }

   public void SetKey(ElGamalKeyParameters newValue)
   {
      this.key = newValue;
   }

   public ElGamalKeyParameters GetRecipientKey()
   {
      return this.recipientKey;
   }

   public void SetRecipientKey(ElGamalKeyParameters newValue)
   {
      this.recipientKey = newValue;
   }

   protected internal override async System.Threading.Tasks.Task<String> ProcessAsync(PropertyRequest iRequest)
   {
      // Each recognized property reads its value when the request is empty and stores the given
      // value otherwise, then returns an empty string.
      if(iRequest.Matches("CloseInputStreamAfterProcessing"))
      {
         if(iRequest.IsEmpty())
         {
            return this.closeInputStream.ToString();
         }
         else
         {
            this.closeInputStream = iRequest.GetBoolValue();
         }
      }
      else if(iRequest.Matches("KeySize"))
      {
         if(iRequest.IsEmpty())
         {
            return this.keySize.ToString();
         }
         else
         {
            // The new size is only stored here; it reaches the engine when GenerateKeyAsync runs.
            this.keySize = iRequest.GetIntValue();
         }
      }
      else if(iRequest.Matches("CloseOutputStreamAfterProcessing"))
      {
         if(iRequest.IsEmpty())
         {
            return this.closeOutputStream.ToString();
         }
         else
         {
            this.closeOutputStream = iRequest.GetBoolValue();
         }
      }
      else if(iRequest.Matches("ExchangeAlgorithm"))
      {
         // A non-empty value for this property is accepted and ignored.
         if(iRequest.IsEmpty())
         {
            return "";
         }
      }
      else if(iRequest.Matches("SignatureAlgorithm"))
      {
         if(iRequest.IsEmpty())
         {
            // Only reading is supported; a set request is accepted without effect.
            return "http://www.w3.org/2000/09/xmldsig#elgamal";
         }
      }
      else
      {
         return await this.BaseProcessAsync(iRequest);
      }
      return "";
   }

   public async System.Threading.Tasks.Task GenerateKeyAsync()
   {
      BufferCipher.CheckLicense("ElGamal");
      try
      {
         // The size is applied before Initialize, and the generated parameters are stored in key,
         // not in recipientKey.
         this.SetEngineKeySize(this.keySize);
         this.engine.Initialize();
         KeyParameterSet parameters = this.engine.ExportParameters(true, false);
         this.key.LoadFromParameters(parameters);
      }
      catch(System.Security.Cryptography.CryptographicException cryptographicexception)
      {
         throw new ArchiveException(cryptographicexception);
      }
   }

   public async System.Threading.Tasks.Task DecryptAsync()
   {
      ByteBuffer3 input;
      ByteBuffer3 output;
      int half;
      BufferCipher.CheckLicense("ElGamal");
      input = new ByteBuffer3();
      output = new ByteBuffer3();
      half = 0;
      this.OpenStreams();
      try
      {
         try
         {
            await this.ReadAllAsync(input);
            if(this.pemEncoded)
            {
               // In PEM mode the whole input is treated as Base64 text and replaced by its decoded
               // bytes before the length check.
               BufferCipher.Base64Decode(input.GetText(), output);
               input.Assign(output.GetBytes(), output.GetLength());
               output.Reset();
            }
            // Encryption writes two blocks of equal width, so a valid message has even length. An
            // odd length fails with error 112 before the key is loaded.
            if(input.GetLength() % 2 == 1)
            {
               throw new ArchiveException(112, "Invalid input message length.");
            }
            // Example: 256 bytes of input give two 128-byte halves, the first passed as parts[0]
            // and the second as parts[1].
            half = input.GetLength() / 2;
            byte[][] parts = new byte[2][];
            parts[0] = new byte[half];
            parts[1] = new byte[half];
            System.Array.Copy(input.GetBytes(), 0, parts[0], 0, half);
            System.Array.Copy(input.GetBytes(), half, parts[1], 0, half);
            // Loading the key also sets keySize to the engine's size for that key.
            this.LoadKey();
            output.Append(this.engine.DecryptValue(parts));
            this.outputStream.Write(output.GetBytes());
         }
         catch(System.IO.IOException ioEx)
         {
            // I/O failures become error 104 with the original message; cryptographic failures are
            // wrapped as they are.
            throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.convertExceptionMessage(ioEx));
         }
         catch(System.Security.Cryptography.CryptographicException cEx)
         {
            throw new ArchiveException(cEx);
         }
      }
      finally
      {
         this.CloseStreams();
      }
   }

   public async System.Threading.Tasks.Task EncryptAsync()
   {
      byte[][] values;
      ByteBuffer3 buffer;
      int padding = 0;
      int size = 0;
      ByteBuffer3 encoded;
      BufferCipher.CheckLicense("ElGamal");
      buffer = new ByteBuffer3();
      this.OpenStreams();
      try
      {
         try
         {
            // The recipient key is imported first, so GetEngineKeySize below reflects its size.
            this.LoadRecipientKey();
            await this.ReadAllAsync(buffer);
            values = this.engine.EncryptValue(buffer.GetBytes());
            // Each engine value is padded or cut to the key size in bytes. With a 1024-bit key
            // that is 128 bytes per block, 256 bytes in all.
            size = this.GetEngineKeySize() / 8;
            encoded = new ByteBuffer3();
            for(int M = 0; M < 2; ++M)
            {
               buffer.Reset();
               // Example: a 127-byte value with size 128 gets padding 1 and one zero byte in
               // front. A longer value gives negative padding, and Remove drops that many bytes.
               padding = size - values[M].Length;
               if(padding > 0)
               {
                  buffer.AppendFill(padding, '\0');
               }
               buffer.Append(values[M], values[M].Length);
               if(padding < 0)
               {
                  buffer.Remove(-padding);
               }
               // With PEM encoding both blocks are collected and Base64-encoded together as one
               // string after the loop.
               if(this.pemEncoded)
               {
                  encoded.Append(buffer.GetBytes(), buffer.GetLength());
               }
               else
               {
                  this.outputStream.Write(buffer.GetBytes());
               }
            }
            if(this.pemEncoded)
            {
               buffer.Reset();
               BufferCipher.Base64Encode(encoded.GetBytes(), encoded.GetLength(), buffer);
               this.outputStream.Write(buffer.GetBytes());
            }
            encoded = null;
         }
         catch(System.IO.IOException ioEx)
         {
            throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.convertExceptionMessage(ioEx));
         }
         catch(System.Security.Cryptography.CryptographicException cEx)
         {
            throw new ArchiveException(cEx);
         }
      }
      finally
      {
         // This runs even when an operation fails, so internally opened streams are closed and
         // memory output is captured. OpenStreams sits outside the try and cleans up on its own
         // failure.
         this.CloseStreams();
      }
   }

   public async System.Threading.Tasks.Task ResetAsync()
   {
      this.Reset();
   }

   public async System.Threading.Tasks.Task SetInputAsync(ByteStream istream)
   {
      this.inputStream = istream;
   }

   public async System.Threading.Tasks.Task SetOutputAsync(ByteStream ostream)
   {
      this.outputStream = ostream;
   }

   protected internal void Reset()
   {
      // Caller-supplied streams are not cleared here, so they stay attached after a reset.
      this.engine.Initialize();
      this.key.ResetFields();
      this.recipientKey.ResetFields();
      this.inputData.Reset();
      this.outputData.Reset();
      this.inputFile.Reset();
      this.outputFile.Reset();
      this.overwrite = false;
      this.pemEncoded = false;
   }
   
   private void LoadKey()
   {
      // An empty key throws error 102 before the engine is touched.
      if(this.key.IsEmpty())
      {
         throw new ArchiveException(102, "No Key specified.");
      }
      KeyParameterSet km = new KeyParameterSet();
      this.key.SaveToParameters(km);
      try {
         this.engine.ImportParameters(km);
      }
      catch(System.Security.Cryptography.CryptographicException cEx) {
         throw new ArchiveException(cEx);
      }
      this.keySize = this.GetEngineKeySize();
   }
   
   private void LoadRecipientKey()
   {
      // Works like LoadKey but for the recipient key, whose import also overwrites keySize.
      if(this.recipientKey.IsEmpty())
      {
         throw new ArchiveException(102, "No RecipientKey specified.");
      }
      KeyParameterSet km = new KeyParameterSet();
      this.recipientKey.SaveToParameters(km);
      try {
         this.engine.ImportParameters(km);
      }
      catch(System.Security.Cryptography.CryptographicException cEx) {
         throw new ArchiveException(cEx);
      }
      this.keySize = this.GetEngineKeySize();
   }
   
   private void OpenStreams()
   {
      // The overwrite check applies only when output goes to a named file because no caller stream
      // is set. Error 111 then keeps an existing file from being replaced.
      if(this.outputStream == null && this.outputFile.GetLength() > 0 && !this.overwrite && BufferCipher.FileExists(this.outputFile.GetText()))
      {
         throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
      }
      this.closeInputAfterUse = false;
      this.closeOutputAfterUse = false;
      // Streams created here are always closed afterwards. A caller stream is closed only if its
      // close-after-processing setting is true; if not, it stays attached for the next call.
      if(this.inputStream == null) {
         this.closeInputAfterUse = true;
         if(this.inputFile.GetLength() > 0) {
            try {
               this.inputStream = new FileInputStream(this.inputFile.GetText());
            }
            catch(System.IO.FileNotFoundException fnf) {
               throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.convertExceptionMessage(fnf));
            }
         }
         else {
            this.inputStream = new ByteSource(this.inputData.GetBytes());
         }
      }
      else {
         this.closeInputAfterUse = this.closeInputStream;
      }

      if(this.outputStream == null) {
         this.closeOutputAfterUse = true;
         if(this.outputFile.GetLength() > 0) {
            try {
               this.outputStream = new ArchiveOutputStream(this.outputFile.GetText());
            }
            catch(System.IO.FileNotFoundException fnf) {
               // If the output file cannot be opened, the input stream is closed according to the
               // flag set above before the error is raised.
               this.CloseStreams();
               throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.convertExceptionMessage(fnf));
            }
            catch(System.Exception) {
               this.CloseStreams();
               throw;
            }
         }
         else {
            this.outputStream = new MemoryOutputStream();
         }
      }
      else {
         this.closeOutputAfterUse = this.closeOutputStream;
      }
   }
   
   private void CloseStreams()
   {
      try {
         if(this.closeInputAfterUse && this.inputStream != null) {
            this.inputStream.Close();
            this.inputStream = null;
         }
         if(this.closeOutputAfterUse && this.outputStream != null) {
            // Bytes written to an in-memory stream are copied into outputData before closing,
            // which is how GetOutputBytes receives results when no output file or stream is set.
            if(this.outputStream is MemoryOutputStream) {
               this.outputData.SetBytes(((MemoryOutputStream) this.outputStream).ToArray());
            }
            this.outputStream.Close();
            this.outputStream = null;
         }
      }
      catch(System.IO.IOException ) {
         throw new ArchiveException(304, "Error writing data.");
      }
   }
   
   private async System.Threading.Tasks.Task ReadAllAsync(ByteBuffer3 iBuf)
   {
      // Input is read in 256 KiB chunks and appended until a read returns zero or less, so the
      // whole input is held in memory.
      byte[] chunk = new byte[262144];
      int count = 0;
      do{
         count = await this.inputStream.ReadAsync(chunk);
         if(count > 0)
         {
            iBuf.Append(chunk, count);
         }
      }while(count > 0);
   }

   private int GetEngineKeySize()
   {
      return this.engine.KeySize;
   }
   
   private void SetEngineKeySize(int iKeySize)
   {
      try {
         this.engine.KeySize = iKeySize;
      }
      catch(System.Security.Cryptography.CryptographicException cEx) {
         throw new ArchiveException(cEx);
      }
   }

   public override void FireError(int iErrorCode, String iDescription)
   {
      // Errors are forwarded only when a notifier was found in the constructor.
      if(this.errorNotifier != null)
         this.errorNotifier.FireError(iErrorCode, iDescription);
   }

   private System.Threading.Tasks.Task<String> BaseProcessAsync(PropertyRequest iRequest)
   {
      return base.ProcessAsync(iRequest);
   }
}
}
