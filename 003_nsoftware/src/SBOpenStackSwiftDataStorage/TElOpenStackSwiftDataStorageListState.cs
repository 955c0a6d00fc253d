/*
 * Holds the state of an object listing over a TElOpenStackSwiftDataStorageContainer: the prefix
 * and delimiter it started with, the last object name reached, and whether the listing has been
 * executed. Completed is derived from the last two.
 */
using SBBaseClasses;

using SBUtils;
using SBDataStorage;
using SBStringList;
using SBCustomCertStorage;
using SBStrUtils;
using SBBase64;
using SBX509;
using SBSharedResource;
using SBMessages;

namespace SBOpenStackSwiftDataStorage
{
    public class TElOpenStackSwiftDataStorageListState : TSBDisposableBase
    {
        protected internal TElOpenStackSwiftDataStorageContainer FContainer;
        protected internal string FPrefix;
        protected internal string FDelimiter;
        protected internal string FLastObjectName;
        protected internal bool FExecuted;

        /// <summary>
        /// Nothing is released here; disposal only defers to the base class.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                    {
                    }
                }
                finally
                {
                    base.Dispose(Disposing);
                }
            }
        }

        /// <summary>
        /// A new state always starts with FExecuted false and an empty FLastObjectName, so
        /// Completed returns false.
        /// </summary>
        public TElOpenStackSwiftDataStorageListState(TElOpenStackSwiftDataStorageContainer Container, string Prefix, string Delimiter)
        {
            FContainer = Container;
            FPrefix = Prefix;
            FDelimiter = Delimiter;
            FLastObjectName = "";
            FExecuted = false;
        }

        /// <summary>
        /// False until FExecuted is set; after that it depends only on FLastObjectName, e.g.
        /// executed with last name "x" gives false, and executed with "" gives true.
        /// </summary>
        public bool Completed() 
        {
            return FExecuted && SBStrUtils.__Global.StringIsEmpty(FLastObjectName);
        }

       

    }

}
