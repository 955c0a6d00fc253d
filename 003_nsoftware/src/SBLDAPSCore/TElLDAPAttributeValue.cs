/*
 * Holds one LDAP attribute value as a byte array. Both the constructor and the Value setter store
 * the input through CloneArray, and ToString decodes the stored bytes with UTF8ToStr.
 */
using SBBaseClasses;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;

namespace SBLDAPSCore
{
public class TElLDAPAttributeValue : TSBDisposableBase
{
    internal byte[] FValue;

    internal void SetValue( byte[] Val ) 
    {
        FValue = SBBufferUtils.__Global.CloneArray(Val);
    }

    public TElLDAPAttributeValue( byte[] Value ) : base()
    {

        FValue = SBBufferUtils.__Global.CloneArray(Value);
    }

    public override void Destroy() 
    {

        // Releases the stored bytes before the base teardown runs.
        SBUtils.__Global.ReleaseArray(ref FValue);
        
        base.Destroy();
    }

    public byte[] Value 
    { 
        get 
        { 
            // Returns the stored field itself, without passing it through CloneArray as the setter
            // does.
            return FValue;
        }
        set 
        { 
            TElLDAPAttributeValue t = this;
            t.SetValue(value);
        }
    }

    public override string ToString()
    {
string Result = SBStrUtils.__Global.UTF8ToStr(FValue);
        return Result;
    }
}
}
