// Stand-in for Unity's Player Identity sign-in package (UnityEngine.PlayerIdentity): nobody is signed in until the host's `login NAME` or `guest`.
namespace UnityEngine.PlayerIdentity
{
    public enum LoginStatus
    {
        Guest,
        LoggedIn
    }

    public sealed class PlayerIdentityManager
    {
        private PlayerIdentityManager(string userId, LoginStatus loginStatus)
        {
            this.userId = userId;
            this.loginStatus = loginStatus;
        }

        /// <summary>The signed-in player, or null when nobody is.</summary>
        public static PlayerIdentityManager Current { get; private set; }

        public string userId { get; }
        public LoginStatus loginStatus { get; }

        /// <summary>Stand-in only: the host's `login NAME`.</summary>
        public static void SignIn(string name) => Current = new PlayerIdentityManager(name, LoginStatus.LoggedIn);

        /// <summary>Stand-in only: the host's `guest`.</summary>
        public static void SignInAsGuest() => Current = new PlayerIdentityManager("guest-" + System.Guid.NewGuid().ToString("N").Substring(0, 8), LoginStatus.Guest);

        /// <summary>Stand-in only: nobody signed in.</summary>
        public static void SignOut() => Current = null;
    }
}

namespace UnityEngine.PlayerIdentity.UI
{
    /// <summary>The sign-in panel's controller: a plain component here.</summary>
    public class LoginStatusController : MonoBehaviour
    {
    }
}
