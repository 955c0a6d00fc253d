/*
 * Creates tree nodes from the type codes that each class reports through QW. The codes are 0 for a
 * plain container, 1 for a leaf segment, 2 for a named container, 3, 4 and 5 for segment
 * containers, and 6 for the root. Any other code throws EdiEngineException 1099. The shorter
 * overloads pass a null segment or an empty name.
 */
using System.IO.Compression;
namespace ibe160C {
internal sealed class Ilu : uK {
	public Ivz T(int type) {
		return T(type, null, "");
	}
	public Ivz w(int type, string name) {
		return T(type, null, name);
	}
	public Ivz j(int type, EdiSegment item) {
		return T(type, item, "");
	}
	/// <summary>
	/// The segment is used only by codes 1, 3, 4 and 5, and the name only by code 2.
	/// </summary>
	public Ivz T(int type, EdiSegment item, string name) {
		bool check = ((type == 0)) == true;
		if ((check) == true) {
			return new Ilb();
		}
		else {
			check = ((((type == 1)) == true)) == true;
			if ((check) == true) {
				return new Ill(item);
			}
			else {
				check = ((((type == 6)) == true)) == true;
				if ((check) == true) {
					return new IlI();
				}
				else {
					check = ((((type == 3)) == true)) == true;
					if ((check) == true) {
						return new IlA(item);
					}
					else {
						check = ((((type == 4)) == true)) == true;
						if ((check) == true) {
							return new Ilf(item);
						}
						else {
							check = ((((type == 5)) == true)) == true;
							if ((check) == true) {
								return new Ilv(item);
							}
							else {
								check = ((((type == 2)) == true)) == true;
								if ((check) == true) {
									return new IlE(name);
								}
								else {
									throw new EdiEngineException(1099, "Invalid EDINode type.");
								}
							}
						}
					}
				}
			}
		}
	}
}
}
