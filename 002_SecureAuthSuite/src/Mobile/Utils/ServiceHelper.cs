using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace Secure.Auth.Suite.Mobile.Utils;

internal static class ServiceHelper
{
	#region Service provider related
	/// <summary>
	/// Stays null until Initialize runs; GetService before that throws a NullReferenceException.
	/// </summary>
	static IServiceProvider Services { get; set; }

	/// <summary>
	/// Called once when the app is built; a later call replaces the provider for all callers.
	/// </summary>
	public static void Initialize(IServiceProvider serviceProvider) => Services = serviceProvider;

	/// <summary>Gets an instance of a service from the <see cref="MauiApplication.Services"/> service provider.</summary>
	/// <typeparam name="T">The type of service.</typeparam>
	/// <returns>Returns an instance of the service or <see langword="null"/> if the service is not registered.</returns>
	/// <remarks>This method must be called after <see cref="MauiApp"/> is built. This is commonly done 
	/// during <see cref="Page.OnAppearing"/> or later in an application lifecycle.</remarks>
	public static T GetService<T>()
		=> Services.GetService<T>();
    #endregion
}
