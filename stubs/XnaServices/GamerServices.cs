// Stand-in for XNA's GamerServices (Guide, sign-in, marketplace, trial mode), an Xbox billing and
// sign-in service that MonoGame doesn't have. It answers unpaid: the game runs in trial mode,
// nobody is signed in, and the marketplace and sign-in panes show nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool m_bSimulateTrialMode = true;

        /// <summary>
        /// True unless a test's own call turns the simulation off.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return m_bSimulateTrialMode; }
        }

        public static bool SimulateTrialMode
        {
            get { return m_bSimulateTrialMode; }
            set { m_bSimulateTrialMode = value; }
        }

        public static void ShowMarketplace(PlayerIndex ePlayer)
        {
        }

        public static void ShowSignIn(int iPaneCount, bool bOnlineOnly)
        {
        }

        /// <summary>
        /// There is one storage device and no pane to pick it in, so the selector completes at once.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback xCallback, object xState)
        {
            StorageSelectorResult xResult = new StorageSelectorResult(xState);
            if (xCallback != null)
            {
                xCallback(xResult);
            }
            return xResult;
        }

        public static Microsoft.Xna.Framework.Storage.StorageDevice EndShowStorageDeviceSelector(IAsyncResult xResult)
        {
            return new Microsoft.Xna.Framework.Storage.StorageDevice();
        }

        private class StorageSelectorResult : IAsyncResult
        {
            private object m_xState;

            public StorageSelectorResult(object xState)
            {
                m_xState = xState;
            }

            public object AsyncState { get { return m_xState; } }
            public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public class SignedInGamer
    {
        private GamerPrivileges m_xPrivileges = new GamerPrivileges();

        public GamerPrivileges Privileges
        {
            get { return m_xPrivileges; }
        }
    }

    /// <summary>
    /// Nobody is signed in, so every player's slot is empty.
    /// </summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex ePlayer]
        {
            get { return null; }
        }
    }

    public static class Gamer
    {
        private static SignedInGamerCollection m_xSignedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return m_xSignedInGamers; }
        }
    }
}
