/*
 * Keeps an ordered list of WindowWorkspace collections for one WindowManager and coordinates their
 * lifetime, activation, drawing and input. Collections are created and removed by unique name.
 * AddCollection deactivates the others and activates the newcomer, while ActivateTopCollection
 * treats the last collection that passes the clip test as the top one. LayoutCollections and
 * CloseInactive draw inactive collections before active ones, with an optional fade call before
 * each active one. Most input-routing methods hand input to the focused window's Button while its
 * list is open, and otherwise to active collections in list order, stopping early when isRunning
 * is false, owner.p() is false or the handled collection has left the list.
 */
using Utilities;
using Engine;
using System;
using System.Collections.Generic;
using System.Linq;
namespace App.Widgets
{
    /// <summary>
    /// Collections master controller
    /// </summary>
    public class PopupCollectionManager
    {
        /// <summary>
        /// Starts true in the constructor and is cleared only by the finalizer; the routing loops
        /// reread it after each handler call and stop dispatching once it is false.
        /// </summary>
        private bool isRunning;//set to false to shut down

        #region Child Collections
        /// <summary>
        /// Owning window manager
        /// </summary>
        public WindowManager owner;
        /// <summary>
        /// Child collection list
        /// </summary>
        public List<WindowWorkspace> collections;
        /// <summary>
        /// If true, the background is faded behind active collections
        /// </summary>
        public bool fadeEnabled;
        /// <summary>
        /// When true, the background is faded behind an active popup collection
        /// </summary>
        public bool autoHideFade;
        /// <summary>
        /// Background fade amount
        /// </summary>
        public float fadeAmount;
        /// <summary>
        /// Construction
        /// </summary>
        public PopupCollectionManager(WindowManager manager)
        {
            // A null manager is only logged, not rejected, so construction completes with a null
            // owner; ClosePopup checks owner before each use, while most other methods use it
            // directly.
            if (manager == null)
            {
                Log2.LogMessage("Internal Error (Desktop)");
            }
            owner = manager;
            collections = new List<WindowWorkspace>();
            // With these defaults fade is off at 0.5 and autoHideFade is on, so
            // ShowPopupCollection still calls owner.WK.a for an active popup collection even while
            // fadeEnabled is false.
            fadeEnabled = false;
            autoHideFade = true;
            fadeAmount = 0.5f;
            isRunning = true;
        }
        ~PopupCollectionManager()
        {
            // isRunning is cleared first. ClosePopup then empties the list, so the
            // ClearAllBackgrounds and ResetAll calls that follow loop over no collections.
            isRunning = false;
            ClosePopup();
            ClearAllBackgrounds();
            ResetAll();
        }
        internal void Update()
        {
            // Refresh forwards here; RefreshWindows runs on every collection in list order,
            // whether active or not.
            for (int i = 0; i < collections.Count; i++)
            {
                collections[i].RefreshWindows();
            }
        }
        private bool LoadAllBackgrounds()
        {
            bool flag = true;
            // Every collection gets a LoadBackground attempt even after one fails; the result is
            // true only if all succeed, and true for an empty list.
            for (int i = 0; i < collections.Count; i++)
            {
                if (!collections[i].LoadBackground())
                {
                    flag = false;
                }
            }
            return flag;
        }
        private void ClearAllBackgrounds()
        {
            for (int i = 0; i < collections.Count; i++)
            {
                collections[i].ClearBackground();
            }
        }
        /// <summary>
        /// Checks that all collections are valid
        /// </summary>
        public bool AllStopped()
        {
            // Same all-must-pass pattern as LoadAllBackgrounds: ValidateWindows runs on every
            // collection, and an empty list yields true.
            bool flag = true;
            for (int i = 0; i < collections.Count; i++)
            {
                if (!collections[i].ValidateWindows())
                {
                    flag = false;
                }
            }
            return flag;
        }
        /// <summary>
        /// Reset all collections
        /// </summary>
        public void ResetAll()
        {
            // Backgrounds of every collection are cleared before any collection's windows are
            // initialized, then InitializeWindows runs in list order.
            ClearAllBackgrounds();
            for (int i = 0; i < collections.Count; i++)
            {
                collections[i].InitializeWindows();
            }
        }
        /// <summary>
        /// Create and append a new collection
        /// </summary>
        public WindowWorkspace AddCollection(string name)
        {
            // Names are unique per manager: a duplicate is logged and null is returned, so callers
            // must check the result. HasCollection returns false for a null or empty name, so such
            // a name passes this check.
            if (HasCollection(name))
            {
                Log2.LogStep("Collection already exists: " + name);
                return null;
            }
            // The new collection is given this manager as its parent, along with owner and the
            // name.
            WindowWorkspace collection = new WindowWorkspace(owner, name, this);
            // All existing collections are deactivated before the new one is appended and
            // activated, so the newcomer sits at the end of the list and is the one just
            // activated.
            foreach (WindowWorkspace t in collections)
            {
                //deactivate all others
                t.Deactivate();
            }
            collections.Add(collection);
            collection.Activate();//wake up this collection
            return collection;
        }
        /// <summary>
        /// Deletes a collection by ID
        /// </summary>
        public bool RemoveCollectionByName(string name)
        {
            // Matching uses string.Equals, which is ordinal and case-sensitive; only the first
            // match is taken, and AddCollection's duplicate check keeps names unique.
            WindowWorkspace collection = (from t in collections where t.Name.Equals(name) select t).FirstOrDefault();
            if (collection == null)
            {
                Log2.LogStep("Could not find collection");
                return false;
            }
            // Both removal paths share the same teardown in RemoveCollection.
            return RemoveCollection(collection);
        }
        /// <summary>
        /// Deletes a collection by reference
        /// </summary>
        public bool RemoveCollection(WindowWorkspace collection)
        {
            // A null reference is logged and reported as false without touching the list.
            if (collection == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            // Windows are initialized and cleared before the collection leaves the list, and
            // owner.S() runs once it is gone. The result of Remove is not checked, so a collection
            // that was never in the list still yields true.
            collection.InitializeWindows();
            collection.ClearWindows();
            collections.Remove(collection);
            owner.S();
            return true;
        }
        /// <summary>
        /// Activates a collection by ID
        /// </summary>
        private bool ActivateCollection(string name)
        {
            // FindCollection logs its own miss, so a missing name produces two log lines here.
            WindowWorkspace collection = FindCollection(name, true);
            if (collection == null)
            {
                Log2.LogStep("No collection: " + name);
                return false;
            }
            // Only the matching collection is activated, and only if it was inactive; every other
            // collection keeps its current state.
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace other = collections[i];
                if (other == collection && !other.IsActive())
                {
                    other.Activate();
                }
            }
            return true;
        }
        internal void ClosePopup()
        {
            // Steps run in this order: owner.aF(), then owner.aS() when owner.aN() holds, then the
            // list is emptied, then owner.ab(). The owner calls are skipped when owner is null,
            // but the list is always cleared. No per-collection teardown runs before Clear.
            if (owner != null)
            {
                owner.aF();
            }
            if (owner != null)
            {
                if (owner.aN())
                {
                    Log2.LogStep("Popup was on - turning it off");
                    owner.aS();
                }
            }
            collections.Clear();
            if (owner != null)
            {
                owner.ab();
            }
        }
        internal void ReleaseActive()
        {
            // Every active collection is deactivated first. ActivateTopCollection then activates
            // at most one, so afterwards only the top candidate is active, or none if no
            // collection qualifies.
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection.IsActive())
                {
                    collection.Deactivate();
                }
            }
            ActivateTopCollection();
        }
        internal void c()
        {
            // Forwards to ReleaseActive and does nothing else.
            ReleaseActive();
        }
        /// <summary>
        /// Thin public wrappers. Close returns false when no collection has the name, Refresh runs
        /// Update, and SetTransition treats null as disabling fade.
        /// </summary>
        public bool Close(string name) { return RemoveCollectionByName(name); }
        public void Refresh() { Update(); }
        public void SetTransition(float? amount) { SetFadeAmount(amount); }
        internal bool ProcessCollections()
        {
            // Active collections get Tick and inactive ones get UpdateWindows. Tick is evaluated
            // before the !flag test, so it runs for every active collection even after an earlier
            // one returned true; the result is true if any Tick returned true.
            bool flag = false;
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection.IsActive())
                {
                    if (collection.Tick() && !flag)
                    {
                        flag = true;
                    }
                }
                else
                {
                    collection.UpdateWindows();
                }
            }
            return flag;
        }
        public void EnableFade(float? amount = null)
        {
            fadeEnabled = true;
            // A null amount falls back to 0.5, so EnableFade() and EnableFade(null) both store
            // 0.5. The value is stored without any range check.
            fadeAmount = (amount ?? 0.5f);
        }
        public void DisableFade()
        {
            fadeEnabled = false;
        }
        public float? GetFadeAmount()
        {
            // Null whenever fade is off, even though fadeAmount keeps its last value. DisableFade
            // followed by EnableFade(null) gives 0.5, not the earlier amount.
            if (!fadeEnabled)
            {
                return null;
            }
            return new float?(fadeAmount);
        }
        public void SetFadeAmount(float? amount)
        {
            // Null maps to DisableFade and leaves fadeAmount unchanged; any value goes through
            // EnableFade, which stores it.
            if (amount == null)
            {
                DisableFade();
                return;
            }
            EnableFade(new float?(amount.Value));
        }
        internal void LayoutCollections()
        {
            // With no owner.Xv, two passes draw all inactive collections first and all active ones
            // after. When fadeEnabled, owner.WK.a(fadeAmount) is called before each active
            // collection is drawn, so two active collections lead to two calls.
            if (owner.Xv == null)
            {
                for (int i = 0; i < collections.Count; i++)
                {
                    if (!collections[i].IsActive())
                    {
                        collections[i].Draw();
                    }
                }
                for (int i = 0; i < collections.Count; i++)
                {
                    if (collections[i].IsActive())
                    {
                        if (fadeEnabled)
                        {
                            owner.WK.a(fadeAmount);
                        }
                        collections[i].Draw();
                    }
                }
            }
            else
            {
                // With owner.Xv set, that collection is never drawn here. Collections other than
                // owner.Xv and owner.xB are drawn first, then owner.xB gets the optional fade call
                // and is drawn last. Activity state is not consulted in this branch.
                for (int i = 0; i < collections.Count; i++)
                {
                    if (collections[i] != owner.Xv && collections[i] != owner.xB)
                    {
                        collections[i].Draw();
                    }
                }
                for (int i = 0; i < collections.Count; i++)
                {
                    if (collections[i] != owner.Xv && collections[i] == owner.xB)
                    {
                        if (fadeEnabled)
                        {
                            owner.WK.a(fadeAmount);
                        }
                        collections[i].Draw();
                    }
                }
            }
        }
        internal bool HasVisibleCollection()
        {
            // Returns true at the first collection other than owner.Xv that has a current window;
            // owner.Xv itself is ignored.
            for (int i = 0; i < collections.Count; i++)
            {
                if (collections[i] != owner.Xv)
                {
                    if (collections[i].HasCurrentWindow())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        internal void CloseInactive()
        {
            // Calls DrawCurrentWindow(false) on every collection except owner.Xv, inactive ones
            // first and active ones second, the same layering as LayoutCollections.
            for (int i = 0; i < collections.Count; i++)
            {
                if (collections[i] != owner.Xv)
                {
                    if (!collections[i].IsActive())
                    {
                        collections[i].DrawCurrentWindow(false);
                    }
                }
            }
            for (int i = 0; i < collections.Count; i++)
            {
                if (collections[i] != owner.Xv)
                {
                    if (collections[i].IsActive())
                    {
                        collections[i].DrawCurrentWindow(false);
                    }
                }
            }
        }
        internal bool ShowPopupCollection()
        {
            // Without owner.Xv nothing is drawn and false is returned.
            if (owner.Xv == null)
            {
                return false;
            }
            // Only a collection whose Name starts with uppercase 'M' is accepted; any other is
            // logged and not drawn.
            if (owner.Xv.Name[0] != 'M')
            {
                Log2.LogStep("Invalid popup collection");
                return false;
            }
            // This call is governed by autoHideFade rather than fadeEnabled and passes the fixed
            // 0.5 instead of fadeAmount.
            if (autoHideFade && owner.Xv.IsActive())
            {
                owner.WK.a(0.5f);
            }
            owner.Xv.Draw();
            return true;
        }
        /// <summary>
        /// Return false if we don't want to go back
        /// </summary>
        internal bool AdvanceCollection()
        {
            bool result = false;
            // An open list on the active controller takes priority: it gets UpdateChoice and the
            // call reports true without touching any collection.
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                button.UpdateChoice();
                return true;
            }
            // When owner.SkinOptions.BTG is nonzero the top collection is chosen first, and a
            // false from ActivateTopCollection, meaning no candidate, ends the call with false.
            if (owner.SkinOptions.BTG != 0)
            {
                if (!ActivateTopCollection())
                {
                    return false;
                }
            }
            // The result comes from the active collection's UpdateFocusedWindow, or is false when
            // no collection is active.
            WindowWorkspace collection = GetActiveCollection();
            if (collection == null)
            {
                result = false;
            }
            else
            {
                result = collection.UpdateFocusedWindow();
            }
            return result;
        }
        private bool ActivateTopCollection()
        {
            WindowWorkspace collection = null;
            // The whole list is scanned and the last candidate wins, either because it has no clip
            // dimension or because owner.a(ClipArea, null) accepts it. For example, in [A, B, C]
            // where B and C qualify, C is chosen. Other active collections are not deactivated on
            // this path.
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace candidate = collections[i];
                if ((!candidate.hasClipDimension) || (owner.a(candidate.ClipArea, null)))
                {
                    collection = candidate;
                }
            }
            if (collection == null)
            {
                // When no candidate qualifies, every active collection is deactivated, so
                // GetActiveCollection then returns null.
                for (int j = 0; j < collections.Count; j++)
                {
                    WindowWorkspace other = collections[j];
                    if (other.IsActive())
                    {
                        other.Deactivate();
                    }
                }
                return false;
            }
            // FocusDefault runs only on the change from inactive to active, so an already active
            // collection keeps its current focus.
            if (!collection.IsActive())
            {
                collection.Activate();
                collection.FocusDefault();
            }
            return true;
        }
        internal bool RouteKeyInput(sbyte action, bool pressed, byte player, bool repeat)
        {
            // Same open-list priority as AdvanceCollection, using ProcessAction.
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                return button.ProcessAction(action, pressed, player, repeat);
            }
            WindowWorkspace collection = null;
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace candidate = collections[i];
                // A null entry stops routing at once and reports the input as handled.
                if (candidate == null)
                {
                    return true;
                }
                // Unlike the other Route methods, one target is chosen with the same clip rule as
                // ActivateTopCollection, and only that collection receives the input.
                if ((!candidate.hasClipDimension) || (owner.a(candidate.ClipArea, null)))
                {
                    collection = candidate;
                }
            }
            if (collection == null)
            {
                // False means no collection qualified to receive the key.
                return false;
            }
            // As in ActivateTopCollection, a collection that becomes active takes its default
            // focus, so the click that reaches it lands on its window.
            if (!collection.IsActive())
            {
                collection.Activate();
                collection.FocusDefault();
            }
            return collection.HandleInput(action, pressed, player, repeat);
        }
        internal bool RouteAxis(float value)
        {
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                return button.HandleAnalog(value);
            }
            // Every active collection receives HandleElapsed in list order, and the result is true
            // if any handled it. After each call routing stops with true when the manager has
            // stopped, owner.p() is false, or the collection's name is gone, because the handler
            // may have changed the list under the loop index.
            bool flag = false;
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection == null)
                {
                    return true;
                }
                if (collection.IsActive())
                {
                    // The name is read before the handler runs, so the presence check afterwards
                    // looks for the collection as it was when the input was dispatched.
                    string name = collection.Name;
                    if (collection.HandleElapsed(value))
                    {
                        flag = true;
                    }
                    if (!isRunning || !owner.p() || !HasCollection(name))
                    {
                        return true;
                    }
                }
            }
            return flag;
        }
        internal bool RouteInputEvent(KeyCode key)
        {
            // Same dispatch and stop rules as RouteAxis, using HandleButton; an open list gets
            // HandleKey instead.
            bool result = false;
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                return button.HandleKey(key);
            }
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection == null)
                {
                    return true;
                }
                if (collection.IsActive())
                {
                    string name = collection.Name;
                    WindowWorkspace previous = collection;
                    if (collection.HandleButton(key))
                    {
                        result = true;
                    }
                    if (!isRunning || !owner.p() || !HasCollection(name) || collection != previous)
                    {
                        return true;
                    }
                }
            }
            return result;
        }
        internal bool RouteTypedEvent(KeyCode key)
        {
            // Same dispatch and stop rules as RouteAxis, using HandleCancel; an open list gets
            // HandleKeyUp instead.
            bool result = false;
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                return button.HandleKeyUp(key);
            }
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection == null)
                {
                    return true;
                }
                if (collection.IsActive())
                {
                    string name = collection.Name;
                    WindowWorkspace previous = collection;
                    if (collection.HandleCancel(key))
                    {
                        result = true;
                    }
                    if (!isRunning || !owner.p() || !HasCollection(name) || collection != previous)
                    {
                        return true;
                    }
                }
            }
            return result;
        }
        internal bool RouteCharInput(char character)
        {
            bool result = false;
            Button button = GetActiveController();
            // An open list blocks character input completely: false is returned and no collection
            // sees the character.
            if (button != null && button.IsListOpen())
            {
                return false;
            }
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection == null)
                {
                    return true;
                }
                if (collection.IsActive())
                {
                    string name = collection.Name;
                    WindowWorkspace previous = collection;
                    if (collection.HandleCharacter(character))
                    {
                        result = true;
                    }
                    if (!isRunning || !owner.p() || !HasCollection(name) || collection != previous)
                    {
                        return true;
                    }
                }
            }
            return result;
        }
        public bool RouteCommand(WindowManager.GamepadInput input)
        {
            // Public gamepad counterpart. An open list gets the Button's HandleEvent; otherwise
            // each active collection's HandleEvent runs under the same stop rules as RouteAxis.
            bool result = false;
            Button button = GetActiveController();
            if (button != null && button.IsListOpen())
            {
                return button.HandleEvent(input);
            }
            for (int i = 0; i < collections.Count; i++)
            {
                WindowWorkspace collection = collections[i];
                if (collection == null)
                {
                    return true;
                }
                if (collection.IsActive())
                {
                    string name = collection.Name;
                    WindowWorkspace previous = collection;
                    if (collection.HandleEvent(input))
                    {
                        result = true;
                    }
                    if (!isRunning || !owner.p() || !HasCollection(name) || collection != previous)
                    {
                        return true;
                    }
                }
            }
            return result;
        }
        public bool RoutePointer(float x, float y)
        {
            // Pointer pairs go only to the active controller, whether or not its list is open;
            // there is no fallback to collections, and the result is false without a controller.
            Button button = GetActiveController();
            if (button == null)
            {
                return false;
            }
            return button.HandleAnalogPair(x, y);
        }
        internal WindowWorkspace GetFirstCollection()
        {
            // Returns null for an empty list instead of indexing into it.
            if (collections.Count <= 0)
            {
                return null;
            }
            return collections[0];
        }
        internal WindowWorkspace GetActiveCollection()//first active collection
        {
            // When several collections are active the earliest in the list wins here, while
            // ActivateTopCollection favours the latest.
            return (from t in collections where t.IsActive() select t).FirstOrDefault();
        }
        internal Window GetActiveView()
        {
            // Returns the focused window of the active collection, or null when none is active.
            WindowWorkspace collection = GetActiveCollection();
            if (collection == null)
            {
                return null;
            }
            return collection.GetFocusedWindow();
        }
        internal Window GetActiveMenu()
        {
            // Same as GetActiveView, but returns the collection's current window instead of its
            // focused one.
            WindowWorkspace collection = GetActiveCollection();
            if (collection == null)
            {
                return null;
            }
            return collection.GetCurrentWindow();
        }
        internal Button GetActiveController()
        {
            // Returns null when there is no active collection or no focused window; every Route
            // method, AdvanceCollection and IsInteractive start from this lookup.
            Window window = GetActiveView();
            if (window == null)
            {
                return null;
            }
            return window.E(false);
        }
        public bool IsInteractive()
        {
            // The listed kinds are interactive whatever their list state; Dash counts only while
            // its list is open. Any other kind, or no controller, gives false.
            Button button = GetActiveController();
            if (button == null)
            {
                return false;
            }
            switch (button.Kind)
            {
                case Button.ButtonKind.Colon:
                case Button.ButtonKind.Period:
                case Button.ButtonKind.Slash:
                case Button.ButtonKind.Open:
                case Button.ButtonKind.Bracket:
                case Button.ButtonKind.Tab:
                case Button.ButtonKind.Newline:
                case Button.ButtonKind.Symbol:
                    return true;
                case Button.ButtonKind.Dash:
                    if (button.IsListOpen())
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Gets a collection or fails
        /// </summary>
        internal WindowWorkspace FindCollection(string name, bool logErrors = true)
        {
            // A null or empty name and a missing name both return null; passing logErrors as false
            // silences both log lines for callers that only probe.
            if (string.IsNullOrEmpty(name))
            {
                if (logErrors)
                {
                    Log2.LogStep("No Collection ID");
                }
                return null;
            }
            WindowWorkspace collection = (from t in collections where t.Name.Equals(name) select t).FirstOrDefault();
            if (collection == null)
            {
                if (logErrors)
                {
                    Log2.LogStep("ID: '" + name + "' not found");
                }
                return null;
            }
            return collection;
        }
        /// <summary>
        /// Checks if a given collection already exists
        /// </summary>
        internal bool HasCollection(string name)
        {
            // Unlike FindCollection, a null or empty name is always logged, and a missing name is
            // not logged. True only on an exact, case-sensitive match.
            if (string.IsNullOrEmpty(name))
            {
                Log2.LogStep("No Collection ID");
                return false;
            }
            WindowWorkspace collection = (from t in collections where t.Name.Equals(name) select t).FirstOrDefault();
            if (collection == null)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
