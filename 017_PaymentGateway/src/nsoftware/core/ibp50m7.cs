/*
 * Holds eleven strings and one flag. All of them are reset by a() to empty and false, and the
 * constructor calls a(). The public methods only read the fields; they are written directly
 * because the fields are protected internal. m() converts seven of the strings in place.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class ibp50m7 : ibp50jl {
    protected internal String amm;
    protected internal String amn;
    protected internal String amo;
    protected internal String amp;
    protected internal String amq;
    protected internal String f;
    protected internal String amr;
    protected internal String ams;
    protected internal String amt;
    protected internal String amu;
    protected internal String amv;
    protected internal bool amw = false;
    public ibp50m7(){
      this.a();

    }

    public bool o(){
      return amw;
    }

    public String n(){
      return amm;
    }

    public String e(){
      return amn;
    }

    public String p(){
      return amo;
    }

    public String l(){
      return amp;
    }

    public String h(){
      return amq;
    }

    public String c(){
      return f;
    }

    public String g(){
      return amr;
    }

    public String j(){
      return ams;
    }

    public String d(){
      return amt;
    }

    public String b(){
      return amu;
    }

    public String i(){
      return amv;
    }

    public Object k(){
      return MemberwiseClone();
    }

    /// <summary>
    /// The constructor calls this. Calling it again wipes every field, including the flag.
    /// </summary>
    protected internal void a(){
      amw = false;
      amm = "";
      amn = "";
      amo = "";
      amp = "";
      amq = "";
      f = "";
      amr = "";
      ams = "";
      amt = "";
      amu = "";
      amv = "";
    }

    /// <summary>
    /// Only amm, amn, amo, amp, ams, amu and amv go through Convert. amq, f, amr and amt keep their
    /// current text.
    /// </summary>
    protected internal void m(){
      amm = Convert(amm);
      amn = Convert(amn);
      amo = Convert(amo);
      amp = Convert(amp);
      ams = Convert(ams);
      amu = Convert(amu);
      amv = Convert(amv);
    }

    /// <summary>
    /// Each string is passed to ibp50eb.c with the fixed first argument 3, and the field is
    /// replaced with the result.
    /// </summary>
    private String Convert(String value){
      return ibp50eb.c(3, value);
    }
  }
}
