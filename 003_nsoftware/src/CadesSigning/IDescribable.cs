/*
 * A contract for objects exposing descriptive property names and a serialize flag.
 */
namespace CadesSigning
{
    public interface IDescribable
    {

        string[] GetDescriptiveProps();

        bool GetShouldSerialize();
    }

};
