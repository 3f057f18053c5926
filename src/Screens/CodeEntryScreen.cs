using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Utilities;
using App.Widgets;
using App.Core;
using App.Menus;
using App.Cameras;
using Engine;

namespace Screens
{

	/// <summary>
	/// A "dialog" for entering codes to access downloadable content.
	/// </summary>

	public class CodeEntryScreen : App.Boards.DlcCodeDialog
	{
		private readonly LaunchManager launchManager;
		private readonly ItemPurchaseScreen purchaseScreen;
		private readonly StringHolder firstName;
		private readonly StringHolder lastName;
		private readonly StringHolder code;

		private const string CodeKey = "ACCESS_CODE_KEY_PLACEHOLDER";
		private const string StorageKey = "STORAGE_KEY_PLACEHOLDER";
		private const int MaxFirstNameLength = 80;
		private const int MaxLastNameLength = 80;
		private const int MaxCodeLength = 64;

		// -------- //

		public CodeEntryScreen(ScreenHost host, LaunchManager launchManager, ItemPurchaseScreen purchaseScreen) : base(host)
		{
			this.launchManager = launchManager;
			this.purchaseScreen = purchaseScreen;

			firstName = new StringHolder();
			lastName = new StringHolder();
			code = new StringHolder();
		}

		// -------- //

		public override void OnData(object data)
		{
			ItemPurchaseScreen.ShopItem item = purchaseScreen?.GetCurrentItem();
			if(item == null)
			{
				Log2.LogNoteH(null);
				window.CloseDialog();
				return;
			}

			MainWindow.SetTitle(item.Name + " - " + Localization.Get("Upgrades_EnterCode", "Enter Code", false)?.ToString());

			FirstNameBox.BindString(firstName, MaxFirstNameLength);
			LastNameBox.BindString(lastName, MaxLastNameLength);
			CodeBox.BindString(code, MaxCodeLength);

			MainWindow.ShowCloseButton(true, false);

			MainWindow.FitToContent();
			MainWindow.CentreOnScreen();
			MainWindow.StartShowAnimation(launchManager?.State?.AnimateWindows != true ? false : true, 0.1, false, 1f, false);
		}

		public override void OnRedraw()
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if(MainWindow != null && MainWindow.IsCloseButton(button))
			{
				Cancel();
			}
			else if(button == RedeemButton)
				ActivateItem();
			else if(button == PasteButton)
				RandomizeCode();
			else
				return false;

			return true;
		}

		internal void ActivateItem()
		{
			string error = ValidateAndStoreCode();
			if(StringUtil.HasText(error))
			{
				window.ShowError(error);
				return;
			}

			if(purchaseScreen?.ActivateCurrentItem() != true)
			{
				window.ShowError("The details entered are ok, but the item could not be activated.");
				return;
			}

			window.CloseDialog();
			if(!window.IsDialogOpen())
				window.ShowMessage(Localization.Get("Upgrades_YourPurchasedItemIsNowAvailable", "Your purchased item is now available!", false));
		}

		private string ValidateAndStoreCode()
		{
			ItemPurchaseScreen.ShopItem item = purchaseScreen?.GetCurrentItem();
			if(item == null)
				return "Not setup (O)";

			if(item.ItemCode == null)
				return "Not Setup (CC).";

			if(StringUtil.IsEmpty(item.StorageId))
				return "Not Setup (SN).";

			if(code == null)
				return "Not setup (NC)";

			firstName.Value = (firstName.Value ?? "").Trim();
			lastName.Value = (lastName.Value ?? "").Trim();
			code.Value = (code.Value ?? "").Trim();

			if(StringUtil.IsEmpty(firstName.Value))
				return "Please enter your first name.";

			if(StringUtil.IsEmpty(lastName.Value))
				return "Please enter your last name.";

			if(StringUtil.IsEmpty(code.Value))
				return "Please enter a code.";

			byte[] decryptedBytes = PayloadCodec.DecryptBase32(CodeKey, code.Value);
			if(decryptedBytes == null)
				return "The code entered is not correct.";

			string decoded = DataHelpers.AsciiBytesToString(decryptedBytes, false);
			if(decoded == null)
				return "There was a problem with the code.";

			if(decoded.Length != 14)
			{
				Log2.LogStep("DDL=" + decoded.Length);
				return "There was a problem parsing the code.";
			}

			if(decoded[0] != item.GameCode)
			{
				Log2.LogStep("BG: " + decoded[0] + ".");
				return "This code is for a different game.";
			}

			if(decoded[1] != item.ItemCode)
			{
				Log2.LogStep("BC: " + decoded[1] + ".");
				return "This code is for a different item.";
			}

			string firstInitials;
			if(firstName.Value.Length >= 2)
				firstInitials = firstName.Value.Substring(0, 2);
			else
				firstInitials = firstName.Value[0] + "?";
			if(!MatchesInitials(decoded[2], decoded[3], firstInitials[0], firstInitials[1], "FN"))
				return "This code does not appear to be for your user.";

			string lastInitials;
			if(lastName.Value.Length >= 2)
				lastInitials = lastName.Value.Substring(0, 2);
			else
				lastInitials = lastName.Value[0] + "?";
			if(!MatchesInitials(decoded[4], decoded[5], lastInitials[0], lastInitials[1], "LN"))
				return "This code does not seem to be for your user.";

			string datePart = decoded.Substring(6);
			if(datePart.Length != 8)
			{
				Log2.LogStep("DL: " + datePart.Length + ".");
				return "There was a problem with the code (DL).";
			}

			for(int index = 0; index < 8; ++index)
			{
				if(datePart[index] < '0' || datePart[index] > '9')
				{
					Log2.LogStep("DC: " + index + ": " + datePart[index] + ".");
					return "There was a problem with the code (DC).";
				}
			}

			Match dateMatch = new Regex("^(\\d\\d\\d\\d)(\\d\\d)(\\d\\d)$").Match(datePart);
			if(!dateMatch.Success)
			{
				Log2.LogStep("DF: " + datePart + ".");
				return "There was a problem with the code (DF).";
			}

			int year, month, day;
			if
			(
				!int.TryParse(dateMatch.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out year) ||
				!int.TryParse(dateMatch.Groups[2].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out month) ||
				!int.TryParse(dateMatch.Groups[3].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out day) ||
				year < 2000 || month < 1 || month > 12 || day < 1 || day > 31
			)
			{
				Log2.LogStep("DV: " + datePart + ".");
				return "There was a problem with the code (DV).";
			}

			CalendarDate codeDate = new CalendarDate(year, (sbyte) month, (sbyte) day);
			if(!codeDate.IsValidFrom(2000, false))
			{
				Log2.LogStep("DO: " + codeDate + ".");
				return "There was a problem with the code (DO).";
			}

			codeDate.Normalize();

			CalendarDate today = CalendarDate.Today();
			today.Normalize();

			string normalizedCode = PayloadCodec.NormalizeBase32(code.Value);
			if(StringUtil.IsEmpty(normalizedCode))
				return "There was a problem with the code (CT).";

			const string slotPrefix = "Data";
			int slot = -1;

			for(int index = 0; index < 26; ++index)
			{
				string candidateName = slotPrefix + (char) ('A' + index);
				if(SaveStorage.Load(StorageKey, new SaveStorage.StorageOptions(item.StorageId, candidateName, false, false, false, false), false) != null)
					continue;

				slot = index;
				break;
			}
			if(slot < 0)
				slot = DataHelpers.RandomBelow(26);
			string slotName = slotPrefix + (char) ('A' + slot);

			byte[] codeBytes = DataHelpers.StringToAsciiBytes(normalizedCode, false);
			SaveStorage.Save(StorageKey, new SaveStorage.StorageOptions(item.StorageId, slotName, false, false, false, false), codeBytes);

			return null;
		}

		private bool MatchesInitials(char codeFirst, char codeSecond, char nameFirst, char nameSecond, string tag)
		{
			if(codeFirst == '?')
				codeFirst = nameFirst;

			if(codeSecond == '?')
				codeSecond = nameSecond;

			if(!StringUtil.EqualsIgnoreCase(codeFirst + "", nameFirst + "") || !StringUtil.EqualsIgnoreCase(codeSecond + "", nameSecond + ""))
			{
				Log2.LogStep(tag + ": " + codeFirst + ", " + codeSecond + " != " + nameFirst + ", " + nameSecond + ".");
				return false;
			}

			return true;
		}

		public void RandomizeCode()
		{
			if(code == null)
			{
				Log2.LogNoteH(null);
				return;
			}

			code.Value = Clipboard.GetText(MaxCodeLength);
			CodeBox.SetText(code.Value, false);
		}

		public override void OnEvent(InputEvent inputEvent)
		{
		}

		public void Cancel()
		{
			ClearFields();
			window.CloseDialog();
		}

		public void ClearFields()
		{
			firstName.Value = null;
			lastName.Value = null;
			code.Value = null;
		}
	}

	/// <summary>
	/// A modal dialog to show information about a collection of items.
	/// </summary>

	public class ItemPurchaseScreen : App.Boards.DlcMenu
	{
		public class ShopItem
		{
			public string Name;
			public string Description;
			public sbyte PageIndex;
			public bool IsOwned;
			public string Url;
			public ScreenId ItemId;
			public bool IsFeatured;
			public string Note;
			public char GameCode;
			public char? ItemCode;
			public string StorageId;
			internal int GetPageCount()
			{
				return ListUtil.Count<string>(Pages, false);
			}
			public List<string> Pages = new List<string>();
		}

		public delegate ShopItem ItemGetter(int index, out int count);
		public delegate bool ItemActivator(ShopItem item);

		// -------- //

		private readonly LaunchManager launchManager;
		private readonly ItemGetter itemGetter;
		private readonly ItemActivator itemActivator;
		private int currentItemIndex;
		private int itemCount;
		private ShopItem currentItem;
		private Texture previewTexture;

		// -------- //

		public ItemPurchaseScreen(ScreenHost host, LaunchManager launchManager, ItemGetter getter, ItemActivator activator)
			: base(host)
		{
			this.launchManager = launchManager;
			itemGetter = getter;
			itemActivator = activator;
		}

		private bool LoadItems()
		{
			itemCount = 0;
			currentItem = null;

			if(itemGetter == null)
			{
				Log2.LogNoteR(null);
				return false;
			}

			currentItem = itemGetter(currentItemIndex, out itemCount);
			if(currentItem == null)
			{
				Log2.LogStep("Setup items failed.");
				itemCount = 0;
				return false;
			}

			if(StringUtil.IsEmpty(currentItem.Name))
			{
				Log2.LogStep("Items has no name.");
				currentItem = null;
				itemCount = 0;
				return false;
			}

			if(itemCount <= 0)
			{
				Log2.LogStep("No items.");
				currentItem = null;
				itemCount = 0;
				return false;
			}

			return true;
		}

		internal ShopItem GetCurrentItem()
		{
			if(currentItem == null)
			{
				Log2.LogNoteF(null);
				return null;
			}

			return currentItem;
		}

		public bool SaveIfConfirmed(bool keepPage = false)
		{
			if(currentItem == null)
				return true;

			if(currentItem.PageIndex < 0 || currentItem.PageIndex >= currentItem.GetPageCount())
				currentItem.PageIndex = 0;

			if(currentItem.GetPageCount() > 0)
			{
				if(previewTexture == null)
					previewTexture = new Texture(Display, null, false);

				if(!previewTexture.IsLoaded() && !previewTexture.Load(ListUtil.GetAt<string>(currentItem.Pages, (int) currentItem.PageIndex, true), false, Texture.RenderPass.Normal))
				{
					previewTexture = null;
					return false;
				}
			}
			else
			{
				if(previewTexture != null)
				{
					previewTexture.Unload();
					previewTexture = null;
				}
			}

			if(!keepPage && window.HasOpenScreen() && window.GetCurrentAction() == ActionIds.InGame)
				ChangePage((sbyte) 0);

			return true;
		}

		public void StopPreview()
		{
			if(PicImage != null)
				PicImage.ClearPicture();

			if(previewTexture != null)
				previewTexture.Unload();
			previewTexture = null;
		}

		public override void OnData(object data)
		{
			// Parameter is a ScreenId, indicating item to show.

			LoadItems();

			int previousIndex = currentItemIndex;
			if(data != null)
			{
				ScreenId? itemToShow = data as ScreenId?;
				if(itemToShow != null)
				{
					// Find the index of the item we wish to show in
					// this dialog. Return to our current index if not
					// found.

					bool found = false;
					for(int index = 0; index < itemCount; ++index)
					{
						currentItemIndex = index;
						LoadItems();

						if(currentItem?.ItemId == itemToShow)
						{
							found = true;
							break;
						}
					}

					if(!found)
					{
						Log2.LogStep("Bad itemToShow: " + itemToShow);
						currentItemIndex = previousIndex;
						LoadItems();
					}
				}
			}

			if(currentItemIndex < 0 || currentItemIndex >= itemCount)
			{
				Log2.LogStep("Bad cur item: " + currentItemIndex);
				currentItemIndex = 0;
			}

			if(currentItemIndex != previousIndex)
				LoadItems();

			PrevDlcButton.SetVisible(itemCount > 1);
			NextDlcButton.SetVisible(itemCount > 1);
			PrevDlcButton.SetEnabled(currentItemIndex > 0);
			NextDlcButton.SetEnabled(currentItemIndex < itemCount - 1);

			if(PicImage != null)
				PicImage.ClearTexture();

			ChangePage((sbyte) 0);
			UpdateDescription();

			if(EnterCodeButton != null && !DeviceDetector.CanUseSaves())
				EnterCodeButton.Hide();

			if(MainWindow.GetScrollBar()?.IsVisible() ?? false)
			{
				MainWindow.Settings.AutoScroll = false;
				MainWindow.Relayout(true, true, false);
			}

			MainWindow.FitToContent();
			MainWindow.CentreOnScreen();
			MainWindow.StartShowAnimation(launchManager?.State?.AnimateWindows != true ? false : true, 0.1, false, 1f, false);
		}

		private void UpdateDescription()
		{
			if(DetailsPanel != null && currentItemIndex >= 0 && currentItemIndex < itemCount && currentItem != null)
				DetailsPanel.SetText(currentItem.Description);
			else
				DetailsPanel.SetText("");
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent inputEvent)
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if(MainWindow != null && MainWindow.IsCloseButton(button))
				Close();
			else if(button == PrevPicButton)
				ChangePage((sbyte)-1);
			else if(button == NextPicButton)
				ChangePage((sbyte) 1);
			else if(button == PrevDlcButton)
				ChangeItem(-1);
			else if(button == NextDlcButton)
				ChangeItem(1);
			else if(button == BuyButton)
				Purchase(WindowManager.DialogResult.None);
			else if(button == EnterCodeButton)
				Dismiss();
			else
				return false;

			return true;
		}

		public void ChangePage(sbyte step)
		{
			if(PicImage != null)
				PicImage.ClearPicture();

			if(TitleImage != null)
				TitleImage.ClearText();

			if(currentItem == null)
				return;

			currentItem.PageIndex += step;
			if(currentItem.PageIndex < 0)
				currentItem.PageIndex = (sbyte) (currentItem.GetPageCount() - 1);

			if(currentItem.PageIndex >= currentItem.GetPageCount())
				currentItem.PageIndex = 0;

			if(currentItem.PageIndex < 0)
				// If array is empty, then it is -1; otherwise it should
				// have been fixed above if its zero.

				currentItem.PageIndex = 0;

			StopPreview();
			SaveIfConfirmed(true);

			if(previewTexture != null && PicImage != null)
				PicImage.SetTexture(previewTexture, 0);

			TitleImage?.SetCaption(currentItem.Name);
			PrevPicButton?.SetEnabled(currentItem.PageIndex > 0);
			NextPicButton?.SetEnabled(currentItem.PageIndex < currentItem.GetPageCount() - 1);
		}

		public void ChangeItem(sbyte step)
		{
			currentItemIndex += step;
			if(currentItemIndex < 0)
				currentItemIndex = (sbyte) (itemCount - 1);

			if(currentItemIndex >= itemCount)
				currentItemIndex = 0;

			if(currentItemIndex < 0)
				// If array is empty, then it is -1; otherwise it should
				// have been fixed above if its zero.

				currentItemIndex = 0;

			LoadItems();
			if(currentItem != null)
				currentItem.PageIndex = 0;
			ChangePage((sbyte) 0);
			UpdateDescription();

			PrevDlcButton?.SetEnabled(currentItemIndex > 0);
			NextDlcButton?.SetEnabled(currentItemIndex < itemCount - 1);
		}

		public void Purchase(WindowManager.DialogResult result = WindowManager.DialogResult.None)
		{
			if(currentItem == null)
			{
				Log2.LogNoteF(null);
				return;
			}

			if(currentItem.IsOwned && (int) result < 0)
			{
				window.SetButtonLabels(Localization.Get("Common_ButtonContinue", "Continue", false)?.Value, null);
				window.ShowMessage(null, Localization.Get("Upgrades_YourAlreadyOwnThisItem", "You already own this item.", false)?.Value, Purchase);
				return;
			}

			if(currentItem.IsOwned && (int) result == 0)
				return;

			if(DeviceDetector.CanUseSaves())
			{
				if(StringUtil.IsEmpty(currentItem.Url))
				{
					Log2.LogStep("Web page is not setup.");
					return;
				}

				BrowserHelper.OpenUrl(Display, window, "Going online...", currentItem.Url, BrowserHelper.BrowserMode.External, BrowserHelper.BrowserTarget.Default);
			}
			else
				Log2.LogNoteM(null);
		}

		public void Dismiss()
		{
			if(currentItem == null)
			{
				Log2.LogNoteF(null);
				return;
			}

			if(currentItem.IsOwned)
			{
				window.ShowMessage(Localization.Get("Upgrades_YourAlreadyOwnThisItem", "You already own this item.", false));
				return;
			}

			StopPreview();
			window.ShowScreen(ActionIds.EnterCode, null);
		}

		internal bool ActivateCurrentItem()
		{
			if(currentItem == null)
			{
				Log2.LogNoteF(null);
				return false;
			}

			if(itemActivator == null)
			{
				Log2.LogNoteR(null);
				return false;
			}

			return itemActivator(currentItem);
		}

		public void Close()
		{
			StopPreview();
			window.CloseDialog();
		}

	} // ItemPurchaseScreen

} // Screens
