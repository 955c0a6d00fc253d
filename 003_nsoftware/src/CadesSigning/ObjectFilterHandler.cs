/*
 * Maps one object to another; the signature puts no limit on either.
 */
namespace CadesSigning
{
public delegate object ObjectFilterHandler(object o);
}
