/*
 * Wraps FacebookWindow with a constructor that ignores its extra arguments, a CanClose that always
 * returns true, and an empty Reset.
 */
using Account;
using App.Widgets;
using App.Cameras;
using App.Menus;

namespace Screens
{
    public class PassiveScreen : FacebookWindow
    {
        public PassiveScreen(App.Widgets.ScreenHost host, LaunchManager launchManager, App.Core.UserScreenHost screenHost, AccountScreens.AccountProvider accountProvider) : base(host)
        {
        }

        public bool CanClose()
        {
            return true;
        }

        public void Reset()
        {
        }
    }
}
