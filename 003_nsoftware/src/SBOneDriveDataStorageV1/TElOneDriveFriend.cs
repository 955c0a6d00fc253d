/*
 * Holds a OneDrive friend's id and name read from a JSON object, with copy, clone and clear
 * helpers that work on those two strings.
 */
using System;
using SBJSON;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBOneDriveDataStorageV1
{
  public class TElOneDriveFriend : TSBDisposableBase
  {
    protected internal string FID;
    protected internal string FName;
    /// <summary>
    /// Missing keys yield empty strings instead of null.
    /// </summary>
    protected internal void Load(TElJsonObject Data) 
    {
      FID = Data.GetStringValue("id", String.Empty);
      FName = Data.GetStringValue("name" , String.Empty);
    }

    public TElOneDriveFriend() 
    {
      FID = String.Empty;
      FName = String.Empty;
    }

    public override void Destroy()
    {
      // Both strings are released before the base class tears down.
      ReleaseString(ref FID);
      ReleaseString(ref FName);

      base.Destroy();
    }

    public void Assign(TElOneDriveFriend Source) 
    {
      FID = Source.FID;
      FName = Source.FName;
    }

    public void Clear() 
    {
      SetLength(ref FID, 0);
      SetLength(ref FName, 0);
    }

    /// <summary>
    /// Copies the fields directly into a new instance without going through Assign.
    /// </summary>
    public TElOneDriveFriend Clone() 
    {
      TElOneDriveFriend oneDriveFriend = new TElOneDriveFriend();
      oneDriveFriend.FID = FID;
      oneDriveFriend.FName = FName;
      return oneDriveFriend;
    }

    public string ID 
    {
      get 
      {
        return FID;
      }
    }

    public string Name 
    {
      get 
      {
        return FName;
      }
    }
  }
}
