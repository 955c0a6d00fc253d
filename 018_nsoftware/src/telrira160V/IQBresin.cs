/*
 * Defines field classes on the bases ppE, Hz and mq. ppJ and ppA hold text in h, and ppA accepts a
 * date only after rewriting it to YYYY-MM-DD. ppW is a boolean with a third, unset state that
 * prints as an element wrapped in oL() tags. ppH, ppC and piO keep items in the Dl list m: oR
 * appends one item parsed from text, count setters grow or trim the list, and oy joins the output
 * of every item whose oP() is true.
 */
using System;

namespace telrira160V
{
   internal sealed class ppJ : ppE
   {
      internal ppJ(object owner, string name, string tag, string defaultValue, int kind, int size, int flags): base(owner, name, tag, defaultValue, kind, size, flags)
      {
      }

      internal override string oy()
      {
         // When p() is false and h is empty, the result is "" either way, so both paths give h's
         // text.
         if (!p() && h.Length == 0)
         {
            return "";
         }
         return h;
      }
   }

   internal sealed class ppA : ppE
   {
      internal ppA()
      {
         k = "";
      }

      internal ppA(object owner, string name, string tag, string defaultValue, int kind, int size, int flags): base(owner, name, tag, defaultValue, kind, size, flags)
      {
         D = 0;
      }

      /// <summary>
      /// Rebuilds a date written month, day, year as year-month-day, zero-padding one-character
      /// month and day parts and putting "20" before a two-character year. For "3/7/24", first is 1
      /// and second is 3: both gaps are one character, and 6 - 3 = 3 marks a two-digit year, so all
      /// three prefixes apply.
      /// </summary>
      private string ReorderDate(string text, char separator)
      {
         string result = "";
         string year = "";
         string month = "";
         string day = "";
         int first = text.IndexOf(separator);
         int second = text.IndexOf(separator, first + 1);
         // With fewer than two separators, the text is returned unchanged and is then rejected by
         // the length and shape check in on.
         if (second == -1)
            return text;

         if (first == 1)
            month = "0";
         month = month + Jn.v(text, 0, first);
         if (second - first == 2)
            day = "0";
         day = day + Jn.v(text, first + 1, second);
         if (text.Length - second == 3)
            year = "20";
         year = year + Jn.S(text, second + 1);

         result = year + "-" + month + "-" + day;
         return result;
      }

      private string NormalizeDate(string text)
      {
         if (text.IndexOf('/') != -1)
            return ReorderDate(text, '/');

         // A '-' at index 0 to 2 marks month-first input such as "12-31-2024". A '-' at index 4,
         // as in "2024-12-31", is already in the target order and passes through.
         if (text.IndexOf('-') < 3 && text.IndexOf('-') > -1)
            return ReorderDate(text, '-');

         return text;
      }

      internal override void on(string text)
      {
         if (text == null)
            throw new CT(103, "Bad date format. Dates may be YYYY-MM-DD.");
         // Text equal to k is stored as given, with no trimming or check. The parameterless
         // constructor sets k to "".
         if (!text.Equals(k))
         {
            text = text.Trim();
            text = NormalizeDate(text);
            bool valid = true;
            // Only the shape is checked: four, two and two digits with '-' at 4 and 7. A value
            // such as "2024-13-40" passes.
            if (text.Length != 10)
               valid = false;
            else
            {
               for (int index = 0; index < 4; index++)
                  if (text[index] < '0' || text[index] > '9')
                     valid = false;
               for (int index = 5; index < 7; index++)
                  if (text[index] < '0' || text[index] > '9')
                     valid = false;
               for (int index = 8; index < 10; index++)
                  if (text[index] < '0' || text[index] > '9')
                     valid = false;
               if (text[4] != '-')
                  valid = false;
               if (text[7] != '-')
                  valid = false;
            }

            if (!valid)
               throw new CT(103, "Bad date format " + text + ". Dates may be YYYY-MM-DD.");
         }
         // Holds the trimmed, reordered form, so "3/7/24" is stored as "2024-03-07".
         h = text;
      }
   }

   internal sealed class ppW : Hz
   {
      /// <summary>
      /// 0 means unset, 1 true and 2 false. oq and oP both read this value.
      /// </summary>
      private int state = 0;
      private int initialState = 0;

      internal ppW()
      {
      }

      internal ppW(object owner, int initial, string name, string tag, int kind, int size, int flags): base(owner, name, tag, kind, size, flags)
      {
         state = initial;
         initialState = initial;
      }

      internal void c(int value)
      {
         // Only 0, 1 and 2 are accepted; 3 or -1 throws CT 104 with the field's oL() name.
         if (value < 0 || value >= 3)
         {
            int code = 104;
            object[] parts = new object[]{"Illegal value ", value,
" for enumerated field ", oL()};
            throw new CT(code, String.Concat(parts));
         }
         state = value;
         // v receives oP(), which is false only for the unset state. BZ changes state without this
         // call.
         v(oP());
      }

      internal override void BZ(string text)
      {
         // Null or empty text resets the field to unset rather than failing.
         if (text == null || text.Length == 0)
            state = 0;
         else
         switch (text[0])
         {
            case 'T':
            case 't':
            case '1':
               state = 1;
               return;

            case 'F':
            case 'f':
            case '0':
               state = 2;
               return;

            default:
               throw new CT(107, "Failure to parse " + text + " as boolean (must be 'true' or 'false')");
         }
      }

      internal override string oq()
      {
         switch (state)
         {
            case 0:
               return "";

            case 1:
               return "true";

            case 2:
               return "false";
         }

         return "";
      }

      internal int N()
      {
         return state;
      }

      internal override bool oP()
      {
         return state > 0;
      }

      internal override string oy()
      {
         // An unset field still emits its tags with empty content, for example an empty element
         // for state 0.
         return "<" + oL() + ">" + oq() + "</" + oL() + ">";
      }
   }

   internal sealed class ppH : mq
   {
      internal ppH(object owner, string name, string tag, string itemTag, string defaultValue, int kind, int size, int flags): base(owner, name, tag, itemTag, defaultValue, kind, size, flags)
      {
      }

      /// <summary>
      /// Creates the list on first use. Every new item is given "12.0" through p and O before its
      /// text is set.
      /// </summary>
      public override void oR(string text)
      {
         if (m == null) m = new Dl();
         ppx item = new ppx();
         item.p("12.0");
         item.O("12.0");
         item.M(text);
         m.Add(item);
      }

      internal override string oy()
      {
         if (m == null) return "";
         string result = "";
         for (int index = 0; index < m.K(); index++)
         {
            ppx item = (ppx)(m.u(index));
            if (!item.oP())
               continue;
            result = result + item.oy();
         }
         return result;
      }

      public int K()
      {
         return m == null ? 0 : m.K();
      }

      public void S(int count)
      {
         if (m == null) m = new Dl();
         // A negative gap trims the list to count. A positive gap appends that many items with the
         // same "12.0" setup as oR, but no text.
         int missing = count - K();
         if (missing < 0)
            m.J(count);
         while (missing > 0)
         {
            ppx item = new ppx();
            item.p("12.0");
            item.O("12.0");
            m.Add(item);
            missing--;
         }
      }

      public ppx G(int index)
      {
         // An index equal to K() or beyond is out of range for the list and yields null.
         if (index < 0 || index >= K())
            return null;
         return (ppx)(m.u(index));
      }

      public string v(int index)
      {
         ppx item = G(index);
         if (item == null)
            return "";
         return item.J();
      }

      public string J(int index)
      {
         ppx item = G(index);
         if (item == null)
            return "";
         return item.M();
      }

      /// <summary>
      /// Setters on an index outside 0 to K()-1 do nothing, because G returns null there.
      /// </summary>
      public void J(int index, string value)
      {
         ppx item = G(index);
         if (item != null)
            item.a(value);
      }

      public void O(int index, string value)
      {
         ppx item = G(index);
         if (item != null)
            item.M(value);
      }
   }

   internal sealed class ppC : mq
   {
      internal ppC(object owner, string name, string tag, string itemTag, string defaultValue, int kind, int size, int flags): base(owner, name, tag, itemTag, defaultValue, kind, size, flags)
      {
      }

      public override void oR(string text)
      {
         if (m == null) m = new Dl();
         // Each text becomes one Cn item; the list is created on the first call.
         m.Add(new Cn(text));
      }
   }

   internal sealed class piO : mq
   {
      public piO(object owner, string listName, string name, string tag, string itemTag, string defaultValue, int kind, int size, int flags): base(owner, name, tag, itemTag, defaultValue, kind, size, flags)
      {
         bdt = listName;
         // The list exists from construction, unlike in ppH and ppC, so the methods below use m
         // without null checks.
         m = new Dl();
      }

      internal override string oy()
      {
         if (m == null) return "";
         string result = "";
         for (int index = 0; index < m.K(); index++)
         {
            ppu item = (ppu)(m.u(index));
            if (!item.oP())
               continue;
            // Each item receives this field's bdw before rendering, so a later change to bdw
            // applies to all items.
            item.bdw = bdw;
            result = result + item.oy();
         }
         return result;
      }

      public override void oR(string text)
      {
         ppu item = new ppu(G(), "", I, I, f(), d(), H());
         item.BZ(text);
         m.Add(item);
      }

      public string S(int index)
      {
         // An index at or past the count reads as "" instead of failing.
         if (index >= m.K())
            return "";
         return ((ppu)m.S(index)).a();
      }

      public string G(int index)
      {
         if (index >= m.K())
            return "";
         return ((ppu)m.S(index)).b();
      }

      public void S(int index, string value)
      {
         // Writing past the end first grows the list to index + 1 items, so setting index 3 on an
         // empty list creates four items.
         if (index >= m.K())
            v(index + 1);
         ((ppu)(m.S(index))).J(value);
      }

      public void J(int index, string value)
      {
         if (index >= m.K())
            v(index + 1);
         ((ppu)(m.S(index))).O(value);
      }

      public void v(int count)
      {
         // A smaller count trims the list through m.J. A larger one appends blank ppu items until
         // the count matches.
         if (count < m.K())
         {
            m.J(count);
            return;
         }
         while (m.K() < count)
         {
            ppu item = new ppu(G(), "", bew, bew, f(), d(), H());
            m.Add(item);
         }
      }

      public int K()
      {
         return m.K();
      }
   }
}
