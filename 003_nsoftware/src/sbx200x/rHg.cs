/*
 * An empty class whose only content is a ke attribute naming "ASiCSignatureType".
 */
namespace sbx200x {
using ke = btk.ke;
[ke("ASiCSignatureType")]
public class rHg
{
}
}
