// Stands in for Microsoft.Maui.ApplicationModel.MainThread: the portable (plain net10.0) build of MAUI Essentials throws
// NotImplementedInReferenceAssemblyException, as only the platform builds have a main thread. Where the platform one
// works it is used; otherwise the work runs on the calling thread.
using Essentials = Microsoft.Maui.ApplicationModel.MainThread;

namespace MauiPlatform
{
    public static class MainThread
    {
        private static bool HasPlatform
        {
            get
            {
                try { _ = Essentials.IsMainThread; return true; }
                catch (Exception e) when (e.GetType().Name == "NotImplementedInReferenceAssemblyException") { return false; }
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (HasPlatform) return Essentials.InvokeOnMainThreadAsync(action);
            action();
            return Task.CompletedTask;
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) =>
            HasPlatform ? Essentials.InvokeOnMainThreadAsync(func) : Task.FromResult(func());

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            HasPlatform ? Essentials.InvokeOnMainThreadAsync(funcTask) : funcTask();

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) =>
            HasPlatform ? Essentials.InvokeOnMainThreadAsync(funcTask) : funcTask();
    }
}
