/*
 * Event data exposing an operation number, an identifier string and an arbitrary object, all
 * read-only. It also has a Charset property that handlers can both read and replace.
 */
namespace nsoftware.SecureBlackbox
{


   using System;
   using sbx220w;


   public class ImapclientSupercoreInterceptEventArgs : System.EventArgs
   {
      
      internal int _opId = 0;

      internal string _charset = null;

      internal string _id = null;

      internal object _obj = null;
      public int OpId {
         get {
            return(_opId);
         }
      }

      public string Id {
         get {
            return(_id);
         }
      }

      public object Obj {
         get {
            return(_obj);
         }
      }

      public string Charset {
         get {
            return(_charset);
         }
         set {
            _charset = value;
         }
      }

   }

}
