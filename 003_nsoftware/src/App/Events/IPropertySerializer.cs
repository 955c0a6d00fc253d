/*
 * Declares an interface whose implementers return descriptive property names and a
 * serialize-or-not flag.
 */
using System.Reflection.Emit;

using System.Runtime.InteropServices.ComTypes;
#pragma warning disable CS0652, CS0169, CS1591, CS3021, CS3008
namespace App.Events
{
	public interface IPropertySerializer {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}
