// Stand-in for Xamarin.Essentials.MainThread: runs work on the Xamarin.Forms main thread, which
// off a phone is the FormsPlatform main-thread loop behind Device.BeginInvokeOnMainThread.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var result = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    result.SetResult(func());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () =>
            {
                await funcTask();
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => InvokeOnMainThreadAsync<Task<T>>(funcTask).Unwrap();
    }
}
