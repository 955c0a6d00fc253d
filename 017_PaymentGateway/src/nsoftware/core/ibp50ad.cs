/*
 * Holds a customer record of thirteen strings, all set to empty on construction. It converts to
 * and from an EPCustomer XML fragment. Output goes through AppendElement, which drops empty
 * fields. Input goes through ReadValue, one path per field. The additionalInfo field is set and
 * read only through its accessors and is not part of the XML form.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ibp50ad : ibp50jl {
    private String fullName;
    private String firstName;
    private String lastName;
    private String address;
    private String additionalInfo;
    private String city;
    private String state;
    private String country;
    private String zip;
    private String email;
    private String fax;
    private String phone;
    private String id;
    /// <summary>
    /// Calling every setter leaves every field empty instead of null, so a fresh record serializes
    /// to just the opening and closing tags.
    /// </summary>
    public ibp50ad(){
      h("");
      e("");
      f("");
      n("");
      b("");
      this.a("");
      d("");
      j("");
      g("");
      c("");
      k("");
      m("");
      l("");
    }

    public void h(String value){
      fullName = value;
    }

    public void e(String value){
      firstName = value;
    }

    public void f(String value){
      lastName = value;
    }

    public void n(String value){
      address = value;
    }

    public void b(String value){
      additionalInfo = value;
    }

    public void a(String value){
      city = value;
    }

    public void d(String value){
      state = value;
    }

    public void j(String value){
      zip = value;
    }

    public void g(String value){
      country = value;
    }

    public void c(String value){
      email = value;
    }

    public void k(String value){
      fax = value;
    }

    public void m(String value){
      phone = value;
    }

    public void l(String value){
      id = value;
    }

    public String n(){
      return fullName;
    }

    public String j(){
      return firstName;
    }

    public String m(){
      return lastName;
    }

    public String e(){
      return address;
    }

    public String c(){
      return additionalInfo;
    }

    public String d(){
      return city;
    }

    public String p(){
      return state;
    }

    public String h(){
      return zip;
    }

    public String b(){
      return country;
    }

    public String l(){
      return email;
    }

    public String g(){
      return fax;
    }

    public String a(){
      return phone;
    }

    public String i(){
      return id;
    }

    /// <summary>
    /// Elements always come out in this fixed order, with no separators between them. With only
    /// City set to "Paris", the result is
    /// "&lt;EPCustomer&gt;\n&lt;City&gt;Paris&lt;/City&gt;&lt;/EPCustomer&gt;". The only newline
    /// comes after the opening tag.
    /// </summary>
    public String o(){
      nsoftware.core.j2cs.ibp50n builder = new nsoftware.core.j2cs.ibp50n();
      builder.a("<EPCustomer>\n");
      AppendElement(builder, "Address", e());
      AppendElement(builder, "City", d());
      AppendElement(builder, "Country", this.b());
      AppendElement(builder, "Email", l());
      AppendElement(builder, "Fax", g());
      AppendElement(builder, "FirstName", j());
      AppendElement(builder, "Id", i());
      AppendElement(builder, "LastName", m());
      AppendElement(builder, "Phone", this.a());
      AppendElement(builder, "State", p());
      AppendElement(builder, "Zip", h());
      AppendElement(builder, "FullName", n());
      builder.a("</EPCustomer>");
      return builder.a();
    }

    /// <summary>
    /// Null or empty input leaves every field as it was. Otherwise all twelve XML-backed fields are
    /// overwritten, and an element that is missing gets ReadValue's fallback.
    /// </summary>
    public void i(String xml){
      if (xml == null || xml.Length == 0)
	return;
      // The reader is built with a null first argument and a fresh placeholder object. Its c(true)
      // option is set before s(xml) hands it the document.
      ibp50j6 reader = new ibp50j6(null, new Object());
      reader.c(true);
      reader.s(xml);
      n(ReadValue(reader, "/EPCustomer/Address"));
      this.a(ReadValue(reader, "/EPCustomer/City"));
      g(ReadValue(reader, "/EPCustomer/Country"));
      c(ReadValue(reader, "/EPCustomer/Email"));
      k(ReadValue(reader, "/EPCustomer/Fax"));
      e(ReadValue(reader, "/EPCustomer/FirstName"));
      l(ReadValue(reader, "/EPCustomer/Id"));
      f(ReadValue(reader, "/EPCustomer/LastName"));
      m(ReadValue(reader, "/EPCustomer/Phone"));
      d(ReadValue(reader, "/EPCustomer/State"));
      j(ReadValue(reader, "/EPCustomer/Zip"));
      h(ReadValue(reader, "/EPCustomer/FullName"));
    }

    /// <summary>
    /// MemberwiseClone copies the field references. Because strings are immutable, setting a field
    /// on the copy does not affect the original.
    /// </summary>
    public Object k(){
      return MemberwiseClone();
    }

    /// <summary>
    /// Null and empty values are skipped. Values are escaped for XML before they are appended.
    /// </summary>
    private static void AppendElement(nsoftware.core.j2cs.ibp50n builder, String name, String value){
      if (value == null || value.Length == 0)
	return;
      builder.a("<");
      builder.a(name);
      builder.a(">");
      // Escape replaces the five XML special characters with entities, so "A&B" is written as
      // "A&amp;B".
      builder.a(System.Security.SecurityElement.Escape(value));
      builder.a("</");
      builder.a(name);
      builder.a(">");
    }

    /// <summary>
    /// Returns the reader's current text only when r(path) succeeds. Otherwise it returns the
    /// shared constant ibp50fi.ho.
    /// </summary>
    private static String ReadValue(ibp50j6 reader, String path){
      return reader.r(path) ? reader.aa() : ibp50fi.ho;
    }
  }
}
