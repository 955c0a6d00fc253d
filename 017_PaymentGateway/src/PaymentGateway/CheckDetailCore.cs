using System;

namespace PaymentGateway {
  /// <summary>One check (or credit) of a bundle: MICR line, amount, BOFD addendum data and the two image views.</summary>
  internal class CheckDetailCore : ICloneable {
    private string amount = "", auxOnUs = "", processingCode = "", routing = "", onUs = "", sequence = "", payee = "";
    private string bofdRouting = "", bofdAccount = "", bofdBranch = "", bofdConversion = "", bofdCorrection = "";
    private string imageCreatorRouting = "", frontFile = "", backFile = "", frontDate = "", backDate = "", frontReference = "", backReference = "";
    private byte[] frontData, backData;
    private int imageFormat, compression;
    private bool truncator, canRecreate, credit;

    public object Clone() { return MemberwiseClone(); }
    public string GetCharset() { return "iso-8859-1"; }

    public string GetAmount() { return amount; }
    public void SetAmount(string value) { amount = value; }
    public string GetMICRAuxOnUs() { return auxOnUs; }
    public void SetMICRAuxOnUs(string value) { auxOnUs = value; }
    public string GetMICRProcessingCode() { return processingCode; }
    public void SetMICRProcessingCode(string value) { processingCode = value; }
    public string GetMICRRoutingNumber() { return routing; }
    public void SetMICRRoutingNumber(string value) { routing = value; }
    public string GetMICROnUs() { return onUs; }
    public void SetMICROnUs(string value) { onUs = value; }
    public string GetSequenceNumber() { return sequence; }
    public void SetSequenceNumber(string value) { sequence = value; }
    public string GetPayeeName() { return payee; }
    public void SetPayeeName(string value) { payee = value; }
    public bool IsCredit() { return credit; }
    public void SetCredit(bool value) { credit = value; }

    public string GetBOFDRoutingNumber() { return bofdRouting; }
    public void SetBOFDRoutingNumber(string value) { bofdRouting = value; }
    public string GetBOFDAccountNumber() { return bofdAccount; }
    public void SetBOFDAccountNumber(string value) { bofdAccount = value; }
    public string GetBOFDBranch() { return bofdBranch; }
    public void SetBOFDBranch(string value) { bofdBranch = value; }
    public string GetBOFDConversionIndicator() { return bofdConversion; }
    public void SetBOFDConversionIndicator(string value) { bofdConversion = value; }
    public string GetBOFDCorrectionIndicator() { return bofdCorrection; }
    public bool GetBOFDTruncator() { return truncator; }
    public void SetBOFDTruncator(bool value) { truncator = value; }

    public string GetImageCreatorRoutingNumber() { return imageCreatorRouting; }
    public void SetImageCreatorRoutingNumber(string value) { imageCreatorRouting = value; }
    public int GetImageFormat() { return imageFormat; }
    public void SetImageFormat(int value) { imageFormat = value; }
    public int GetImageCompression() { return compression; }
    public void SetImageCompression(int value) { compression = value; }
    public bool GetCanRecreateImages() { return canRecreate; }
    public void SetCanRecreateImages(bool value) { canRecreate = value; }

    // Front image view.
    public string GetFrontImageFilename() { return frontFile; }
    public void SetFrontImageFilename(string value) { frontFile = value; }
    public string GetFrontImageCreationDate() { return frontDate; }
    public void SetFrontImageCreationDate(string value) { frontDate = value; }
    public string GetFrontImageReferenceKey() { return frontReference; }
    public void SetFrontImageReferenceKey(string value) { frontReference = value; }
    public byte[] GetFrontImageData() { return frontData; }
    public void SetFrontImageData(byte[] value) { frontData = value; }
    public void SetFrontImageData(byte[] data, int offset, int length) { frontData = Slice(data, offset, length); }
    public int GetFrontImageLength() { return frontData == null ? 0 : frontData.Length; }

    // Back image view.
    public string GetBackImageFilename() { return backFile; }
    public void SetBackImageFilename(string value) { backFile = value; }
    public string GetBackImageCreationDate() { return backDate; }
    public void SetBackImageCreationDate(string value) { backDate = value; }
    public string GetBackImageReferenceKey() { return backReference; }
    public void SetBackImageReferenceKey(string value) { backReference = value; }
    public byte[] GetBackImageData() { return backData; }
    public void SetBackImageData(byte[] value) { backData = value; }
    public void SetBackImageData(byte[] data, int offset, int length) { backData = Slice(data, offset, length); }
    public int GetBackImageLength() { return backData == null ? 0 : backData.Length; }

    private static byte[] Slice(byte[] data, int offset, int length) {
      byte[] copy = new byte[length];
      Array.Copy(data, offset, copy, 0, length);
      return copy;
    }
  }
}
