/*
 * Holds card details: the number, CVV data, expiration month and year, card type and CVV
 * indicator. Setters check ranges and throw ibp50gv on bad values. g() writes an EPCardType
 * fragment. a(String) reads one back, running each value through the same setters.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ibp50ec : ibp50jl {
    private String number;
    private String cvvData;
    private int expMonth = 0;
    private int expYear = 0;
    private int cardType = 0;
    private int cvvIndicator = 0;
    /// <summary>
    /// By default the month is 1, the year is 0, and the number and CVV are empty.
    /// </summary>
    public ibp50ec() : this("", 1, 0, ""){
    }
    public ibp50ec(String cardNumber, int month, int year) : this(cardNumber, month, year, ""){
    }

    public ibp50ec(String cardNumber, int month, int year, String cvv){
      c(cardNumber);
      d(month);
      a(year);
      b(cvv);
    }

    /// <summary>
    /// A null number is treated as empty, which resets the card type to 0. A non-empty number is
    /// stored in the form returned by ibp50au.c. The card type is then derived from that form and
    /// passed through c(int), which can throw code 507.
    /// </summary>
    public void c(String value){
      ibp50au cardInfo;
      if (value == null)
	value = "";
      if (value == null || value.Length == 0) {
	number = "";
	cardType = 0;
      } else {
	cardInfo = new ibp50au();
	number = ibp50au.c(value);
	c(ibp50au.b(number));
      }
    }

    /// <summary>
    /// -1 is accepted without the 1–12 check.
    /// </summary>
    public void d(int value){
      if (value == -1) {
	expMonth = value;
      } else {
	if (value < 1 || value > 12)
	  throw new ibp50gv(505, "Invalid expiration month. (Must be between 1 and 12).");
	expMonth = value;
      }
    }

    /// <summary>
    /// A four-digit year is cut to two digits, so 2027 is stored as 27. Values from 0 to 99 are
    /// stored unchanged, -1 is kept, and anything else, such as 150 or 1999, throws code 505.
    /// </summary>
    public void a(int value){
      if (value == -1) {
	expYear = -1;
      } else {
	if (value >= 2000 && value <= 2099)
	  value -= 2000;
	if (value < 0 || value > 99)
	  throw new ibp50gv(505, "Invalid expiration year (must be between 2000 and 2099).");
	expYear = value;
      }
    }

    /// <summary>
    /// The value must not be null. Setting the CVV also sets the indicator: 1 when the CVV is
    /// non-empty, 0 when it is empty.
    /// </summary>
    public void b(String value){
      cvvData = value;
      if (value.Length == 0)
	cvvIndicator = 0;
      else
	cvvIndicator = 1;
    }

    /// <summary> Set credit card type.
    /// </summary>
    public void c(int value){
      // Accepts 0 through 17.
      if (!(value < 0 ? false : value < 18))
	throw new ibp50gv(507, "Invalid card type.");
      cardType = value;
    }

    /// <summary>
    /// Accepts 0 through 3. This overrides the indicator that b(String) set.
    /// </summary>
    public void b(int value){
      if (!(value < 0 ? false : value < 4))
	throw new ibp50gv(503, "Invalid enumeration for CVVIndicator.");
      cvvIndicator = value;
    }

    public String c(){
      return number;
    }

    public String e(){
      return cvvData;
    }

    public int a(){
      return expMonth;
    }

    public int i(){
      return expYear;
    }

    public int b(){
      return cardType;
    }

    public int d(){
      return cvvIndicator;
    }

    /// <summary>
    /// The integer fields always appear, even when 0, because their text is never empty. An empty
    /// number or CVV is left out.
    /// </summary>
    public String g(){
      nsoftware.core.j2cs.ibp50n builder = new nsoftware.core.j2cs.ibp50n();
      builder.a("<EPCardType>\n");
      builder.a(FormatElement("Number", this.c()));
      builder.a(FormatElement("CVV2Data", e()));
      builder.a(FormatElement("CVVIndicator", d()));
      builder.a(FormatElement("ExpMonth", this.a()));
      builder.a(FormatElement("ExpYear", i()));
      builder.a(FormatElement("CardType", this.b()));
      builder.a("</EPCardType>");
      return builder.a();
    }

    /// <summary>
    /// The reading order matters. c(String) sets a card type from the number, and the CardType
    /// element then replaces it. A missing or zero CardType falls back to the Type element.
    /// CVVIndicator also replaces the value implied by CVV2Data. A missing ExpMonth reads as 0,
    /// which d rejects.
    /// </summary>
    public void a(String xml){
      ibp50j6 reader;
      if (xml.Length == 0) {
	c("");
	b("");
	d(1);
	a(0);
	c(0);
      } else {
	reader = new ibp50j6(null, this);
	reader.c(true);
	reader.s(xml);
	c(ReadString(reader, "/EPCardType/Number"));
	b(ReadString(reader, "/EPCardType/CVV2Data"));
	b(ReadInt(reader, "/EPCardType/CVVIndicator"));
	d(ReadInt(reader, "/EPCardType/ExpMonth"));
	a(ReadInt(reader, "/EPCardType/ExpYear"));
	c(ReadInt(reader, "/EPCardType/CardType"));
	if (this.b() == 0) {
	  c(ReadInt(reader, "/EPCardType/Type"));
	}
      }
    }

    public Object h(){
      return MemberwiseClone();
    }

    private String FormatElement(String name, int value){
      return FormatElement(name, "" + value);
    }

    private String FormatElement(String name, String value){
      if (value.Length == 0)
	return "";
      else
	return "  <" + name + ">" + value + "</" + name + ">\n";
    }

    /// <summary>
    /// A missing or non-numeric element reads as 0.
    /// </summary>
    private int ReadInt(ibp50j6 reader, String path){
      try {
	return Int32.Parse(ReadString(reader, path));
      } catch (Exception) {
	return 0;
      }
    }

    /// <summary>
    /// Returns empty when l(path) is false or the reader throws ibp50gv. Otherwise it positions the
    /// reader with t(path) and returns its text.
    /// </summary>
    private String ReadString(ibp50j6 reader, String path){
      try {
	if (!reader.l(path))
	  return "";
	reader.t(path);
	return reader.aa();
      } catch (ibp50gv) {
	return "";
      }
    }
  }
}
