/*
 * Tracks one unlock attempt through fields that its methods share: the pending item, the current
 * state, a ready flag and an optional timestamp for consuming. ShowPurchaseError resets this state
 * when an item is pending or the state is not Idle, then shows a "cannot be purchased" popup only
 * if the window manager allows it. IsUnlockBusy reports those same two conditions. ResetUnlock
 * clears all four fields.
 */
using System;
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus {
    internal class PurchaseUnlocker {
        public delegate void UnlockAction();
        enum UnlockState { Idle, Unlocking, Purchasing, Finished }
        public enum PurchaseStatus { None, Success, Failed, Cancelled, Expired }
        public class UnlockResult {}
        public delegate UnlockResult UnlockResultFactory(ScreenId? screen, string name);
        public delegate bool UnlockCheck(ScreenId screen, DateTime? time);

        readonly DisplayProfile displayProfile;
        readonly WindowManager windowManager;
        readonly UnlockResultFactory resultFactory;
        readonly UnlockCheck unlockCheck;

        ScreenId unlockItem;
        UnlockState action;
        bool consumeReady;
        DateTime? consumeAt;

        public PurchaseUnlocker(DisplayProfile displayProfile, WindowManager windowManager, UnlockResultFactory resultFactory, UnlockCheck unlockCheck) {
            this.displayProfile = displayProfile;
            this.windowManager = windowManager;
            this.resultFactory = resultFactory;
            this.unlockCheck = unlockCheck;
        }

        /// <summary>
        /// Logs and returns false when no check delegate was supplied, so the delegate is never
        /// invoked while null.
        /// </summary>
        bool CheckUnlock(ScreenId screen, DateTime? time) {
            if (unlockCheck == null) {
                Log2.LogNoteR(null);
                return false;
            }
            return unlockCheck(screen, time);
        }

        /// <summary>
        /// Example: consumeAt is 10:00:00 UTC. A call at 10:00:01 returns false. A call at 10:00:02
        /// clears consumeAt, sets the flag and returns true. The next call then consumes that flag
        /// and returns true again.
        /// </summary>
        public bool TryConsumeReady() {
            if (consumeReady) {
                consumeReady = false;
                return true;
            }

            if (consumeAt != null) {
                if (DateTime.UtcNow >= consumeAt.Value.AddSeconds(2)) {
                    consumeAt = null;
                    consumeReady = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each busy condition is checked and reset on its own, so ResetUnlock can run twice before
        /// the popup.
        /// </summary>
        public bool ShowPurchaseError(ScreenId screen) {
            if (unlockItem.a()) {
                Log2.LogCritical("Already unlocking: " + unlockItem.ToString());
                this.ResetUnlock();
            }

            if (action != UnlockState.Idle) {
                Log2.LogCritical("Action is already: " + action.ToString());
                this.ResetUnlock();
            }

            bool canShowPopup = false;
            // A popup needs a non-null window manager and both of its checks to pass; otherwise
            // only a warning is logged.
            if (windowManager != null && windowManager.p() && !windowManager.aN()) {
                canShowPopup = true;
            }

            if (!canShowPopup) {
                Log2.LogCritical("Warning: Cannot show popup.");
            }

            Log2.LogNoteM(null);

            if (canShowPopup) {
                windowManager.B("Sorry", "This item cannot be purchased."
                    + "\n\nCheck the logs for more details.");
            }

            // Returns false on every path, even after the popup is shown.
            return false;
        }

        /// <summary>
        /// The state is checked before the item, so when both are set only the state is logged.
        /// </summary>
        public bool IsUnlockBusy(bool log=false) {
            if (action != UnlockState.Idle) {
                if (log) {
                    Log2.LogStep("Action: " + action.ToString());
                }

                return true;
            }

            if (unlockItem.a()) {
                if (log) {
                    Log2.LogStep("_unlockItem: " + unlockItem.ToString());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the state to Idle and drops any pending consume, whether flagged or timed.
        /// </summary>
        public void ResetUnlock() {
            unlockItem.A();
            action = UnlockState.Idle;
            consumeReady = false;
            consumeAt = null;
        }
    }
}
