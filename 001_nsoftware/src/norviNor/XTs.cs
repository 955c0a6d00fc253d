/*
 * Declares a delegate that maps one object to another object.
 */
namespace norviNor {
  internal delegate object XTs(object opaque);
}
