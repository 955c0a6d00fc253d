/*
 * Declares ten members, three of which return Task; callers must await these to observe failures.
 */
using System;
using System.Threading.Tasks;

namespace norviNor {
  internal interface XXi {
    void Be(String text);
    Task GV(String text);
    void Ga(String text);
    Task Gf(String text);
    void e(int code,String text);
    void Ba(String text);
    void GM(String text);
    void Bo();
    void BL();
    Task BC();
  }
}
