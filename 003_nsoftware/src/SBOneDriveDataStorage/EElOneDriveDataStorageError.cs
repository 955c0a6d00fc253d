using Microsoft.Win32.SafeHandles;
using nsoftware.async;
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using SBUtils;
using SBPEM; using SBPKCS10; using SBHTTPConnector; using SBHTTPCommon; using SBHTTPClient; using SBHTTPClientTypes; using SBJSON; using SBX509; using SBOAuth; using SBOAuthCommon; using SBAzureAD; using SBTransportClient; using SBDataStorage; using SBDataStorageTypes;

namespace SBOneDriveDataStorage
{
	using TElBuffer = SBUtils.TSBBuffer;

	using TElX509Certificate = SBX509.TElX509Certificate;

	using TElPublicKeyCertificateCollection = SBX509.TElPublicKeyCertificateCollection;

	using TOID = SBUtils.Unit.TOID;

	using TElCustomCertStorage = SBX509.TElCustomCertStorage;

	using TCertificateIssuerSpecifier = SBUtils.Unit.TCertificateIssuerSpecifier;

	using TCertificateValidityPeriod = SBUtils.Unit.TCertificateValidityPeriod;

	using TElPublicKeyCertificate = SBX509.TElPublicKeyCertificate;

	using TPublicKeyUsages = SBUtils.Unit.TPublicKeyUsages;

	using TElOCSPCertCache = SBX509.TElOCSPCertCache;

	using TElOCSPClientAsync = SBOCSPCommon.TElOCSPClientAsync;

	using TElCertificateExtension = SBX509Ext.TElCertificateExtension;

	using TElRelativeDistinguishedName = SBX509.TElRelativeDistinguishedName;

	using TElDistributionPointName = SBX509Ext.TElDistributionPointName;

	using TElExtendedKeyUsageExtension = SBX509Ext.TElExtendedKeyUsageExtension;

	using TElExtendedKeyUsage = SBX509Ext.TElExtendedKeyUsage;

	using TEnhKeyUsage = SBX509KeyUsage.Unit.TEnhKeyUsage;

	using TAuthorityInformationAccessExtension = SBX509Ext.TAuthorityInformationAccessExtension;

	using TElAuthorityInformationAccess = SBX509Ext.TElAuthorityInformationAccess;

	using TGeneralName = SBX509.Unit.TGeneralName;

	using TElSubjectDirectoryAttributesExtension = SBX509Ext.TElSubjectDirectoryAttributesExtension;

	using TElAttributeCertificateExtension = SBACTE.TElAttributeCertificateExtension;

	using TSBGeneralName = SBX509.Unit.TSBGeneralName;

	using TElOCSPClient = SBOCSPCommon.TElOCSPClient;

	using TElHTTPSClient = SBHTTPClient.TElHTTPSClient;

	using TElHTTPResponse = SBHTTPClientTypes.TElHTTPResponse;

	using TElHTTPRequest = SBHTTPClientTypes.TElHTTPRequest;

	using THTTPJSONParser = SBHTTPCommon.THTTPJSONParser;

	using TPoint = SBUtils.TPoint;

	using TStringList = SBStrUtils.TStringList;

	using TTimeZone = SBStrUtils.TTimeZone;

	using TElByteArray = SBUtils.Unit.TElByteArray;

	using TByteArrayList = SBUtils.TByteArrayList;

	using TElCreateFileOptions = SBDataStorageTypes.TElCreateFileOptions;

	using TElDelDocumentOptions = SBDataStorage.TElDelDocumentOptions;

	using TElDocumentDownloadOptions = SBDataStorageTypes.TElDocumentDownloadOptions;

	using TElDocumentUploadOptions = SBDataStorageTypes.TElDocumentUploadOptions;

	using TElMakeDirectoryOptions = SBDataStorageTypes.TElMakeDirectoryOptions;

	using TElMoveCopyDocumentOptions = SBDataStorageTypes.TElMoveCopyDocumentOptions;

	using TElOverwriteFileOptions = SBDataStorageTypes.TElOverwriteFileOptions;

	using TElAbortableOperationProgressEvent = SBUtils.TSBAbortableOperationProgress;

	using TElDataStorageHttpRequestEvent = SBDataStorage.TElBaseDataStorageWrapper.TElBaseDataStorageWrapperHTTPRequestEvent;

	using TElDataStorageHttpResponseEvent = SBDataStorage.TElBaseDataStorageWrapper.TElBaseDataStorageWrapperHTTPResponseEvent;

	using TOneDriveCredentials = SBOneDriveTypes.TOneDriveCredentials;

    using TDataStorageRights = SBDataStorage.TDataStorageRights;


	using TElConfigurationBase = SBUtils.TElConfigurationBase;

	using TSBTransportClientHTTPEvent = SBTransportClient.TSBTransportClientHTTPEvent;

	using TElTransportClientHttpConnector = SBTransportClient.TElTransportClientHttpConnector;

	using SBError = SBConstants;


	/// <summary>
	///The base class for all OneDrive exceptions.
	/// </summary>
	public class EElOneDriveDataStorageError : EElDataStorageError
	{
		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOneDriveDataStorageError.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
