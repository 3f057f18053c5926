/*
 * Plays the multiplayer sound effects. LoadSounds builds a SoundBank from fourteen wave files and
 * stores one id per slot. PlayEvent, a and PlayAlert all go through PlaySound, which checks the
 * global sound switch, the bank, the slot number and the slot id, then applies the per-category
 * options. The calls must come in order: construct, then LoadSounds, then the play methods.
 * UnloadSounds drops the bank, so plays fail until LoadSounds runs again, and options are read
 * fresh from the provider on each play that passes those checks.
 */
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace Game
{
  public class MultiplayerSounds
  {
    //===============================================================
    #region Public Types and Constants...
    private const string MpSoundsFolder = @"Content/Common/Sounds/Mp";

    /// <summary>
    /// These indices must stay in the same order as the file names in LoadSounds. PlaySound uses
    /// the ranges 0..8 (connection), 9..12 (chat) and 13 (alert), and a (random chat) adds to
    /// MpIdxChat0, so the chat entries must stay contiguous.
    /// </summary>
    private const int MpIdxLogin         = 0;
    private const int MpIdxLogout        = 1;
    private const int MpIdxPlOnline      = 2;
    private const int MpIdxPlOffline     = 3;
    private const int MpIdxIncomingReq   = 4;
    private const int MpIdxConnectOk     = 5;
    private const int MpIdxConnectFail   = 6;
    private const int MpIdxStartGame     = 7;
    private const int MpIdxForceLogout   = 8;
    private const int MpIdxChat0         = 9;
    private const int MpIdxChat1         = 10;
    private const int MpIdxChat2         = 11;
    private const int MpIdxChat3         = 12;
    private const int MpIdxAlert         = 13;
    /// <summary>
    /// Slot count, here 14: it sizes soundIds and bounds both the load loop and PlaySound's range
    /// check.
    /// </summary>
    private const int MpIdxMax           = 14;

    /// <summary>
    /// Number of chat variations: a picks an index below this and rejects any index at or above it.
    /// </summary>
    private const int MpChatNum          = 4;

    public static int GetConnectionSoundCount()
    {
      return MpChatNum;
    }

    public static int GetSoundCount()
    {
      return MpIdxMax;
    }
    #endregion Public Types and Constants


    //===============================================================
    #region Private Fields...
    private DisplayProfile game;

    private LaunchManager launchManager;
    /// <summary>
    /// One bank id per slot, indexed by the MpIdx constants; a negative value means the slot is not
    /// loaded, and PlaySound refuses it.
    /// </summary>
    private int[] soundIds = new int[MpIdxMax];
    private SoundEngine soundEngine;
    /// <summary>
    /// Called on every play that passes PlaySound's checks, so option changes take effect without
    /// reloading; a null provider is treated as no options.
    /// </summary>
    private MultiplayerSession2.OptionsProvider optionsProvider;
    private SoundBank soundBank;
    #endregion Private Fields


    //===============================================================
    #region Constructor...
    public MultiplayerSounds(DisplayProfile game, LaunchManager options, MultiplayerSession2.OptionsProvider optionsAccessor)
    {
      this.game = game;
      Log2
        .LogCondition(this.game != null, "No game.");
      this.launchManager = options;
      this.optionsProvider = optionsAccessor;
      // Each slot reads as not loaded until LoadSounds stores a valid id in it.
      for (int i = 0; i < MpIdxMax; i++)
      {
        this.soundIds[i] = -1;
      }
    }
    #endregion Constructor


    //===============================================================
    #region Public Methods...
    public bool LoadSounds(SoundEngine deviceInfo, bool alert = true)
    {
      // A null argument keeps the engine from an earlier call, so a reload can pass null.
      if (deviceInfo != null)
      {
        this.soundEngine = deviceInfo;
      }
      // The game is checked here because the constructor only logs a null game and does not reject
      // it.
      if (this.game == null || this.soundEngine == null)
      {
        if (alert)
        {
          Log2.LogNoteR(null);
        }
        return false;
      }
      string[] fileNames = {
               "MpLogin.wav",
               "MpLogout.wav",
               "MpPlOnline.wav",
               "MpPlOffline.wav",
               "MpIncomingReq.wav",
               "MpConnectOk.wav",
               "MpConnectFail.wav",
               "MpStartGame.wav",
               "MpForceLogout.wav",
               "MpChat1.wav",
               "MpChat2.wav",
               "MpChat3.wav",
               "MpChat4.wav",
               "MpAlert.wav" };
      this.soundBank = new SoundBank(this.game, this.soundEngine);

      bool result = true;
      // The loop keeps going after a failure, so the other slots still load; result turns false if
      // any slot fails, and each failed slot keeps its negative id.
      for (int i = 0; i < MpIdxMax; i++)
      {
        this.soundIds[i] = this.soundBank.A(MpSoundsFolder + "/" + fileNames[i], 1);
        if (this.soundIds[i] < 0)
        {
          Log2.LogStep("Could not load sound '" + fileNames[i] + "'.");
          result = false;
        }
      }

      return result;
    }

    public void UnloadSounds()
    {
      // If nothing was loaded, there is nothing to release.
      if (this.soundEngine == null
          || this.soundBank == null)
      {
        return;
      }
      this.soundBank.B();
      // With the bank cleared, PlaySound logs and returns false until LoadSounds builds a new one.
      this.soundBank = null;
    }

    public void PlayEvent(MultiplayerSession.ClientEvent evKind)
    {
      // Events not listed here play nothing; ChatIn plays the alert slot, not a chat variation.
      switch (evKind)
      {
        case MultiplayerSession.ClientEvent.LoggedIn:
          this.PlaySound(MpIdxLogin);
          break;
        case MultiplayerSession.ClientEvent.JustLoggedOut:
          this.PlaySound(MpIdxLogout);
          break;
        case MultiplayerSession.ClientEvent.PlayerConnected:
          this.PlaySound(MpIdxPlOnline);
          break;
        case MultiplayerSession.ClientEvent.PlayerDisconnected:
          this.PlaySound(MpIdxPlOffline);
          break;
        case MultiplayerSession.ClientEvent.JoinRequestSent:
          this.PlaySound(MpIdxIncomingReq);
          break;
        case MultiplayerSession.ClientEvent.AllConnected:
          this.PlaySound(MpIdxConnectOk);
          break;
        case MultiplayerSession.ClientEvent.GameAborted:
          this.PlaySound(MpIdxConnectFail);
          break;
        case MultiplayerSession.ClientEvent.GameStarted:
          this.PlaySound(MpIdxStartGame);
          break;
        case MultiplayerSession.ClientEvent.ForceLogout:
          this.PlaySound(MpIdxForceLogout);
          break;
        case MultiplayerSession.ClientEvent.ChatIn:
          this.PlaySound(MpIdxAlert);
          break;
      }
    }

    /// <summary>
    /// Plays one chat variation: a value of 0 to 3 picks that variation, and a negative value picks
    /// one at random.
    /// </summary>
    public bool a(int chatIdx = -1)
    {
      // For example, chatIdx 7 logs and then recurses with -1, which falls through to the random
      // pick.
      if (chatIdx >= MpChatNum)
      {
        Log2.LogStep("Bad num: " + chatIdx.ToString());
        return this.a(-1);
      }
      if (chatIdx < 0)
      {
        chatIdx = DataHelpers.RandomBelow(MpChatNum);
      }
      // For example, chatIdx 2 plays slot 11, MpChat3.wav.
      return this.PlaySound(MpIdxChat0 + chatIdx);
    }

    public void ProcessEvent(MultiplayerSession.ClientEvent clientEvent) => this.PlayEvent(clientEvent);

    public bool PlayAlert()
    {
      return this.PlaySound(MpIdxAlert);
    }
    #endregion Public Methods


    //===============================================================
    #region Private Methods...
    private bool PlaySound(int num)
    {
      // The global sound switch is consulted only when both the manager and its Module are
      // present; otherwise this check is skipped.
      if (this.launchManager != null
            && this.launchManager.Module != null
            && this.launchManager.Module.aWd.SoundOn == false)
      {
        return false;
      }
      if (this.soundBank == null)
      {
        Log2.LogNoteR(null);
        return false;
      }

      if (num < 0 || num >= MpIdxMax)
      {
        Log2.LogStep("Bad num: " + num.ToString());
        return false;
      }

      if (this.soundIds[num] < 0)
      {
        Log2.LogStep(string.Format("Sound {0} is not loaded.", num));
        return false;
      }

      //
      // Get the 'Mp' options.
      //
      MultiplayerSession2.Options mpOptions = this.optionsProvider == null
                              ? null
                              : this.optionsProvider();

      //
      // Decide whether to play this sound, and what's the volume.
      //
      if (num >= MpIdxLogin && num <= MpIdxForceLogout) // Connection sounds.
      {
        // With no options, connection sounds still play, at volume 1f.
        if (mpOptions != null)
        {
          if (mpOptions.ConnSoundsVolume == 0)
          {
            // Volume off.
            return true;
          }
          // ConnSounds 1 admits only slots 4 to 7, so Login (0) or ForceLogout (8) returns true
          // without playing; option filtering returns true, not false.
          if (mpOptions.ConnSounds == 1
              && (num < MpIdxIncomingReq || num > MpIdxStartGame))
          {
            // Only some sounds are audible, this sound is not on the list.
            return true;
          }
        }

        this.soundBank.A(this.soundIds[num], mpOptions == null ? 1f : mpOptions.ConnSoundsVolume);
        this.soundBank.A(this.soundIds[num], false);
        return true;
      }
      else if (num >= MpIdxChat0 && num < MpIdxAlert) // Chat sounds.
      {
        // Chat sounds need options: with a null provider or null options they stay silent.
        if (mpOptions == null
            || mpOptions.ChatSoundsOn == false)
        {
          // Chat sounds off.
          return true;
        }
        // Chat volume is scaled down, e.g. ChatSoundsVolume 1.0 gives 0.6 and 0.5 gives 0.3.
        float volume = mpOptions.ChatSoundsVolume * 0.6f;

        this.soundBank.A(this.soundIds[num], volume);
        this.soundBank.A(this.soundIds[num], false);
        return true;
      }
      else if (num == MpIdxAlert)
      {
        // Always play.
        this.soundBank.A(this.soundIds[num], false);
        // The alert ignores mpOptions and sets no volume, so only the global switch, the bank and
        // the load checks can silence it.
        return true;
      }

      return false;
    }
    #endregion Private Methods
  }
}
