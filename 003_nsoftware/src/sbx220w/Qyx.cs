/*
 * Creates one shared Qyx on first use with double-checked locking under the global lock, and
 * registers it through RegisterGlobalObject. O reports the flag set by Initialize, which every
 * constructor call sets to true.
 */
using SBUtils;

namespace sbx220w
{
  /// <summary>
  /// Process-wide settings singleton stored in StaticInstanceHolder.Instance.
  /// </summary>
  public class Qyx
  {
    private bool initialized;
    private void Initialize(){
      initialized = true;
    }

    public Qyx(){
      Qyx o = this;
      o.Initialize();
    }

    public static Qyx n()
    {
      if (StaticInstanceHolder.Instance == null)
        {
          SBUtils.__Global.AcquireGlobalLock();
          try
          {
            // Checked again under the lock so that two threads that both saw null do not each
            // create and register an instance.
            if (StaticInstanceHolder.Instance == null)
            {
              StaticInstanceHolder.Instance = new Qyx();
              SBUtils.__Global.RegisterGlobalObject(StaticInstanceHolder.Instance);
            }
          }          
          finally
          {
            SBUtils.__Global.ReleaseGlobalLock();
          }
        }
      return StaticInstanceHolder.Instance;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool O(){
      Qyx _this = this;
      return _this.initialized;
    }
}
}
