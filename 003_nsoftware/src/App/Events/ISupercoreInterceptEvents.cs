/*
 * Single callback that passes an operation ID, a string ID and any object.
 */
namespace App.Events
{
    public interface ISupercoreInterceptEvents
    {
        void FireSupercoreIntercept(int OpId, string Id, object Obj);
    }
}
