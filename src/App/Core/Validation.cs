/*
 * Checks user-entered usernames, emails and passwords, returning a bool plus out flags that tell
 * the caller whether a length test was the cause. IsValidIdentifier sends text containing '@' to
 * the email check and everything else to the username check; the username and password checks both
 * start with IsAllowedText.
 */
using System;
using System.Linq;

using Utilities;


namespace App.Core {
	public static class Validation {

		public const int MaxEmailLength = 100;

		public const int MinUsernameLength = 3;

		public const int MaxUsernameLength = 20;


		/// <summary>
		/// At most one flag is set: a 21-character name sets tooLong, a 2-character name sets
		/// tooShort, and a bad character sets neither.
		/// </summary>
		public static bool IsValidUsername(string userString, out bool tooLong, out bool tooShort) {
			tooLong = false;
			tooShort = false;
			if (!IsAllowedText(userString, null)) {
				return false;
			}
			if (userString.Length > MaxUsernameLength) {
				tooLong = true;
				return false;
			}
			if (userString.Length < 3) {
				tooShort = true;
				return false;
			}
			return true;
		}

		public static bool IsValidEmail(string email) {
			return TimeUtil.A(email, MaxEmailLength);
		}

		public static bool IsValidIdentifier(string userString, out bool tooLong, out bool tooShort) {
			tooLong = false;
			tooShort = false;
			if (userString == null) {
				return false;
			}
			if (userString.Contains("@")) {
				return IsValidEmail(userString);
			}
			return IsValidUsername(userString, out tooLong, out tooShort);
		}

		public static bool IsValidPassword(string passwordString, int minLength, out bool tooShort) {
			tooShort = false;
			if (!IsAllowedText(passwordString, "")) {
				return false;
			}
			if (minLength > 0 && passwordString.Length < minLength) {
				tooShort = true;
				return false;
			}
			// IsAllowedText lets interior spaces through, so they are rejected here for passwords.
			if (passwordString.Contains(" ") || passwordString.Contains("\t")) {
				return false;
			}
			return true;
		}

		private static bool IsAllowedText(string text, string extraChars = null) {
			if (text == null) {
				return false;
			}
			if (StringUtil.A(text)) {
				return false;
			}
			for (int i = text.Length, j = 0; j < i; j++) {
				char c = text[j];
				if (c < 'A' || c > 'Z') {
					if (c < 'a' || c > 'z') {
						if (c < '0' || c > '9') {
							// A space passes only when it is neither the first nor the last
							// character: "ab c" is accepted, " abc" is not.
							if (c != ' ' || (j <= 0 || j >= i - 1)) {
								// Passing null and passing "" behave the same here: neither admits
								// any extra character.
								if (!(extraChars?.Contains(c) == true)) {
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}
	}
}
