using App.Core;
using App.Menus;
using App.Widgets;
using Screens;
using Utilities;

namespace App.Cameras
{
    /// <summary>
    /// Registers the session and watcher screens with the host, then shows the session screen on
    /// request. Every public method reports failure as false rather than throwing.
    /// </summary>
    public class ScreenController2
    {
        private ScreenHost _host;
        private ScreenSession _session;
        private ScreenWatcher _watcher;
        public static readonly ScreenId LinkCommand = new ScreenId("CONL");
        public static readonly ScreenId NetworkCommand = new ScreenId("CONN");

        public ScreenController2(ScreenHost host, LaunchManager launchManager, ContactList contacts, EncryptedStore store)
        {
            _host = host;
            _session = new ScreenSession(host, launchManager, contacts, store);
            _watcher = new ScreenWatcher(host, launchManager);
        }

        public bool Connect()
        {
            if (_host == null || _session == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            // The session screen is registered first; if that fails, the watcher is never added,
            // and the nulled session makes later SendRequest calls return false.
            if (!_host.AddScreen(LinkCommand, _session))
            {
                _session = null;
                return false;
            }
            if (!_host.AddScreen(NetworkCommand, _watcher))
            {
                _watcher = null;
                return false;
            }
            return true;
        }
        public bool SendRequest(ScreenSession.ScreenRequest request, ScreenSession.ScreenCallback callback = null)
        {
            if (_session == null || _host == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            if (!_host.IsOpen())
            {
                Log2.LogStep("Screens are not on.");
                return false;
            }
            // The callback is handed to the session before the screen is shown, so it is in place
            // when the screen opens.
            _session.InitAppState(callback);
            _host.ShowScreen(LinkCommand, request);
            return true;
        }
        public bool SendAndCommit(ScreenSession.ScreenRequest request, ScreenSession.ScreenCallback callback = null)
        {
            // SendRequest does not check the watcher, so a failed watcher registration is caught
            // here before anything is shown.
            if (_watcher == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            if (!SendRequest(request, callback))
            {
                return false;
            }
            // Runs only after SendRequest succeeded, so the session is known to be non-null here.
            _session.ShowUpdate();
            return true;
        }
    }
}
