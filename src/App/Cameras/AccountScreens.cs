/*
 * Builds eight account screens from one shared set of constructor arguments and pairs each with a
 * static ScreenId, then acts on them as a group. RegisterScreens hands every id and screen pair to
 * the host, and InitializeScreens calls OnLoad on each screen that is present.
 * ValidateCurrentScreen asks the host for its current id and runs the check of only the matching
 * screen, across five of the screens. RefreshScreens closes or resets those same five screens. The
 * account, profile and change-notification delegates are passed through to the screens, and the
 * avatar callbacks below invoke them each time they run.
 */
using Engine;

using App.Widgets;
using App.Menus;
using Game;
using Utilities;
using Account;
using App.Core;



namespace App.Cameras
{
	public class AccountScreens
	{
		/// <summary>
		/// Host shared by every screen; RegisterScreens and ValidateCurrentScreen use it, and the
		/// avatar completion callback calls Back on it.
		/// </summary>
		App.Widgets.ScreenHost screens;
		public Screens.ConnectScreen NetworkSignInScreen;
		public Screens.RegistrationScreen RegistrationScreen;
		public Screens.CredentialsScreen LoginScreen;
		public Screens.PassiveScreen FcbScreen;
		public Screens.GoogleSignInScreen GogScreen;
		public Screens.AccountScreen ProfileScreen;
		public Screens.RankingsScreen RankScreen;
		public Screens.AvatarEditorPresenter AvatarScreen;
		
		/// <summary>
		/// Each getter returns its field even when it is null; LogCondition only reports the null
		/// case and does not stop the return.
		/// </summary>
		public Screens.ConnectScreen GetNetworkSignInScreen()
		{
			Log2.LogCondition(NetworkSignInScreen != null, "");
			return NetworkSignInScreen;
		}
		
		public Screens.CredentialsScreen GetLoginScreen()
		{
			Log2.LogCondition(LoginScreen != null, "");
			return LoginScreen;
		}

		public Screens.PassiveScreen GetFcbScreen()
		{
			Log2.LogCondition(FcbScreen != null, "");
			return FcbScreen;
		}

		public Screens.GoogleSignInScreen GetGogScreen()
		{
			Log2.LogCondition(GogScreen != null, "");
			return GogScreen;
		}

		public Screens.RegistrationScreen GetRegistrationScreen()
		{
			Log2.LogCondition(RegistrationScreen != null, "");
			return RegistrationScreen;
		}

		public Screens.AccountScreen GetProfileScreen()
		{
			Log2.LogCondition(ProfileScreen != null, "");
			return ProfileScreen;
		}

		public Screens.RankingsScreen GetRankScreen()
		{
			Log2.LogCondition(RankScreen != null, "");
			return RankScreen;
		}



		/// <summary>
		/// Each id is paired with its screen in RegisterScreens and compared with the host's
		/// current id in ValidateCurrentScreen.
		/// </summary>
		public static readonly ScreenId NetworkSignInScreenId	= new ScreenId("aNSL");
		public static readonly ScreenId RegistrationScreenId	= new ScreenId("aREG");
		public static readonly ScreenId LoginScreenId	= new ScreenId("aLOG");
		public static readonly ScreenId FcbScreenId	= new ScreenId("aFCB");
		public static readonly ScreenId GogScreenId	= new ScreenId("aGOG");
		public static readonly ScreenId AppleScreenId	= new ScreenId("aAPL");
		public static readonly ScreenId ProfileScreenId	= new ScreenId("aPRF");
		public static readonly ScreenId RankScreenId	= new ScreenId("aRNK");
		public static readonly ScreenId AvatarScreenId	= new ScreenId("aAVE");


		/// <summary>
		/// Screens receive these delegates rather than values, so each call sees whatever account
		/// or session the provider returns at that moment.
		/// </summary>
		public delegate Account2 AccountProvider();
		public delegate void AccountChangedHandler(bool updatePlayer);	// GamerData Changed
		public delegate MultiplayerSession2 ProfileProvider();		// Data exchange


		public AccountScreens(
			App.Widgets.ScreenHost bySc,
			 LaunchManager		storinne
			,App.Core.UserScreenHost	netMa
			,AccountProvider		resetPlayer
			,AccountChangedHandler 		dataChanged
			,ProfileProvider		getMinSpecset
			,string		headingSub
			)
		{
			// This only logs; construction continues, and later calls through the screens field
			// would then fail.
			Log2.LogCondition(bySc != null, "No screens");
			screens	= bySc;

			NetworkSignInScreen = new Screens.ConnectScreen(bySc,netMa,resetPlayer);
			RegistrationScreen = new Screens.RegistrationScreen(bySc,storinne,netMa,resetPlayer,dataChanged);
			LoginScreen = new Screens.CredentialsScreen(bySc,storinne,netMa);
			FcbScreen	= new Screens.PassiveScreen(bySc,storinne,netMa,resetPlayer);
			GogScreen = new Screens.GoogleSignInScreen(bySc,storinne,netMa,resetPlayer,headingSub);
			ProfileScreen	= new Screens.AccountScreen(bySc,storinne,resetPlayer,getMinSpecset);
			RankScreen = new Screens.RankingsScreen(bySc,storinne,resetPlayer,getMinSpecset);
			// Each lambda invokes resetPlayer again on every call, so the avatar editor always
			// works on the current account; the chain yields null when the provider or C() returns
			// null.
			AvatarScreen = new Screens.AvatarEditorPresenter(
				null,
				 bySc,
				 () => resetPlayer.Invoke()?.C()?.GetAvatarManager(),
			 	 () => resetPlayer.Invoke()?.C()?.GetAvatarView(),
			 	 cancelled =>
				 {
					 // The avatar ids are saved only on confirmation, but the host goes Back in
					 // both cases.
					 if (!cancelled)
					 {
						 resetPlayer.Invoke()?.C()?.SaveAvatarIds();
					 }
					 screens.Back();
				 }
				);
		}

		public bool RegisterScreens()
		{
			// Every call runs even after an earlier one fails, so all eight screens are attempted;
			// a single false result makes the whole method return false.
			bool	result	=	true;

			if (!screens.A(NetworkSignInScreenId,NetworkSignInScreen))	result	=	false;
			if (!screens.A(RegistrationScreenId,RegistrationScreen))	result	=	false;
			if (!screens.A(LoginScreenId,LoginScreen))	result	=	false;
			if (!screens.A(FcbScreenId,FcbScreen))	result	=	false;
			if (!screens.A(GogScreenId,GogScreen))	result	=	false;
			if (!screens.A(ProfileScreenId,ProfileScreen))	result	=	false;
			if (!screens.A(RankScreenId,RankScreen))	result	=	false;
			if (!screens.A(AvatarScreenId,AvatarScreen))	result	=	false;

			return result;
		}

		public void InitializeScreens()
		{
			NetworkSignInScreen?.OnLoad();
			RegistrationScreen?.OnLoad();
			LoginScreen?.OnLoad();
			FcbScreen?.OnLoad();
			GogScreen?.OnLoad();
			ProfileScreen?.OnLoad();
			RankScreen?.OnLoad();
			AvatarScreen?.OnLoad();
		}

		public bool ValidateCurrentScreen()
		{
			bool	result	=	true;

			// Only the screen whose id matches the current one is checked. For example, on
			// LoginScreenId only TryOpenSignIn runs and its value becomes the result. For the
			// profile, rank and avatar ids nothing is checked and the result stays true.
			if (
				(screens.GetCurrentScreen() == NetworkSignInScreenId)
				&&
				(!NetworkSignInScreen.TryShowConnect())
				)
			{
				result	=	false;
			}
			if (
				(screens.GetCurrentScreen() == RegistrationScreenId)
				&&
				(!RegistrationScreen.TryCommitProfile())
				)
			{
				result	=	false;
			}
			if (
				(screens.GetCurrentScreen() == LoginScreenId)
				&&
				(!LoginScreen.TryOpenSignIn())
				)
			{
				result	=	false;
			}
			if (
				(screens.GetCurrentScreen() == FcbScreenId)
				&&
				(!FcbScreen.CanClose())
				)
			{
				result	=	false;
			}
			if (
				(screens.GetCurrentScreen() == GogScreenId)
				&&
				(!GogScreen.TryOpenScreen())
				)
			{
				result	=	false;
			}


			return result;
		}
	
		public void RefreshScreens()
		{
			// Only the five sign-in and registration screens are closed or reset here; profile,
			// rank and avatar screens are left as they are.
			NetworkSignInScreen?.CloseScreen();
			RegistrationScreen?.CancelProfile();
			LoginScreen?.CloseScreen();
			FcbScreen?.Reset();
			GogScreen?.CloseScreen();
		}
	}
}
