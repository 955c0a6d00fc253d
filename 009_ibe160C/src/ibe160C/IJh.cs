/*
 * Cursor over the children of one schema tree node, used to step through a schema while matching
 * incoming segments. It holds the node, the current child position, how often that child has
 * occurred, and the parent cursor. HN descends into the current child and HD returns to the
 * parent. K decides whether a segment fits here, and Hy moves to the next eligible sibling. The
 * accessors return empty, 0, -1, false or null when the position is out of range.
 */
using System;

namespace ibe160C {

internal sealed class IJh : uK
{
IlP node;
IJh parent;
int position;
int count;

public IJh() {
    parent = null;
    this.node = null;
    position = 0;
    count = 0;
}

public IJh(IJh owner,IlP container,int index) {
    parent = owner;
    this.node = container;
    position = index;
    count = 0;
}

// Move to the next child of this node.
public bool H() {
    // Advancing resets the occurrence count for the new child.
    position++;
    count = 0;
    return position < this.node.S();
}

// Whether the underlying node is a loop.
public bool y() {
    return this.node.T() == 2;
}

/// <summary>
/// On a node of type code 3, once the current child has a count, both Hy and K return false.
/// </summary>
public bool S() {
    return this.node.T() == 3;
}

// The name of the underlying node.
public string m() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.QM(position).ps();
    }
    else return "";
}

// The maximum number of occurrences of the underlying node.
public int w() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.QM(position).C();
    }
    else return 0;
}

public int P() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.QM(position).l();
    }
    else return -1;
}

public bool T(string name) {
    return this.m().Equals(name);
}

// The type of the underlying node.
public string o() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.Qa(position).o();
    }
    else return "";
}

// The value of the underlying node.
public string j() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.Qz(position).o();
    }
    else return "";
}

public bool v() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.ps(position);
    }
    else return false;
}

public bool r() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.pc(position);
    }
    else return false;
}

// The underlying node
public EdifactSegment U() {
    if (position >= 0 && position < this.node.S()) {
        return this.node.QW(position);
    }
    else return null;
}

public void HQ() {
    count++;
}

public int HH() {
    return count;
}

public void e(Ivw handler,int index,string tag) {
    if (position >= 0 && position < this.node.S()) {
        this.node.QM(position).C(handler,count,index,tag);
    }
}

public void r(Ivw handler, int index,EdiSegment segment) {
    if (position >= 0 && position < this.node.S()) {
        IlP child = this.node.QM(position);
        // Only a child that has not occurred yet and whose e() is false gets o(), with the
        // segment's x() value or with null when there is no segment.
        if (!child.e() && count <= 0) {
            child.o(handler, index,segment != null ? segment.x() : null);
        }
    }
}

public IJh HN() {
    if (position >= 0 && position < this.node.S()) {
        return new IJh(this,this.node.QM(position),0);
    }
    else return null;
}

public IJh HD() {
    return parent;
}

public bool Hy() {
    // Skips K() children and takes the next sibling whose level exceeds the current one, or simply
    // the next one when the current level is -1; levels 1, 1, 2 from position 0 land on position
    // 2.
    if (count > 0 && this.node.T() == 3) {
        return false;
    }
    else {
        // The count is reset before searching, even when no sibling is found.
        count = 0;
        if (!(position >= 0 && position < this.node.S())) return false;
        IlP child = this.node.QM(position);
        int level = child.l();

        int index = position + 1;
        for(; index < this.node.S(); index++){
            child = this.node.QM(index);
            if (child.K()) {

            }
            else if (level == -1) {
                position = index;
                return true;
            }
            else if (child.l() > level) {
                position = index;
                return true;
            }
        }
        return false;
    }
}

public bool K(EdiSegment segment) {
    if (!(position >= 0 && position < this.node.S())) return false;
    if (count > 0 && this.node.T() == 3) return false;

    if (!T(segment.T())) return false;

    // The occurrence limit applies to a loop's first child or when r() is set: with w() = 3 and a
    // count of 3 the segment is refused.
    if ((this.node.T() == 2 && position == 0 || r()) && w() > 0 && HH() >= w()) {
        return false;
    }

    int level = this.P();
    if (level != -1) {
        // Among same-level siblings, the one that validates with zero errors is chosen and becomes
        // the position.
        int found = FindMatch(this,level,segment);
        if (found >= 0) {
            position = found;
            return true;
        }

        // When an enclosing cursor matches the segment instead, returning false lets the caller
        // move up to that level.
        IJh ancestor = parent;
        while(ancestor != null) {
            if (FindMatch(ancestor,level,segment) >= 0) {
                return false;
            }
            ancestor = ancestor.parent;
        }
    }

    // The name was checked above, so reaching this line means a match.
    return T(segment.T());
}

// Finds the location of the child with the correct name and search algorithm validation.
private static int FindMatch(IJh cursor,int level,EdiSegment segment) {
    if (!(cursor.position >= 0 && cursor.position < cursor.node.S())) return -1;
    if (!cursor.T(segment.T())) return -1;

    // The current position is preferred when it validates cleanly.
    if (cursor.CountErrors(cursor.position,segment) == 0) return cursor.position;

    int childLevel = cursor.P();
    int index;
    IlP child;
    // Scans forward, then backward, over adjoining siblings at the same level, skipping K()
    // children and stopping at the first different level.
    for(index = cursor.position + 1; index < cursor.node.S(); index++){
        child = cursor.node.QM(index);
        if (child.K()) {

        }
        else if (child.l() == childLevel) {
            if (child.ps().Equals(segment.T()) && cursor.CountErrors(index,segment) == 0) {
                return index;
            }
        }
        else {
            break;
        }
    }
    for(index = cursor.position - 1; index >= 0; index--){
        child = cursor.node.QM(index);
        if (child.K()) {

        }
        else if (child.l() == childLevel) {
            if (child.ps().Equals(segment.T()) && cursor.CountErrors(index,segment) == 0) {
                return index;
            }
        }
        else {
            break;
        }
    }
    return -1;
}

// Returns the number of validation errors of the segment against the child.
private int CountErrors(int index,EdiSegment segment) {
    IlP child = this.node.QM(index);
    IJx counter = new IJx();
    EdifactSegment definition = null;
    if (child.T() == 2) {
        IJq loop = (IJq) child;
        definition = loop.QW(0);
    }
    else if (child.T() == 1) {
        definition = (EdifactSegment) child;
    }
    // IJx counts every reported error. A child that is neither type 1 nor type 2 scores 10000, so
    // FindMatch never treats it as a clean match.
    if (definition != null) {
        segment.m(definition,counter);
        return counter.T();
    }
    else return 10000;
}
}
}
