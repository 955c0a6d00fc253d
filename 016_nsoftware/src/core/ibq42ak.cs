/*
 * Holds four filters and checks each incoming message against them, recording whether it matched;
 * it also collects lines into a log. db stores the message bytes and its three values, then sets
 * matched[0] when every filter whose b() is nonzero accepts its value through c(). The content
 * filter is instead tested against the result of parsing the message bytes. da appends lines to
 * the log, i() reads it back and j() starts a new one.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ibq42ak : ibq42ao {
    private ibq42m log = new ibq42m();
    private byte[] data;
    ibq42d secondFilter = ibq42d.a("");
    ibq42d thirdFilter = ibq42d.a("");
    ibq42d firstFilter = ibq42d.a("");
    ibq42d contentFilter = ibq42d.a("");
    ibq42d second = ibq42d.a("");
    ibq42d third = ibq42d.a("");
    ibq42d first = ibq42d.a("");
    ibq42d extra = ibq42d.a("");

    public void j() {
      // Replaces the log, so i() no longer returns lines added before this call.
      log = new ibq42m();
    }

    public ibq42d k() {
      ibq42d result = secondFilter;
      return result;
    }
    public void d(ibq42d value) {
      secondFilter = value;
    }

    public ibq42d b() {
      ibq42d result = thirdFilter;
      return result;
    }
    public void a(ibq42d value) {
      thirdFilter = value;
    }

    public ibq42d h() {
      ibq42d result = firstFilter;
      return result;
    }
    public void c(ibq42d value) {
      firstFilter = value;
    }

    public ibq42d g() {
      ibq42d result = contentFilter;
      return result;
    }
    public void b(ibq42d value) {
      contentFilter = value;
    }

    public byte[] a() {
      byte[] result = data;
      return result;
    }

    public ibq42d d() {
      ibq42d result = second;
      return result;
    }

    public ibq42d c() {
      ibq42d result = third;
      return result;
    }

    public ibq42d f() {
      ibq42d result = first;
      return result;
    }

    public ibq42d e() {
      ibq42d result = extra;
      return result;
    }

    public ibq42d i() {
      ibq42d result = log.b();
      return result;
    }

    /// <summary>
    /// The fields are stored before any early return, so a(), d(), c() and f() reflect the latest
    /// message even when it does not match; matched is a one-element array used as an output flag.
    /// </summary>
    public virtual void db(byte[] messageData, ibq42d firstValue, ibq42d secondValue, ibq42d thirdValue, bool[] matched) {
      data = messageData;
      first = firstValue;
      second = secondValue;
      third = thirdValue;

      if (matched[0]) {
        return;
      }

      // When all four filters have b() equal to zero, the message is never marked as matched.
      if (secondFilter.b() == 0 && thirdFilter.b() == 0 && firstFilter.b() == 0 && contentFilter.b() == 0) {
        return;
      }
      if (firstFilter.b() != 0 && !firstFilter.c(ibq42d.a(firstValue))) {
        return;
      }
      if (secondFilter.b() != 0 && !secondFilter.c(ibq42d.a(secondValue))) {
        return;
      }
      if (thirdFilter.b() != 0 && !thirdFilter.c(ibq42d.a(thirdValue))) {
        return;
      }
      if (contentFilter.b() != 0) {
        ibq42b4 parser = new ibq42b4(null, (Object)new Object());
        try {
          // A parse failure of type ibq42ez is ignored, so the content filter is still tested
          // against whatever ay() returns.
          parser.a((Object)messageData);
        } catch (ibq42ez) {
        }
        if (!contentFilter.c(parser.ay())) {
          return;
        }
      }
      matched[0] = true;
    }

    public virtual void da(ibq42d line) {
      // Each line is stored with "\r\n" appended.
      log.a(ibq42d.a(ibq42d.a(line, ibq42d.a("\r\n"))));
    }
  }
}
