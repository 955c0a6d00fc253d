using SBZCommonUnit;

namespace SBZUncompressUnit
{
    /// <summary>
    /// Values are implicit (0, 1, 2); reordering changes which table kind each number selects.
    /// </summary>
    public enum codetype
    {
        CODES,
        LENS,
        DISTS
    }

    /// <summary>
    /// States are implicit ordinals from HEAD = 0 to SYNC = 20. Inserting a state renumbers every
    /// state after it.
    /// </summary>
    public enum inflate_mode
    {
        HEAD,       /* i: waiting for magic header */
        DICTID,     /* i: waiting for dictionary check value */
        DICT,       /* waiting for inflateSetDictionary() call */
        TYPEB,      /* i: waiting for type bits, including last-flag bit */
        TYPEDO,     /* i: same, but skip check to exit inflate on new block */
        STORED,     /* i: waiting for stored size (length and complement) */
        COPY,       /* i/o: waiting for input or output to copy stored block */
        TABLE,      /* i: waiting for dynamic block table lengths */
        LENLENS,    /* i: waiting for code length code lengths */
        CODELENS,   /* i: waiting for length/lit and distance code lengths */
        LEN,        /* i: waiting for length/lit code */
        LENEXT,     /* i: waiting for length extra bits */
        DIST,       /* i: waiting for distance code */
        DISTEXT,    /* i: waiting for distance extra bits */
        MATCH,      /* o: waiting for output space to copy string */
        LIT,        /* o: waiting for output space to write literal */
        CHECK,      /* i: waiting for 32-bit check value */
        DONE,       /* finished check, done */
        BAD,        /* got a data error -- remain here until reset */
        MEM,        /* got an inflate() memory error -- remain here until reset */
        SYNC        /* looking for synchronization bytes to restart inflate() */
    }
}
