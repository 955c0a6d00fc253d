/*
 * Declares two query members, one returning a string array and one returning a bool.
 */
namespace norviNor {
  internal interface XaO {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
