/*
 * A single interception hook passing an operation id, an id string and an object.
 */
namespace CadesSigning
{
    public interface ISupercoreEvents
    {

        void FireSupercoreIntercept(int OpId, string Id, object Obj);
    }

};
