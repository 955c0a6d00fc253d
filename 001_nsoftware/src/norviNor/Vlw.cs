/*
 * Declares seven void members: four take a String, two take nothing, and one takes an int and a
 * string.
 */
using System;

namespace norviNor {
  internal interface Vlw {
    void uG(String value);
    void pq(String value);
    void WD(int server_Port,string server_Address);
    void un(String value);
    void po(String value);
    void Tz();
    void ur();
  }
}
