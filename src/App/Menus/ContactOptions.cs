using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using App.Cameras;
using App.Core;
using App.Widgets;
using Engine;
using Newtonsoft.Json;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// The "Titles" pages: the other games of the maker, read from the ad feed, one page at a time,
	/// with the platforms each runs on and where to get it.
	/// </summary>
	public class ContactOptions
	{
		public enum AppInfo
		{
			bvs,
			Hearts
		}

		public enum Platform
		{
			Windows,
			Mac,
			Linux,
			IPhone,
			IPad,
			Android,
			Xbox
		}

		public class AdLayout
		{
			public bool HideBackgrounds;
		}

		public class AdText
		{
			public string Title;
			public string Description;
			public string Line2;
			public string Line3;
		}

		public class AdDisplay
		{
			public string CenterPicture;
			public float ScaleX = 1f;
			public float ScaleY = 1f;
		}

		/// <summary>
		/// One page of the feed.
		/// </summary>
		public class Ad
		{
			public string Game;
			public AdText Text = new AdText();
			public AdDisplay Display = new AdDisplay();
			public AdLayout Layout = new AdLayout();
			public List<Platform> Platforms = new List<Platform>();
			public string StoreKind;
			public string DownloadUrl;
			public string HomeUrl;
			public string Picture1;
			public string Picture2;
		}

		private readonly DisplayProfile profile;
		private readonly AppInfo app;
		private readonly ScreenId recommendScreen;
		private List<Ad> ads = new List<Ad>();
		private IntHolder page;
		private Texture picture1;
		private Texture picture2;

		public ContactOptions(DisplayProfile profile, AppInfo app, bool unused, ScreenId recommendScreen)
		{
			this.profile = profile;
			this.app = app;
			this.recommendScreen = recommendScreen;
		}

		/// <summary>
		/// Reads the feed for this program and player, and waits for it: the Titles screen lays out its
		/// pages as soon as it opens, and closes when there are none.
		/// </summary>
		public void Load(string url, string programId, string userName)
		{
			string query = url + "?program=" + Uri.EscapeDataString(programId ?? "") + "&user=" + Uri.EscapeDataString(userName ?? "");
			Task.Run(async () =>
			{
				try
				{
					using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
					{
						string json = await client.GetStringAsync(Http.ServerUrl(query));
						List<Ad> read = JsonConvert.DeserializeObject<List<Ad>>(json);
						if (read != null)
						{
							read.RemoveAll(a => a == null || a.Game == app.ToString());
							ads = read;
						}
					}
				}
				catch (Exception e)
				{
					Log2.LogStep("No game ads: " + e.Message);
				}
			}).Wait();
		}

		public void Reset()
		{
			ads = new List<Ad>();
			ReleasePictures();
		}

		/// <summary>
		/// The page number is kept in the player's settings through this holder.
		/// </summary>
		public void SetPageHolder(IntHolder holder)
		{
			page = holder;
		}

		private int GetPage()
		{
			if (ads.Count == 0)
			{
				return -1;
			}
			int p = page != null ? page.GetValue() : 0;
			return ((p % ads.Count) + ads.Count) % ads.Count;
		}

		private Ad GetAd()
		{
			int p = GetPage();
			return p < 0 ? null : ads[p];
		}

		private void SetPage(int p)
		{
			if (page == null)
			{
				page = new IntHolder(0);
			}
			page.SetValue(p);
		}

		public void ShowNext()
		{
			if (ads.Count > 0)
			{
				SetPage((GetPage() + 1) % ads.Count);
				ReleasePictures();
			}
		}

		public void ShowPrevious()
		{
			if (ads.Count > 0)
			{
				SetPage((GetPage() + ads.Count - 1) % ads.Count);
				ReleasePictures();
			}
		}

		public void Refresh()
		{
			ReleasePictures();
		}

		public int GetAdCount()
		{
			return ads.Count;
		}

		public AdText GetAdText()
		{
			return GetAd()?.Text;
		}

		public AdDisplay GetAdDisplay()
		{
			return GetAd()?.Display;
		}

		public AdLayout GetAdLayout()
		{
			return GetAd()?.Layout;
		}

		public bool Supports(Platform platform)
		{
			Ad ad = GetAd();
			return ad != null && ad.Platforms.Contains(platform);
		}

		private bool OnlyOn(Platform platform)
		{
			Ad ad = GetAd();
			return ad != null && ad.Platforms.Count == 1 && ad.Platforms[0] == platform;
		}

		public bool IsIPhone()
		{
			return OnlyOn(Platform.IPhone);
		}

		public bool IsIPad()
		{
			return OnlyOn(Platform.IPad);
		}

		public bool IsAndroid()
		{
			return OnlyOn(Platform.Android);
		}

		public bool IsXbox()
		{
			return OnlyOn(Platform.Xbox);
		}

		public bool IsMultiPlatform()
		{
			Ad ad = GetAd();
			return ad != null && ad.Platforms.Count > 1;
		}

		public bool IsAppStore()
		{
			return GetAd()?.StoreKind == "AppStore";
		}

		public string GetDownloadUrl()
		{
			return GetAd()?.DownloadUrl;
		}

		public void StartDownload()
		{
			BrowserHelper.OpenUrl(profile, null, null, GetDownloadUrl(), BrowserHelper.BrowserMode.Standard, BrowserHelper.BrowserTarget.External);
		}

		public void OpenHomePage()
		{
			BrowserHelper.OpenUrl(profile, null, null, GetAd()?.HomeUrl ?? "", BrowserHelper.BrowserMode.Site, BrowserHelper.BrowserTarget.External);
		}

		/// <summary>
		/// Opens the recommend screen for the current game, whose name the mail script gets as the text id.
		/// </summary>
		public void TellAFriend(WindowManager windows)
		{
			windows?.A(recommendScreen, new Screens.RecommendScreen.RecommendData { sender = GetAd()?.Game });
		}

		/// <summary>
		/// Loads the current page's pictures from their files; false while one cannot be read.
		/// </summary>
		public bool LoadPictures(bool log)
		{
			Ad ad = GetAd();
			if (ad == null)
			{
				return false;
			}
			picture1 = picture1 ?? LoadPicture(ad.Picture1, log);
			picture2 = picture2 ?? LoadPicture(ad.Picture2, log);
			return (ad.Picture1 == null || picture1 != null) && (ad.Picture2 == null || picture2 != null);
		}

		private Texture LoadPicture(string path, bool log)
		{
			if (StringUtil.IsEmpty(path))
			{
				return null;
			}
			Texture texture = new Texture(profile);
			if (!texture.LoadFromFile(path, true, Texture.RenderPass.Default))
			{
				if (log)
				{
					Log2.LogStep("Could not load " + path);
				}
				return null;
			}
			return texture;
		}

		public Texture GetPicture1()
		{
			return picture1;
		}

		public Texture GetPicture2()
		{
			return picture2;
		}

		public void ReleasePictures()
		{
			picture1?.Unload();
			picture2?.Unload();
			picture1 = null;
			picture2 = null;
		}
	}
}
