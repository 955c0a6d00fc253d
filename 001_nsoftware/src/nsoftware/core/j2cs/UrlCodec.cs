/*
 * Passes strings to HttpUtility.UrlEncode, which writes spaces as '+' and percent-encodes unsafe
 * characters.
 */
using System;
using System.Web;

namespace nsoftware.core.j2cs {
  internal class UrlCodec {
    static internal String UrlEncode(String value) {
      return HttpUtility.UrlEncode(value);
    }
  }
}
