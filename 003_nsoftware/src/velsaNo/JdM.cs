/*
 * Delegate receiving the sender, a data type, string data and its length.
 */
namespace velsaNo {
  public delegate void JdM(object Sender, int DataType, string Data, int DataLength);
}
