/*
 * Base for the XML cipher streams: keeps the algorithm text in tempRawAlgorithmStr and sorts it
 * into the AES and GCM groups by V tests.
 */
namespace ipworksencryptprovider {
  internal class XmlCipherStream : QUz
  {
    protected internal jEW tempRawAlgorithmStr = new jEW();

    public XmlCipherStream(object sender, object parameter) : base(sender, parameter)
    {
    }

    /// <summary>
    /// Every GCM name also counts as AES, so callers that test isAES() first send GCM down the AES
    /// path.
    /// </summary>
    protected internal bool isAES()
    {
      return (V(tempRawAlgorithmStr.Q(), "AES128") ||
              V(tempRawAlgorithmStr.Q(), "AES192") ||
              V(tempRawAlgorithmStr.Q(), "AES256") ||
              isGCM());
    }

    protected internal bool isGCM()
    {
      return (V(tempRawAlgorithmStr.Q(), "AES128GCM") ||
              V(tempRawAlgorithmStr.Q(), "AES192GCM") ||
              V(tempRawAlgorithmStr.Q(), "AES256GCM"));
    }
  }
}
