/*
 * Defines an exception whose constructors pass an integer code, message and optional extra
 * integers unchanged to ESecureBlackboxError.
 */
using System;
using SBBaseClasses;

namespace sbx220x
{
  internal class ArchiverException : ESecureBlackboxError
  {
    public ArchiverException(int code, String message) : base(code, message) { }
    public ArchiverException(int code, int param, String message, int arg) : base(code, param, message, arg) { }
  };
}
