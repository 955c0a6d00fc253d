/*
 * Email sensitivity levels, numbered as in HtmlmailerSensitivities, with zero meaning unspecified.
 */
namespace nsoftware.@async.GardeLia {
  public enum SmtpSensitivities
  {
    esUnspecified = 0,
    esPersonal = 1,
    esPrivate = 2,
    esCompanyConfidential = 3,
  }

}
