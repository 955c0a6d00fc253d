/*
 * Declares an empty class tagged with the ASiCLevel type name.
 */
namespace sbx200N
{
    [sbJ0.TypeName("ASiCLevel")]
    public class AsicLevel {
        public AsicLevel() {}
    }
}
