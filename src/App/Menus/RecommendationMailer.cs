/*
 * Sends a recommendation request to a web endpoint using static state. SetAppInfo and
 * SetRecommendText must be called first. SendRecommendation validates the addresses, packs the
 * fields into newline-separated text, encodes it with PayloadCodec and sends it as the data query
 * parameter of an HTTP GET. It counts the send as successful only when the reply body is exactly
 * Y, and WasSent reports whether any send has succeeded.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using App.Core;
using Utilities;
using App.Cameras;

namespace App.Menus
{
	public static class RecommendationMailer
	{
		private const string RECOMMEND_URL = "http://www.telrilia.example/cgi-bin/common/recommend/RecommendIG.cgi";

		private static ContactOptions.AppInfo appInfo;
		private static float appVersion;
		private static string textId;
		private static string recommendText;
		private static bool recommendFlag;

		private static bool wasSent;

		public static void SetAppInfo(ContactOptions.AppInfo etCampaign, float nWIVersion)
		{
			appInfo = etCampaign;
			appVersion = nWIVersion;
		}

		/// <summary>
		/// An empty id is rejected and leaves the previously stored values in place.
		/// </summary>
		public static bool SetRecommendText(string id, string text, bool flag)
		{
			if (StringUtil.IsEmpty(id))
			{
				Log2.LogStep("No text id.");
				return false;
			}

			textId = id;
			recommendText = text;
			recommendFlag = flag;

			return true;
		}

		public static bool SendRecommendation(string fromName, string fromEmail, string toEmail, string subject, string toName, string message)
		{
			// Without a text id from SetRecommendText, nothing is sent.
			if (StringUtil.IsEmpty(textId))
			{
				Log2.LogNoteR(null);
				return false;
			}

			if (!TimeUtil.IsValidEmail(toEmail, -1))
			{
				Log2.LogStep("To email is not valid.");
				return false;
			}

			// An invalid sender address is dropped rather than failing the send; a null address
			// then adds an empty line to the payload.
			if (StringUtil.HasText(fromEmail))
			{
				if (!TimeUtil.IsValidEmail(fromEmail, -1))
				{
					Log2.LogHint("From email is not valid.");
					fromEmail = null;
				}
			}

			string senderName = "";
			if (fromName != null)
			{
				senderName = fromName;
			}

			string recipientName = "";
			if (toName != null)
			{
				recipientName = toName;
			}

			bool sent = false;

			if (!sent)
			{
				// Fields go in a fixed order, one per line, with the message after a blank line;
				// the version is written with four decimals, so 1.5 becomes 1.5000.
				string data = textId + "\n" + appInfo.ToString() + "\n" + appVersion.ToString("F4")
					+ "\n" + DeviceDetector.GetDeviceCharString(false, false, false, false)
					+ "\n" + senderName + "\n" + fromEmail + "\n" + recipientName + "\n" + toEmail + "\n\n" + message + "\n";

				string encoded = PayloadCodec.EncryptAndCompress("RECOMMEND_KEY_PLACEHOLDER", DataHelpers.StringToAsciiBytes(data, true), false);
				if (StringUtil.IsEmpty(encoded))
				{
					return false;
				}

				data = RECOMMEND_URL + "?data=" + encoded;
				var result = TaskRunner.Run(() => { return Http.Get(data, 20d); });

				// A failed request, an empty body or any reply other than Y returns false and
				// leaves wasSent unchanged.
				if (result?.Success != true || StringUtil.HasText(result?.Content) != true)
				{
					Log2.LogStep("Could not connect to URL.");
					if (result != null && StringUtil.HasText(result.Error))
					{
						Log2.LogBanner("Error: " + result.Error);
					}
					return false;
				}

				if (!StringUtil.AreEqual(result.Content, "Y"))
				{
					Log2.LogStep("Got unexpected result from web:");
					Log2.LogStep("--> " + result.Content);
					return false;
				}

				sent = true;
			}

			if (sent == false)
			{
				Log2.LogStep("Not sent.");
				return false;
			}

			wasSent = true;
			return true;
		}

		public static bool WasSent()
		{
			return wasSent;
		}

		public static void Reset()
		{
		}
	}
}
