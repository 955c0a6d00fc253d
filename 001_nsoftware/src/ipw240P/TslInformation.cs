using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using nsoftware.IPWorks;

namespace ipw240p
{
  #region TslInformation
  /**
  * Holds TSL information.
  */
  internal abstract class TslInformation : huf, hip {

    protected internal virtual async Task<string> A(string tslLocation) {
      return await j(tslLocation);
    }

    /// <summary>
    /// Parses xmlData into a fresh entry. When a location is given and the entry's v() is true, it
    /// fetches the XML again through A and reparses it before storing. With an empty location, as D
    /// passes, no refetch happens.
    /// </summary>
    protected internal virtual async Task k(String tslLocation, String xmlData) {
      hih temp = new hih();
      temp.c(this, tslLocation);
      await temp.M(xmlData);
      if (tslLocation.Length > 0 && temp.v()) {
        String processedXmlData = await A(tslLocation);
        temp.c(this, tslLocation);
        await temp.M(processedXmlData);
      }
      hP(2, "TSL info: " + temp.ToString());
      StoreTsl(temp);
    }

    /// <summary>
    /// A cached entry whose v() is true is refetched in place, any other cached entry is left as
    /// is, and an oid not in the cache is fetched through j and parsed by k.
    /// </summary>
    public async Task I(string oid) {
      int tipid = FindTsl(oid);
      if (tipid >= 0) {
        hih tip = tslList[tipid];
        if (tip.v()) {
          hP(1, "Found cached but expired TSL for " + oid);
          await RefreshTsl(tipid);
        }
        else hP(1, "Found cached TSL for " + oid);
      }
      else {
        String xmlData = await j(oid);
        await k(oid, xmlData);
      }
    }

    public abstract Task<string> j(string tslLocation);

    public abstract void mN(string text);

    public abstract void hP(int level, string message);

    public abstract void mz(string message);

    /// <summary>
    /// The argument is passed to k as XML data with an empty location, so k never refetches.
    /// </summary>
    public async Task D(String tslLocation) {
       await k("", tslLocation);
    }

    public async Task<String> hW() {
      String[] tsts = {
      	"http://uri.etsi.org/TrstSvc/Svctype/CA/QC",
      	"http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC",
      	"http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL/QC",
      	"http://uri.etsi.org/TrstSvc/Svctype/TSA/QTST",
      	"http://uri.etsi.org/TrstSvc/Svctype/EDS/Q",
      	"http://uri.etsi.org/TrstSvc/Svctype/EDS/REM/Q",
      	"http://uri.etsi.org/TrstSvc/Svctype/PSES/Q",
        "http://uri.etsi.org/TrstSvc/Svctype/QESValidation/Q",
        "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSCDManagement/Q"};

      String[] stts = {
        "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted",
        "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel"};
	    	
      string result;
      result = await c(tsts, stts);
      return result;
    }
		
    public async Task<String> hm() {
      String[] stts = {
        "*"};
      // The single wildcard in both lists makes MatchesAny accept every service, so only the
      // country and v() filters apply.
      return await c(stts, stts);
    }
		
    /// <summary>
    /// After the pointer pass, each certificate string of a matching service is appended with a
    /// CRLF. An entry is used only when its country is accepted and its v() is false.
    /// </summary>
    public async Task<String> c(string[] stts, string[] tsts) {
      StringBuilder result = new StringBuilder();
      // The count is fixed before this pass, so entries added by ProcessPointers are not scanned
      // for pointers here. It is read again below so that those entries still reach the output.
      int count = tslList.Count;
      for (int i = 0; i < count; i++) {
         hih tip = tslList[i];
         if (tip.x()) {
           await ProcessPointers(tip.Q());
         }
      }
      count = tslList.Count;
      for (int i = 0; i < count; i++) {
        hih tip = tslList[i];
        if (IsCountryAccepted(tip.A()) && !tip.v())	{
          List<hid> tsps = tip.g();
          int counttsps = tsps.Count;
          for (int tspind = 0; tspind < counttsps; tspind++) {
            hid tsp = tsps[tspind];
            if(MatchesAny(tsp.g, stts) && MatchesAny(tsp.A, tsts)) {
              int countCert = tsp.c.Count;
              for (int certind = 0; certind < countCert; certind++)	{
                result.Append(tsp.c[certind]);
                result.Append("\r\n");
              }
            }
          }
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// A refresh can add entries, so the scan resets with a fresh count after each one. The
    /// refreshed set stops any key from being refreshed twice, which bounds the resets.
    /// </summary>
    public async Task hS() {
      int count = tslList.Count;
      HashSet<String> refreshed = new HashSet<String>();
      for (int i = 0; i < count; i++) {
        hih tip = tslList[i];
        String oid = tip.l();
        if (oid.Length > 0 && tip.v() && refreshed.Add(oid)) {
          await RefreshTsl(i);
          i = 0;
          count = tslList.Count;
        }
      }
    }

    /// <summary>
    /// A null list, or one holding only "*", accepts every country. Otherwise the normalized code
    /// must equal a listed code exactly, so "UK" matches a list containing "GB".
    /// </summary>
    private Boolean IsCountryAccepted(String country) {
      String code = NormalizeCountry(country);
      if (countries == null || ((countries.Length == 1) && countries[0].Equals("*"))) {
        return true;
      }
      for (int i = 0; i < countries.Length; i++) {
        if (countries[i].Equals(code)) {
          return true;
        }
      }
      return false;
    }
		
    private string NormalizeCountry(String country)	{
      if (country.Equals("EL")) {
        return "GR";
      }
      if (country.Equals("UK")) {
        return "GB";
      }
      return country;
    }
		
    private async Task ProcessPointers(List<hio> tspl) {
      int count = tspl.Count;
			
      for (int i = 0; i < count; i++) {
      	hio tpl = tspl[i];
      	if(IsCountryAccepted(tpl.q)) {
          String tpl_loc = tpl.r;
          // Only pointers with an empty MIME type or the TSL XML type, and a non-empty location,
          // are followed. A failure is logged through mz and the loop moves on to the next
          // pointer.
          if ((tpl.D.Equals("") || tpl.D.Equals("application/vnd.etsi.tsl+xml")) && tpl_loc.Length > 0) {
            try {
              await I(tpl_loc);
            } catch (Exception exc) {
              mz("Failed to process TSLLocation " + tpl_loc + " due to error: " + hua.l(exc));
            }
          }
        }
      }
    }
		
    private async Task RefreshTsl(int tipid) {
      hih tip = tslList[tipid];
      String oid = tip.l();
      String xmlData = await j(oid);
      await k(oid, xmlData);
    }
		
    /// <summary>
    /// Entries with an empty key are always appended, so they can pile up.
    /// </summary>
    private void StoreTsl(hih tip) {
      String oid = tip.l();
      if (oid.Length > 0) {
        int tipid = FindTsl(oid);
        if(tipid >= 0) {
          tslList[tipid] = tip;
          return;
        }
      }
      tslList.Add(tip);
    }
		
    /// <summary>
    /// A "*" anywhere in values matches any s. For s="x" and values {"a","*"}, it returns true at
    /// the second element.
    /// </summary>
    private Boolean MatchesAny(String s, String[] values) {
      for (int i = 0; i < values.Length; i++) {
        if (values[i].Equals("*") || values[i].Equals(s)) {
          return true;
        }
      }
      return false;
    }
		
    private int FindTsl(string type) {
      int count = tslList.Count;
      for (int i = 0; i < count; i++) {
        hih temp = tslList[i];
        if(temp.l().Equals(type)) {
          return i;
        }
      }
      return -1;
    }
		
    private List<hih> tslList = new List<hih>();
    private String[] countries = null;

  }
  #endregion TslInformation
}
