namespace Core {
  /// <summary>
  /// Apart from success at zero, the codes count up from 17825793, which is 0x01100001. So each is
  /// 0x01100000 plus a small index. Index 8 (17825800) is not used, and the list resumes at
  /// 17825801. New codes should keep this base to stay in the same group.
  /// </summary>
  public class ErrorCodes {

    /// <summary>
    /// <para>Success.</para>
    /// </summary>
    public const int SB_ERROR_DC_SERVER_SUCCESS = 0;

    /// <summary>
    /// <para>No request was received.</para>
    /// </summary>
    public const int SB_ERROR_DC_SERVER_NO_INPUT = 17825793;

    /// <summary>
    /// <para>Incorrect request format.</para>
    /// </summary>
    public const int SB_ERROR_DC_SERVER_WRONG_INPUT = 17825794;

    /// <summary>
    /// <para>Storage type is not supported.</para>
    /// </summary>
    public const int SB_ERROR_DC_UNSUPPORTED_STORAGE = 17825795;

    /// <summary>
    /// <para>Unsupported certificate format.</para>
    /// </summary>
    public const int SB_ERROR_DC_UNSUPPORTED_CERT_FORMAT = 17825796;

    /// <summary>
    /// <para>PKCS#11 slot not found.</para>
    /// </summary>
    public const int SB_ERROR_DC_PKCS11_SLOT_NOT_FOUND = 17825797;

    /// <summary>
    /// <para>Bad credentials.</para>
    /// </summary>
    public const int SB_ERROR_DC_BAD_CREDENTIALS = 17825798;

    /// <summary>
    /// <para>A required private key is not available.</para>
    /// </summary>
    public const int SB_ERROR_DC_NO_SIGNING_KEY = 17825799;

    /// <summary>
    /// <para>Invalid request format.</para>
    /// </summary>
    public const int SB_ERROR_INVALID_REQUEST_FORMAT = 17825801;

    /// <summary>
    /// <para>No response was generated.</para>
    /// </summary>
    public const int SB_ERROR_DC_SERVER_NO_OUTPUT = 17825802;
  }
}
