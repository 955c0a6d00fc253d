/*
 * Selects a symmetric cipher algorithm by numeric id and adds one property, "TeaAlgorithm", to the
 * base cipher's property handling. Every other property request passes to the base class.
 */
using System;

namespace XmlEncryption {
internal sealed class CipherSettingsProcessor : SymmetricCipher
{
   public CipherSettingsProcessor(Object iControl, Object iEnclosingClass) : base(iControl, iEnclosingClass, 0)
   {}

   public void SetAlgorithm(int newValue)
   {
      // Reinitialization happens only when the id actually changes, so setting the current id
      // again keeps the existing algorithm state.
      if(this.GetAlgorithmId() != newValue)
      {
         SetAlgorithmId(newValue);
         InitializeAlgorithm();
      }
   }
   
   public int GetAlgorithm()
   {
      return GetAlgorithmId();
   }

   /// <summary>
   /// Returns the key size for the chosen encryption algorithm.
   /// </summary>
   public override int GetDefaultKeySize()
   {
      int alg = GetAlgorithm();
      // Ids 1, 5, 6 and 8 map to fixed sizes here; any other id, for example 3, falls through to
      // the base class default.
      switch(alg)
      {
         case 1:
            return 448;
         case 5:
            return 128;
         case 6:
            return 2048;
         case 8:
            return 192;
      }
      return base.GetDefaultKeySize();
   }
   
   protected internal override async System.Threading.Tasks.Task<String> ProcessPropertyAsync(PropertyRequest iRequest)
   {
      if(iRequest.Matches("TeaAlgorithm"))
      {
         // An empty request reads the current variant. A non-empty request stores its integer
         // value, and the method then returns an empty string.
         if(iRequest.IsEmpty())
         {
            return this.GetTeaVariant().ToString();
         }
         else
         {
            this.SetTeaVariant(iRequest.GetIntValue());
         }
      }
      else
      {
         return await this.BaseProcessPropertyAsync(iRequest);
      }
      return "";
   }
   
   private System.Threading.Tasks.Task<String> BaseProcessPropertyAsync(PropertyRequest iRequest)
   {
      return base.ProcessPropertyAsync(iRequest);
   }
}
}
