using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XmlEncryption {
  /// <summary>
  /// The engine the OSDP (data protection) component creates (written from its callers): Protect and Unprotect
  /// through the framework's ProtectedData in the current user's scope, with Password as the optional entropy.
  /// The CNG protection descriptor (UseCNG) and the user prompt have no counterpart there and give error 702.
  /// </summary>
  internal sealed class ComponentEngine : CharsetProvider {
    private readonly IStreamEvents events;
    private string dataDescription = "", inputFile = "", outputFile = "", password = "", promptTitle = "", protectionDescriptor = "";
    private byte[] inputMessage = new byte[0], outputMessage = new byte[0];
    private bool overwrite, promptUser, useCng, useHex;
    private StreamAdapter inputStream, outputStream;

    public ComponentEngine(object owner, object syncRoot) : base(syncRoot) { events = owner as IStreamEvents; }

    public void SetCppBaseType(string value) { SetProductName(value); }
    public void SetCppKernelVersion(string value) { SetBuildNumber(value); }
    public string GetDataDescription() { return dataDescription; }
    public void SetDataDescription(string value) { dataDescription = value ?? ""; }
    public string GetInputFile() { return inputFile; }
    public void SetInputFile(string value) { inputFile = value ?? ""; }
    public byte[] GetInputMessageB() { return inputMessage; }
    public void SetInputMessageB(byte[] value) { inputMessage = value ?? new byte[0]; }
    public string GetOutputFile() { return outputFile; }
    public void SetOutputFile(string value) { outputFile = value ?? ""; }
    public byte[] GetOutputMessageB() { return outputMessage; }
    public bool GetOverwrite() { return overwrite; }
    public void SetOverwrite(bool value) { overwrite = value; }
    public string GetPassword() { return password; }
    public void SetPassword(string value) { password = value ?? ""; }
    public string GetPromptTitle() { return promptTitle; }
    public void SetPromptTitle(string value) { promptTitle = value ?? ""; }
    public bool GetPromptUser() { return promptUser; }
    public void SetPromptUser(bool value) { promptUser = value; }
    public string GetProtectionDescriptor() { return protectionDescriptor; }
    public void SetProtectionDescriptor(string value) { protectionDescriptor = value ?? ""; }
    public bool GetUseCNG() { return useCng; }
    public void SetUseCNG(bool value) { useCng = value; }
    public bool GetUseHex() { return useHex; }
    public void SetUseHex(bool value) { useHex = value; }
    public void SetInputStream(StreamAdapter stream) { inputStream = stream; }
    public void SetOutputStream(StreamAdapter stream) { outputStream = stream; }
    /// <summary>An error raised inside an event handler.</summary>
    public void RaiseLastError(EngineException error) { SetHandlerError(error); }

    public void Reset() {
      dataDescription = inputFile = outputFile = password = promptTitle = protectionDescriptor = "";
      inputMessage = new byte[0]; outputMessage = new byte[0];
      overwrite = promptUser = useCng = useHex = false;
      inputStream = outputStream = null;
    }

    public void Protect() {
      CheckSupported();
      byte[] data = ReadInput();
      byte[] blob = Run(() => ProtectedData.Protect(data, Entropy(), DataProtectionScope.CurrentUser));
      WriteOutput(useHex ? Encoding.ASCII.GetBytes(Base64Codec.HexEncode(blob, 0, blob.Length)) : blob);
    }

    public void Unprotect() {
      CheckSupported();
      byte[] blob = ReadInput();
      if (useHex) blob = Base64Codec.HexDecode(Encoding.ASCII.GetString(blob));
      WriteOutput(Run(() => ProtectedData.Unprotect(blob, Entropy(), DataProtectionScope.CurrentUser)));
    }

    private void CheckSupported() {
      if (useCng) throw new EngineException(702, "UseCNG is not supported on this platform.");
      if (promptUser) throw new EngineException(702, "PromptUser is not supported on this platform.");
    }

    private byte[] Entropy() { return password.Length == 0 ? null : StringCodec.StringToBytes(password, GetCharset()); }

    private static byte[] Run(Func<byte[]> operation) {
      try { return operation(); }
      catch (CryptographicException ex) { throw new EngineException(ex, 105, "Data protection failed: " + ex.Message); }
    }

    private byte[] ReadInput() {
      if (inputStream != null) {
        MemoryStream ms = new MemoryStream();
        byte[] buffer = new byte[8192];
        int n;
        while ((n = inputStream.Cu(buffer)) > 0) ms.Write(buffer, 0, n);
        return ms.ToArray();
      }
      if (inputFile.Length > 0) return File.ReadAllBytes(inputFile);
      return inputMessage;
    }

    private void WriteOutput(byte[] data) {
      if (outputStream != null) outputStream.sy(data);
      else if (outputFile.Length > 0) {
        if (File.Exists(outputFile) && !overwrite) throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
        File.WriteAllBytes(outputFile, data);
      }
      else outputMessage = data;
    }
  }
}
