/*
 * Declares SBSerpent's empty Unit class, which only inherits the namespace's __Global.
 */
using SBConstants;
using SBUtils;

// Unit SBSerpent

namespace SBSerpent
{
    public class Unit : __Global
    {

    }

}
