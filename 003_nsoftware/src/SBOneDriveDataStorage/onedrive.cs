/*
 * Parameter objects for OneDrive operations, each carrying a drive ID and an object ID. The copy
 * variant adds a new name, and the create variant adds a name, an expectation flag and a slot for
 * the created file. Each class pairs with a nested MetaClass singleton reached through the virtual
 * GetMetaClass, which reports the concrete type and builds new instances, so code holding a base
 * reference can create another object of the same kind. Destroy overrides release their string
 * fields and then call the base Destroy.
 */
using System;
using SBSimpleProperties;
using SBAsync;
using SBUtils;
using SBCustomDataStorage;
using SBBufferUtils;
using SBDataStorage;
using SBDateUtils;
using SBHTTPConnection;
using SBHTTPTransport;
using SBProgressInfo;
using SBHTTPConnectionTransport;
using SBMemoryDataStorage;
using SBHTTPUtils;
using SBHTTPClient;
using SBJSONParser;
using SBConstants;
using SBWebUtils;

namespace SBOneDriveDataStorage
{
    class TElOneDriveOperationParams : SBBaseClasses.TSBDisposableBase
    {
        internal string FDriveId;
        internal string FObjectId;

        public TElOneDriveOperationParams(string ADriveId, string AObjectId)
        {
            FDriveId = ADriveId;
            FObjectId = AObjectId;
        }

        /// <summary>
        /// The parameterless form sets both IDs to empty strings rather than leaving them null.
        /// </summary>
        public TElOneDriveOperationParams()
        {
            FDriveId = "";
            FObjectId = "";
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDriveId);
            SBUtils.__Global.ReleaseString(ref FObjectId);
            base.Destroy();
        }

        public string DriveID { get { return FDriveId; } }

        public string ObjectID { get { return FObjectId; } }

        /// <summary>
        /// Subclasses override this to return their own nested MetaClass.Instance, so the result
        /// follows the runtime type, not the declared one.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass()
            {
            }

            public virtual Type ActualType()
            {
                return typeof(TElOneDriveOperationParams);
            }

            /// <summary>
            /// Because ActualType is virtual, converting the copy class's metaclass instance gives
            /// typeof(TElOneDriveCopyParams), even though this operator is declared on the base
            /// metaclass.
            /// </summary>
            public static implicit operator Type(MetaClass aInst)
            {
                return ((MetaClass)aInst).ActualType();
            }

            public virtual object @new(string ADriveId, string AObjectId)
            {
                return new TElOneDriveOperationParams(ADriveId, AObjectId);
            }

            /// <summary>
            /// Not virtual, so calling it through any subclass metaclass still builds a plain
            /// TElOneDriveOperationParams.
            /// </summary>
            public object @new()
            {
                return new TElOneDriveOperationParams();
            }
        }
    }

    class TElOneDriveCopyParams : TElOneDriveOperationParams
    {
        internal string FNewName;

        /// <summary>
        /// Without a name argument, NewName is the empty string, not null.
        /// </summary>
        public TElOneDriveCopyParams(string ADriveId, string AObjectId) : base(ADriveId, AObjectId)
        {
            FNewName = SBStrUtils.__Global.EmptyString;
        }

        public TElOneDriveCopyParams(string ADriveId, string AObjectId, string ANewName) : base(ADriveId, AObjectId)
        {
            FNewName = ANewName;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FNewName);
            base.Destroy();
        }

        public string NewName { get { return FNewName; } }

        public override TElOneDriveOperationParams.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElOneDriveOperationParams.MetaClass
        {
            /// <summary>
            /// Hides the base singleton with new; inside this class, MetaClass.Instance refers to
            /// this copy-specific one.
            /// </summary>
            public static new readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElOneDriveCopyParams);
            }

            public override object @new(string ADriveId, string AObjectId)
            {
                return new TElOneDriveCopyParams(ADriveId, AObjectId);
            }

            public object @new(string ADriveId, string AObjectId, string ANewName)
            {
                return new TElOneDriveCopyParams(ADriveId, AObjectId, ANewName);
            }
        }
    }

    class TElOneDriveCreateParams : TElOneDriveOperationParams
    {
        internal TElOneDriveFile FCreatedObject;
        internal string FName;
        internal bool FObjectExpected;

        public TElOneDriveCreateParams(string ADriveId, string AObjectId, string AName, bool AObjectExpected) : base(ADriveId, AObjectId)
        {
            FCreatedObject = null;
            FName = AName;
            FObjectExpected = AObjectExpected;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FName);
            // Clears the reference without freeing the file object, so this class does not own
            // CreatedObject.
            FCreatedObject = null;
            base.Destroy();
        }

        /// <summary>
        /// The only settable property; it starts null, so readers must handle null until it has
        /// been assigned.
        /// </summary>
        public TElOneDriveFile CreatedObject { get { return FCreatedObject; } set { FCreatedObject = value; } }

        public string Name { get { return FName; } }

        public bool ObjectExpected { get { return FObjectExpected; } }

        public override TElOneDriveOperationParams.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElOneDriveOperationParams.MetaClass
        {
            public static new readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElOneDriveCreateParams);
            }

            public object @new(string ADriveId, string AObjectId, string AName, bool AObjectExpected)
            {
                return new TElOneDriveCreateParams(ADriveId, AObjectId, AName, AObjectExpected);
            }
        }
    }
}
