namespace nsoftware.IPWorksEncrypt {
   /// <summary>Specifies which cipher mode should be used.</summary>
   public enum CASTCipherModes {
      /// <summary>Encrypts data in fixed blocksizes in a chain (default).</summary>
      cmCBC,
      /// <summary>Encrypts data in fixed blocksizes individually.</summary>
      cmECB,
      /// <summary>Best suited for encrypting small units of data.  Uses simpler, faster computations than feedback mode.</summary>
      cmOFB,
      /// <summary>More suited for encrypting small units of data.  Uses simpler, faster computations than CBC.</summary>
      cmCFB,
      /// <summary>This mode (known as CBC with CipherText Stealing) is identical to CBC, if your data is block size in length.<para>If your data is not block sized in length, CTS carries the cipher from the second to last block through the last block.</para></summary>
      cmCTS,
      /// <summary>This mode is the same as OFB except it only supports a feedback size of 8.</summary>
      cm8OFB,
      /// <summary>This mode is the same as CFB except it only supports a feedback size of 8.</summary>
      cm8CFB = 7
   }
}
