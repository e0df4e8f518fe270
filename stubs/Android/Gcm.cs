// Stand-in for Gcm.Client: Register hands the app's GCM service (the one its receiver names) a
// registration id once the caller's work on the main thread has returned; the phone's push command
// hands it a message.
using System;
using System.Linq;
using Android;
using Android.Content;

namespace Gcm.Client
{
    public static class GcmClient
    {
        // A device keeps its registration id for the life of the phone.
        static readonly string registrationId = Guid.NewGuid().ToString("N");

        internal static GcmServiceBase Service { get; private set; }

        public static void CheckDevice(Context context) { }

        public static void CheckManifest(Context context) { }

        public static void Register(Context context, params string[] senderIds)
        {
            var receiver = context.GetType().Assembly.GetTypes().First(t =>
                t.BaseType?.IsGenericType == true && t.BaseType.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
            Service = (GcmServiceBase)Activator.CreateInstance(receiver.BaseType.GetGenericArguments()[0]);
            Host.Post(() => Service.OnRegistered(context, registrationId));
        }
    }

    public abstract class GcmBroadcastReceiverBase<TService> where TService : GcmServiceBase
    {
    }

    public abstract class GcmServiceBase : Context
    {
        protected GcmServiceBase(params string[] senderIds)
        {
        }

        protected internal abstract void OnRegistered(Context context, string registrationId);

        protected internal abstract void OnUnRegistered(Context context, string registrationId);

        protected internal abstract void OnMessage(Context context, Intent intent);

        protected internal abstract void OnError(Context context, string errorId);
    }
}
