/*
 * Holds the ArchivedFile entries of an archive and keeps its rules through overrides of ll hooks:
 * WS attaches each added entry and copies extractionMode to it, MW reports a duplicate path, and
 * DS, MM and MD report removing entries that came from an archive. Removing a directory also
 * handles its children, archived ones getting action 3 and new ones being removed. The updating
 * flag, set by ArchivedFile.MarkDeleted, makes the removal hooks return at once so an entry can
 * take itself out.
 */
using System;
using System.Collections;

namespace sbx200m
{
    /// <summary>
    /// Items are read as ArchivedFile through GetFile, which casts what H returns.
    /// </summary>
    [lQ("ArchivedFileList", "ArchivedFile")]
    public class ArchivedFileList : ll, IList
    {
        /// <summary>
        /// Copied to each entry only when WS attaches it, so a later change reaches only entries
        /// added afterwards.
        /// </summary>
        protected internal bool extractionMode;

        /// <summary>
        /// Set to true only around MarkDeleted's own Remove call.
        /// </summary>
        protected internal bool updating;


        /// <summary>
        /// Same child walk as ArchivedFile.SetAction: prefix match on the path plus a separator,
        /// with a step back after each removed new child so no entry is skipped. A non-directory is
        /// left alone.
        /// </summary>
        protected internal void RemoveChildren(ArchivedFile c)
        {
            ArchivedFileList m = this;
            if (c.IsDirectoryEntry())
            {
                int e = 0;
                while (true)
                {
                    if (e >= m.o()) break;
                    if (SBStrUtils.__Global.StringStartsWith(m.GetFile(e).PathName(), SBStrUtils.__Global.ZipPathNormalizeSlashes(c.PathName() + "\\")))
                    {
                        int j = e;
                        if (!m.GetFile(e).fromArchive) j--;
                        m.GetFile(e).MarkDeleted();
                        e = j;
                    }
                    e++;
                }
            }
        }

        /// <summary>
        /// Reports if any entry came from an archive and checks nothing while updating; an empty
        /// list skips the loop.
        /// </summary>
        protected internal override void DS()
        {
            ArchivedFileList j = this;
            if (this.updating) return;
            int c = j.o() - 1;
            int e = 0;
            if (e <= c)
            {
                c++;
                do
                {
                    if (j.GetFile(e).fromArchive) lj.H(40894470, "Cannot delete file in archive");
                    e++;
                } while (e != c);
            }
        }

        /// <summary>
        /// Compares the incoming entry's path with every current entry, so each check costs one
        /// comparison per item.
        /// </summary>
        protected internal override void MW(Object c)
        {
            ArchivedFileList m = this;
            int e = m.o() - 1;
            int j = 0;
            if (j <= e)
            {
                e++;
                do
                {
                    if (SBStrUtils.__Global.StringEquals((c as ArchivedFile).PathName(), m.GetFile(j).PathName(), true)) lj.H(40894471, "The archive already contains file with this name");
                    j++;
                } while (j != e);
            }
        }

        /// <summary>
        /// Items that are not ArchivedFile are ignored; owner is what lets an entry remove itself
        /// and cascade directory actions.
        /// </summary>
        protected internal override void WS(int c, Object e)
        {
            if (e is ArchivedFile)
            {
                (e as ArchivedFile).owner = this;
                (e as ArchivedFile).extractionMode = extractionMode;
            }
        }

        /// <summary>
        /// Removal by object: an archived entry goes to lj.H, then RemoveChildren deals with a
        /// directory's children.
        /// </summary>
        protected internal override void MM(Object c)
        {
            ArchivedFileList j = this;
            if (this.updating) return;
            if ((c is ArchivedFile) && ((c as ArchivedFile).fromArchive)) lj.H(40894470, "Cannot delete file in archive");
            if (c is ArchivedFile) j.RemoveChildren(c as ArchivedFile);
        }

        /// <summary>
        /// Index form of MM with the same checks.
        /// </summary>
        protected internal override void MD(int c)
        {
            ArchivedFileList e = this;
            if (this.updating) return;
            if (e.GetFile(c).fromArchive) lj.H(40894470, "Cannot delete file in archive");
            e.RemoveChildren(e.GetFile(c));
        }

        /// <summary>
        /// Factories for a list or entry of this kind.
        /// </summary>
        public override ll Mn() => new ArchivedFileList();
        public override le Mt() => new ArchivedFile();
        public ArchivedFile GetFile(int c)
        {
            ArchivedFileList e = this;
            return (ArchivedFile)e.H(c);
        }


        public ArchivedFileList()
        {
            this.updating = false;
            extractionMode = false;
        }

        public override void MS()
        {
            base.MS();
        }

        /// <summary>
        /// Only another ArchivedFileList is accepted; lj.L is called otherwise, then the base
        /// copies the list.
        /// </summary>
        public override void Wn(ll c)
        {
            if (!(c is ArchivedFileList)) lj.L();
            base.Wn(c);
        }
    }
}
