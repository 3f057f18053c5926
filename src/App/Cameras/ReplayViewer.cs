using Account;
using Utilities;
using Game;
using App.Core;
using App.Menus;
using App.Widgets;

namespace App.Cameras
{
    public class ReplayViewer
    {
        /// <summary>UI.</summary>
        private ScreenHost rBHearts;

        internal LaunchManager context;

        /// <summary>MW.</summary>
        private CabinetScreen _MW;

        /// <summary>Expose MW.</summary>
        public CabinetScreen GetReplay()
        {
            return this._MW;
        }

        /// <summary>Setup local.</summary>
        public ReplayViewer(ScreenHost pHandConNet, LaunchManager pMParse) {
            this.rBHearts = pHandConNet;

            this.context = pMParse;

            this._MW = new CabinetScreen(this, this.rBHearts, Key);
        }

        public bool IsReady()
        {
            if (this._MW.TryLoad() == false) {
                return false;
            }

            return true;
        }

        public bool IsActive()
        {
            return true;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public static bool IsSessionKey(ScreenId pId)
        {
            if (pId.IsValid() == false)
            {
                Log2.LogNoteD();

                return false;
            }

            if(pId == Key) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>Get match.</summary>
        public static readonly ScreenId Key = new ScreenId("cbVW");
    }
}
