namespace App.OfficeEncryption {

/// <summary>
/// Text and Language arrive as raw bytes, with no decoding done here.
/// </summary>
public delegate void BannerHandler(object Sender, byte[] Text, byte[] Language);

} // end of namespace App.OfficeEncryption
