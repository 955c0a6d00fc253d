/*
 * Runs a WHOIS-style lookup over the connection members this class inherits. If no server is set
 * in U, DoQuery first queries the default host in j and scans each reply line in gyh for a "whois
 * server:" or "refer:" label to find the server to use. It then queries that server and appends
 * every reply line, plus CRLF, to lio. The busy flag f is set under the bgm lock and cleared in
 * the finally block. The overridden event hooks do nothing unless lip is set, and otherwise pass
 * their arguments on to it.
 */
using System;
using System.Threading.Tasks;

namespace nsoftware.IPWorksInternal {
  #pragma warning disable CS1591
  internal sealed partial class iinternic : cQ {
    public override async System.Threading.Tasks.Task Nj() {
      f = 0;
      U = "";
      j = "whois.internic.net";
      lio = new dSr();
    }

    public async System.Threading.Tasks.Task DoQuery(string query) {
      // A null query does nothing, and an empty one only calls jB; neither touches the busy flag.
      if (query == null) return;
      if (query.Length == 0) {
        await jB();
        return;
      }
      // The busy check and the claim of f happen together under bgm, so two overlapping calls
      // cannot both start; the loser gets error 531.
      lock(bgm) {
        if ((f) != (0))
          throw new dxQ(531, "Busy performing current action.");

      Ma();
      f = 1;
      D = query;
      }
      string target = U;
      try {
        if (target.Length == 0) {
          Mx(j);
          await b(true, true);
          // The server name is lowercased with the invariant culture, so "WHOIS.IANA.ORG" also
          // gets the bare query and the "refer:" label; other servers get "domain " before the
          // query.
          if ((j.ToLower(System.Globalization.CultureInfo.InvariantCulture)).Equals("whois.iana.org")) {
            await EC((dxa.so(query + "\r\n")));
          }
          else {
            await EC((dxa.so("domain " + query + "\r\n")));
          }
          // The scan uses a lowercased copy of each line. Lines without the label are skipped and
          // the next line is read.
          while (target.Length == 0) {
            await Bf();
            int q = -1;
            string label = "whois server:";
            if ((j.ToLower(System.Globalization.CultureInfo.InvariantCulture)).Equals("whois.iana.org")) {
              label = "refer:";
              q = (gyh.ToLower(System.Globalization.CultureInfo.InvariantCulture)).IndexOf("refer:",System.StringComparison.Ordinal);
            }
            else {
              q = (gyh.ToLower(System.Globalization.CultureInfo.InvariantCulture)).IndexOf("whois server:",System.StringComparison.Ordinal);
            }
            int a = 0;
            if ((q != (-1))) {
              try {
              // With "whois server:" at index 0, q becomes 13 and then moves past spaces and tabs.
              // Running off the end of the line is caught.
              q = q + label.Length;
              while ((gyh[q] == ' ' || gyh[q] == '\t')) {
                q++;
              }
              }
              catch (Exception) {
              }
              try {
              a = q;
              // The scan ends at the next space or tab, or at the end of the line, where the index
              // exception is caught.
              while ((gyh[a] != ' ' && gyh[a] != '\t')) {
                a++;
              }
              }
              catch (Exception) {
              }
              target = dxa.t(gyh, q, a);
            }
          }
          await b(false, true);
        }
        lio.Y(0);
        Mx(target);
        await BK();
        await EC((dxa.so(query + "\r\n")));
        try {
          while (NC()) {
            await Bf();
            lio.CL(gyh).CL("\r\n");
          }
        }
        catch (dxQ qb) {
          // Only error 32000 ends the read loop quietly; any other error propagates.
          if ((qb.b() != 32000)) {
            throw;
          }
        }
      }
      finally {
        // Disconnect errors are ignored so that f is always cleared.
        try {
          await b(false, true);
        }
        catch (dxQ) {}
        f = 0;
        ((Nr)this).J();
        // This throw replaces any exception still propagating from the try block.
        if (target.Length == 0) {
          throw new dxQ(125, "Can't find registrar server for domain. Please supply in the Server property.");
        }
      }
    }

    public override async System.Threading.Tasks.Task G(int statusCode, string description) {
      if ((lip != null))
        lip.U(statusCode, description);
    }

    public override void W(string field, int statusCode, string value, string extra) {
      if ((lip != null))
        lip.f(field, statusCode, value);
    }

    public override async System.Threading.Tasks.Task a(int statusCode, string description) {
      if ((lip != null))
        lip.j(statusCode, description);
    }

    public override void FireError(int errorCode, string description) {
      if ((lip != null))
        lip.M(errorCode, description);
    }

  }
  #pragma warning restore CS1591
}
