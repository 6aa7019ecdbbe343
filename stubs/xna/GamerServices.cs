// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.GamerServices): an unpaid copy with nobody signed in.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>Test hook: what IsTrialMode answers (true: an unpaid copy).</summary>
        public static bool SimulateTrialMode = true;

        /// <summary>
        /// IsTrialMode answers true until the hook is cleared, unlike XNA, where SimulateTrialMode
        /// starts false.
        /// </summary>
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// In this stub nothing is shown, unlike XNA, which opens the marketplace screen for that
        /// player.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player) { }

        /// <summary>Completes at once: calls the callback before returning.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            var result = new DoneResult(state);
            if (callback != null) callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return new StorageDevice(); }

        class DoneResult : IAsyncResult
        {
            public DoneResult(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamer
    {
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        /// <summary>Nobody is signed in.</summary>
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public class GamerServicesComponent : IGameComponent
    {
        public GamerServicesComponent(Game game) { }
        public void Initialize() { }
    }
}
