namespace App.Codes {
internal sealed class StatusCodes:xu {
/// <summary>
/// Runs once, before first use of this type, assigning three distinct consecutive values.
/// </summary>
static StatusCodes(){
N=0;M=1;a=2;
}}}
