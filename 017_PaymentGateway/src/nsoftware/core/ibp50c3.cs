/*
 * Holds bank account details: account number, routing number, account type, holder name and check
 * number. Every constructor chains to the five-argument one, so the account type always passes
 * through the validating setter.
 */
using System;

namespace nsoftware.core {
  internal class ibp50c3 : ibp50jl {
    private String accountNumber = "";
    private String routingNumber = "";
    private int accountType = 0;
    private String holderName = "";
    private String checkNumber = "";
    public ibp50c3() : this("", "", 0, "", ""){
    }
    public ibp50c3(String number, String routing, int type) : this(number, routing, type, "", ""){
    }

    public ibp50c3(String number, String routing, int type, String name, String check){
      a(number);
      b(routing);
      a(type);
      c(name);
      d(check);
    }

    public Object e(){
      return MemberwiseClone();
    }

    public String b(){
      return accountNumber;
    }

    public String c(){
      return routingNumber;
    }

    public int a(){
      return accountType;
    }

    public String g(){
      return holderName;
    }

    public String d(){
      return checkNumber;
    }

    public void a(String value){
      accountNumber = value;
    }

    public void b(String value){
      routingNumber = value;
    }

    /// <summary>
    /// Only 0 and 1 are accepted. A value of 2 or -1 throws ibp50gv with code 503 and leaves the
    /// field unchanged.
    /// </summary>
    public void a(int value){
      if (!(value < 0 ? false : value < 2))
	throw new ibp50gv(503, "Invalid AccountType.");
      accountType = value;
    }

    public void c(String value){
      holderName = value;
    }

    public void d(String value){
      checkNumber = value;
    }
  }
}
