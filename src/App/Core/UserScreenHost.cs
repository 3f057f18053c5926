/*
 * Builds and owns the user screens and their overlay manager. It registers those screens under
 * fixed IDs and answers which of them is showing.
 */
namespace App.Core
{
    using Utilities;
    using App.Boards;
    using App.Menus;
    using App.Widgets;
    using Screens;
    using App.Cameras;

    /// <summary>
    /// The UserSelectScreen constructor calls GetSession on this host, so launchManager is assigned
    /// before the screens are created.
    /// </summary>
    public class UserScreenHost
    {
        /// <summary>
        /// Four-character IDs under which the screens are registered; IsInKnownState and
        /// UserSelectScreen compare against them.
        /// </summary>
        public static readonly ScreenId UserSelectState = new("uUSR");
        public static readonly ScreenId LoadUserState = new("uLOD");
        public static readonly ScreenId NewUserState = new("uNEW");
        private readonly DisplayProfile displayProfile;
        private readonly LaunchManager launchManager;
        private readonly App.Widgets.ScreenHost screens;
        public UserSelectScreen UserSelectScreenField;
        public UserListView UserListScreen;
        public NewUserView NewUserScreen;
        public ContentScreen ContentScreen;
        public OverlayManager OverlayManager;

        /// <summary>
        /// The getters log when their field is null but still return it.
        /// </summary>
        public LaunchManager GetSession()
        {
            Log2.LogCondition(launchManager != null, "");
            return launchManager;
        }
        public UserSelectScreen GetUserSelectScreen()
        {
            Log2.LogCondition(UserSelectScreenField != null, "");
            return UserSelectScreenField;
        }
        public UserListView GetUserListScreen()
        {
            Log2.LogCondition(UserListScreen != null, "");
            return UserListScreen;
        }
        public NewUserView GetNewUserScreen()
        {
            Log2.LogCondition(NewUserScreen != null, "");
            return NewUserScreen;
        }
        public ContentScreen GetContentScreen()
        {
            Log2.LogCondition(ContentScreen != null, "");
            return ContentScreen;
        }
        public OverlayManager GetMenuTextures() => GetBackground();

        public OverlayManager GetBackground()
        {
            Log2.LogCondition(OverlayManager != null, "");
            return OverlayManager;
        }

        public UserScreenHost(DisplayProfile f, LaunchManager g, App.Widgets.ScreenHost h, WindowManager i, string j, bool k)
        {
            displayProfile = f;
            launchManager = g;
            Log2.LogCondition(h != null, "No screens");
            screens = h;
            UserSelectScreenField = new UserSelectScreen(i, h, this);
            UserListScreen = new UserListView(i, h, this);
            NewUserScreen = new NewUserView(i, h, this);
            // The content screen is given the launch manager's overlay and the j and k arguments.
            ContentScreen = new ContentScreen(i, h, launchManager.Overlay, j, k);
            OverlayManager = new OverlayManager(displayProfile, launchManager);
        }

        // registerScreens
        public bool RegisterScreens(bool f)
        {
            // Every registration is attempted even after one fails. The result is true only if all
            // succeed, and the country screen is registered only when f is set.
            bool g = true;
            if (!screens.RegisterScreen(UserSelectState, UserSelectScreenField))
            {
                g = false;
            }
            if (!screens.RegisterScreen(LoadUserState, UserListScreen))
            {
                g = false;
            }
            if (!screens.RegisterScreen(NewUserState, NewUserScreen))
            {
                g = false;
            }
            if (f && !screens.RegisterScreen(CountryFlagDisplay.CountryKey, ContentScreen))
            {
                g = false;
            }
            return g;
        }

        public bool IsAvailable()
        {
            return true;
        }

        public void ResetState()
        {
        }

        public ScreenId CurrentState()
        {
            return UserSelectState;
        }

        /// <summary>
        /// True when the screen host contains the select screen.
        /// </summary>
        public bool IsCurrentStateActive()
        {
            return screens.HasScreen(this.CurrentState());
        }

        public void ApplyCurrentState()
        {
            screens.ShowScreen(this.CurrentState(), (bool?)null);
        }

        /// <summary>
        /// True only when the screen host is open and its current screen is one of the four user
        /// screens.
        /// </summary>
        public bool IsInKnownState()
        {
            if (screens == null || !screens.IsOpen())
            {
                return false;
            }
            if (screens.GetCurrentScreen() == UserSelectState)
            {
                return true;
            }
            if (screens.GetCurrentScreen() == LoadUserState)
            {
                return true;
            }
            if (screens.GetCurrentScreen() == NewUserState)
            {
                return true;
            }
            if (screens.GetCurrentScreen() == CountryFlagDisplay.CountryKey)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards the account, g and h to the account's load handler and returns its result. It
        /// returns false when the account or its handler is missing.
        /// </summary>
        internal bool InvokeUserCallback(Account2 f, bool g, bool h)
        {
            if (f == null)
            {
                Log2.LogStep("No user.");
                return false;
            }
            if (f.Handlers?.LoadHandler == null)
            {
                Log2.LogStep("Callback not setup.");
                return false;
            }
            return f.Handlers.LoadHandler(f, g, h);
        }
    }
}
