/*
 * An exception for an error reported by the Box server, built from an error code and a JSON error
 * object. It exposes the error's code, description, help link, request ID and status as read-only
 * properties.
 */
using SBBaseClasses;
using SBJSON;
using SBSharedResource;

namespace SBBoxDataStorage
{
        public partial class EElBoxServerError : SBBaseClasses.ESecureBlackboxError
        {
                /// <summary>
                /// These fields are protected, so only this class and its subclasses can set them,
                /// and the public properties below only read them.
                /// </summary>
                protected string FCode;
                protected string FDescription;
                protected string FHelpURL;
                protected string FRequestID;
                protected int FStatus;

                /// <summary>
                /// Chains to the three-argument constructor of this partial class, passing 0
                /// between the error code and the JSON error object.
                /// </summary>
                public EElBoxServerError(int AErrorCode, TElJsonObject AError) : this (AErrorCode, 0, AError)
                {
                }

                public string Code
                {
                        get
                        {
                                return FCode;
                        }
                }

                public string Description
                {
                        get
                        {
                                return FDescription;
                        }
                }

                public string HelpURL
                {
                        get
                        {
                                return FHelpURL;
                        }
                }

                public string RequestID
                {
                        get
                        {
                                return FRequestID;
                        }
                }

                public int Status
                {
                        get
                        {
                                return FStatus;
                        }
                }
        }
}
