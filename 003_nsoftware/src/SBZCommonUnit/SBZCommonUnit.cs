/*
 * Declares plain structs of deflate tree data. Copying one copies its array references, not the
 * arrays themselves, and tree_desc_s holds stat_desc by value.
 */
using System;

namespace SBZCommonUnit
{
    public struct static_tree_desc_s
    {
        public ct_data_s[] static_tree;
        public Int32[] extra_bits;
        public Int32 extra_base;
        public Int32 elems;
        public Int32 max_length;
    }

    public struct tree_desc_s
    {
        public ct_data_s[] dyn_tree;
        public Int32 max_code;
        public static_tree_desc_s stat_desc;
    }

    public struct ptr_table_s
    {
        public Int32 org_ptr;
        public Int32 new_ptr;
    }
}
