/*
 * A callback where the handler may replace DataSource, LocalPath and Action through ref
 * parameters.
 */
using System;

namespace CadesSigning
{
    public delegate void FileTransformHandler(object Sender, string Path, long FileSize, ref int DataSource, ref string LocalPath, ref int Action);
}
