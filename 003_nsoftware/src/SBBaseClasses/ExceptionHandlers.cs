using System;
using SBBaseClasses;
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBBaseClasses
{
	/// <summary>
	/// Denotes a user callback for handling exceptions.
	/// </summary>
	/// <remarks>
	/// <para>Set the <see cref="TElExceptionHandlerManager.Instance">TElExceptionHandlerManager.Instance</see> property to 
	/// your instance of class derived from <see cref="TElCustomExceptionHandler">TElCustomExceptionHandler</see> to receive
	/// the exception callbacks.</para>
	/// </remarks>
	public class TElCustomExceptionHandler
	{
		/// <summary>
		/// Denotes user handling callback.
		/// </summary>
		/// <param name="E">An exception instance.</param>
		/// <returns><b>true</b> to indicate that the exception was handled, <b>false</b> otherwise.</returns>
		/// <remarks>
		/// <para>Implement this method to provide your exception handling routines.</para>
		/// 
		/// <para>When this method returns <b>true</b>, the component discards the exception and continues or stops execution in a
		/// failsafe manner. When this method returns <b>false</b>, the exception will be thrown, like if it was not filtered by 
		/// the exception handling mechanism.</para>
		/// 
		/// <para>With the current version of components, only <see cref="EElNonCatchableError">EElNonCatchableError</see>
		/// and <see cref="EElLicenseError">EElLicenseError</see> can not be handled gracefully. The components are required to
		/// interrupt their execution if any of these exceptions is thrown, and to propagate this exception to the calling code. 
		/// Attempting to handle and discard these exceptions will result in undefined behavior and memory loss.</para>
		/// 
		/// <para>SecureBlackbox handling system can not recover from out of memory condition. Any errors of this kind will be propagated
		/// to the user code.</para>
		/// </remarks>
		/// <seealso cref="TElExceptionHandlerManager">TElExceptionHandlerManager Class</seealso>
		/// <seealso cref="TElStandardExceptionHandler">TElStandardExceptionHandler Class</seealso>
		/// <seealso cref="TElExceptionHandlerManager.Instance">TElExceptionHandlerManager Instance property</seealso>
		
		public virtual bool HandleException(Exception E)
		{
			// The base handler reports every exception as handled, so a subclass must override
			// this to let any exception reach the caller.
			bool result = true;
			return result;
		}
	}

	/// <summary>
	/// Provides a basic implementation of exception handler, filtering most common exceptions.
	/// </summary>
	/// <remarks>
	/// <para>Set the <see cref="TElExceptionHandlerManager.Instance">TElExceptionHandlerManager.Instance</see> property to 
	/// an instance of <see cref="TElStandardExceptionHandler">TElStandardExceptionHandler</see> to enable exception handling
	/// in SecureBlackbox components.</para>
	/// </remarks>
	/// <seealso cref="TElExceptionHandlerManager">TElExceptionHandlerManager Class</seealso>
	/// <seealso cref="TElCustomExceptionHandler">TElCustomExceptionHandler Class</seealso>
	/// <seealso cref="TElExceptionHandlerManager.Instance">TElExceptionHandlerManager Instance property</seealso>
	
	public class TElStandardExceptionHandler : TElCustomExceptionHandler
	{
		/// <summary>
		/// Reports an exception as handled only for the four types checked below.
		/// </summary>
		public override bool HandleException(Exception E)
		{
			// Returns true only for NullReferenceException, OutOfMemoryException,
			// EElNonCatchableError and EElLicenseError, including their subclasses because the
			// check uses "is". Every other exception returns false, which means it is thrown to
			// the calling code. A null E also gives false, since "is" never matches null.
			bool result = ((E is NullReferenceException || E is OutOfMemoryException) || (E is EElNonCatchableError)) || (E is EElLicenseError);
			return result;
		}
	}


}
