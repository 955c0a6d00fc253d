namespace SBOffice
{
   using System;
   using SBOfficeBinaryCore;
   using SBUtils;
   using System.IO;
   using SBOfficeCommon;

   // Moved here from officeprivateclasses.cs (issue 21, office signing).
   /* TElOfficeDataSpaceVersionInfo */
   internal class TElOfficeDataSpaceVersionInfo : TElOfficeBinaryObject
   {
      private string FFeatureIdentifier;

      public TElOfficeDataSpaceVersionInfo()
         :
         base()
      {
         // The default matches the only identifier that LoadFromStream accepts.
         FFeatureIdentifier = "Microsoft.Container.DataSpaces";
      }

      public override void Destroy()
      {
         SBUtils.__Global.ReleaseString(ref FFeatureIdentifier);
         base.Destroy();
      }

      /* TElOfficeDataSpaceVersionInfo.LoadFromStream */
      public override void LoadFromStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
         FFeatureIdentifier = this.ReadUnicodeString(Stream);
         // The comparison is exact and case-sensitive.
         if (FFeatureIdentifier != "Microsoft.Container.DataSpaces")
            throw new EElOfficeReadError((int)TSBOfficeError.InvalidDataSpacesFeatureIdentifier, "Invalid DataSpaces feature identifier");
         TSBOfficeVersion Ver = this.ReadVersion(Stream);
         // Only reader version 1.0 is accepted.
         if ((Ver.Major != 1) || (Ver.Minor != 0))
            throw new EElOfficeReadError((int)TSBOfficeError.InvalidDataSpacesReaderVersion, "Invalid DataSpaces reader version");
         // The two following versions are read only to advance the stream, and their values are
         // not checked.
         Ver = this.ReadVersion(Stream);        
         Ver = this.ReadVersion(Stream);        
      }

      /* TElOfficeDataSpaceVersionInfo.SaveToStream */
      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");
         // FeatureIdentifier is written as it stands. A value changed through the setter would be
         // rejected by this class's own LoadFromStream.
         this.WriteUnicodeString(Stream, FFeatureIdentifier);
         TSBOfficeVersion Ver = new TSBOfficeVersion();
         Ver.Major = 1;
         Ver.Minor = 0;
         // All three versions are always written as 1.0, whatever was read.
         this.WriteVersion(Stream, Ver);
         this.WriteVersion(Stream, Ver);
         this.WriteVersion(Stream, Ver);
      }

      /* TElOfficeDataSpaceVersionInfo.FeatureIdentifier */
      public string FeatureIdentifier
      {
         get
         {
            return FFeatureIdentifier;
         }
         set
         {
            FFeatureIdentifier = value;
         }
      }
   }
}
