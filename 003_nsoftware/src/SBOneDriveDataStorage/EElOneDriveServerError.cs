using Microsoft.Win32.SafeHandles;
using nsoftware.async;
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using SBUtils;
using SBJSON; using SBDataStorage;
using SBBaseClasses;

namespace SBOneDriveDataStorage
{
	/// <summary>
	///The exception thrown when the OneDrive server reports an error.
	/// </summary>
	public partial class EElOneDriveServerError : ESecureBlackboxError
	{
		/// <summary>
		/// Both fields start as null, and nothing in this part of the class assigns them, so Code
		/// and Description return null unless they are set elsewhere.
		/// </summary>
		protected String FCode;
		protected String FDescription;

		/// <summary>
		/// Passes on to another constructor with a supplementary error code of 0, together with the
		/// JSON error object.
		/// </summary>
		public EElOneDriveServerError(int AErrorCode, TElJsonObject AError) : this(AErrorCode, 0, AError)
		{
		}

		/// <summary>
		/// Passes the format string and both parameters straight to the base error. Code and
		/// Description are not filled from them.
		/// </summary>
		public EElOneDriveServerError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///The <c>code</c> property is a string which can be used to identify the error.
		/// </summary>
		public string Code
		{
			get => FCode;
		}

		/// <summary>
		///Contains a human-readable description of the error.
		/// </summary>
		public string Description
		{
			get => FDescription;
		}
	}
}
