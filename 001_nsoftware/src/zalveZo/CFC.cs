/*
 * Holds one content-type entry read from a CbC element. It records whether the element's y() is
 * "Override", and keeps its Extension or PartName child as the file name and its ContentType child
 * as the content type.
 */
#pragma warning disable warnings
using System;
namespace zalveZo
{
  using Convert = System.Convert;

  internal sealed class CFC{

    #region Fields
    public bool _isoverride;
    public string _filename;
    public string _contenttype;

    #endregion

    #region Constructor / Destructor

    public CFC(){
      
    }

    public CFC(CbC c){
      if (c.y().Equals("Override"))
      {
        this._isoverride = true;
      }

      // When several items match, the last one wins, and Extension and PartName write the same
      // field.
      for (int i = 0 ; i < c.kli.Count ; i++){
        Cdr item = (Cdr)c.kli[i];
        if (item.x.Equals("Extension")
            || item.x.Equals("PartName")){

          _filename = item.Q();
        }
        else if (item.x.Equals("ContentType")){
          _contenttype = item.Q();
        }
      }
    }

    #endregion

    #region Responses
    public bool w(){
      return this._isoverride;
    }
    public string Q(){
      return _filename;
    }
    public string y(){
      return _contenttype;
    }
    #endregion
  }
}
