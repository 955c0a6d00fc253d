using System.Collections;
using System.Collections.Generic;

namespace CadesSigning {
   /// <summary>Represents a collection of PEM encoded cryptographic keys.</summary>
   [AttributeNames("CryptoKeyList", "CryptoKey")]
   public class CryptoKeyList : KeyListBase, IList {
      /// <summary>Used to create new lists of this type.</summary>
      /// <returns>A new list of this type.</returns>
      public override KeyListBase CreateList() {
         // Returns this concrete type so lists created through the base type stay CryptoKey lists.
         var newList = new CryptoKeyList();
         return newList;
      }

      /// <summary>Used to create a new PEM encoded cryptographic key.</summary>
      /// <returns>A new PEM encoded cryptographic key.</returns>
      public override SettingsItem CreateItem() {
         var newElement = new CryptoKey();
         return newElement;
      }

      /// <summary>PEM encoded cryptographic keys.</summary>
      public CryptoKey GetItem(int index) {
         // The cast throws InvalidCastException if the stored element is not a CryptoKey.
         return (CryptoKey)GetElementAt(index);
      }
      public CryptoKeyList() : base() { }

      public override void ResetKeys() {
         base.ResetKeys();
      }

      public override void AddChecked(KeyListBase o) {
         // Only another CryptoKeyList is accepted, so entries of any other list type are never
         // copied in; the check runs before the base copy so nothing is added on rejection.
         if (!(o is CryptoKeyList)) {
            ErrorUtils.ThrowInvalidListType();
         }
         base.AddChecked(o);
      }
    #region List members
      /// <summary>Direct access by index to PEM encoded cryptographic keys.</summary>
      /// <param name="index">PEM encoded cryptographic keys index.</param>
      public CryptoKey this[int index] {
         // The indexer is read-only; entries cannot be replaced through it.
         get { 
            return GetItem(index); 
         }
      }
    #endregion
   }
}
