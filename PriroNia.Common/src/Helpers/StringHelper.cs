/*
 * Formats dates for display and splits text into runs of letters and runs of digits.
 * GetFormattedDateRange picks one of three layouts by comparing the years and then the months, and
 * every layout builds its day numbers through GetFormattedDay and GetDateDaySuffix.
 * GetStringComponents walks the text once, keeping a TextComponentType state and one shared
 * StringBuilder. The private Handle methods flush the builder into the result whenever the run
 * type switches, and HandleStringComponentRemainder flushes whatever is left after the loop.
 */
using System;
using System.Linq;
using System.Text;


namespace PriroNia.Common.Helpers
{
	/// <summary>
	/// String and date utility functions.
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// Kind of run currently held in the builder; NotSet only holds before the first
		/// non-whitespace character.
		/// </summary>
		private enum TextComponentType
		{
			Digit,
			String,
			NotSet
		}

		public static String GetRandomAlphaNumericString(int length)
		{
			var random = new Random();
			// Draws each of the length characters independently from the 36 uppercase letters and
			// digits; a length of zero gives an empty string.
			return new String(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
		}

		/// <summary>
		/// For a range inside one month, such as March 3 to March 21, the result is "March 3rd -
		/// 21st" followed by the year. Month names come from the current culture.
		/// </summary>
		public static String GetFormattedDateRange(DateTime fromDate, DateTime toDate)
		{
			if (fromDate.Year != toDate.Year)
			{
				var fromDateString = GetFormattedDateShortMonthAndYear(fromDate);
				var toDateString = GetFormattedDateShortMonthAndYear(toDate);
				return $"{fromDateString} - {toDateString}";
			}

			if (fromDate.Month != toDate.Month)
			{
				var fromDateString = GetFormattedDateLongMonthNoYear(fromDate);
				var toDateString = GetFormattedDateLongMonthNoYear(toDate);
				return $"{fromDateString} - {toDateString} {fromDate.Year}";
			}

			{
				var fromDateString = GetFormattedDateLongMonthNoYear(fromDate);
				var toDateString = GetFormattedDay(toDate);
				return $"{fromDateString} - {toDateString} {fromDate.Year}";
			}
		}

		public static String GetFormattedDateShortMonthAndYear(DateTime dateTime)
		{
			var shortMonthString = dateTime.ToString("MMM");
			var dayString = GetFormattedDay(dateTime);
			return $"{shortMonthString} {dayString} {dateTime.Year}";
		}

		public static String GetFormattedDateLongMonthNoYear(DateTime dateTime)
		{
			var longMonthString = dateTime.ToString("MMMM");
			var dayString = GetFormattedDay(dateTime);
			return $"{longMonthString} {dayString}";
		}

		/// <summary>
		/// Example: "AB12 c3" gives the text components AB and c and the numeric components 12 and
		/// 3. Whitespace is dropped without ending a run, so "AB CD" gives the single text ABCD.
		/// Punctuation counts as text.
		/// </summary>
		public static AlphaNumericComponents GetStringComponents(String text)
		{
			var alphaNumericComponents = new AlphaNumericComponents();
			if (text == null)
			{
				return alphaNumericComponents;
			}
			var textComponentType = TextComponentType.NotSet;
			var currentComponent = new StringBuilder();
			foreach (var character in text)
			{
				if (Char.IsDigit(character))
				{
					textComponentType = HandleStringComponentDigits(textComponentType, currentComponent, alphaNumericComponents);
				}
				else if (!Char.IsWhiteSpace(character))
				{
					textComponentType = HandleStringComponentText(textComponentType, currentComponent, alphaNumericComponents);
				}

				if (!Char.IsWhiteSpace(character))
				{
					currentComponent.Append(character);
				}
			}

			HandleStringComponentRemainder(textComponentType, currentComponent, alphaNumericComponents);
			return alphaNumericComponents;
		}

		private static TextComponentType HandleStringComponentDigits(TextComponentType textComponentType, StringBuilder currentComponent, AlphaNumericComponents alphaNumericComponents)
		{
			if (textComponentType == TextComponentType.String && currentComponent.Length > 0)
			{
				alphaNumericComponents.TextComponents.Add(currentComponent.ToString());
				currentComponent.Clear();
			}

			return TextComponentType.Digit;
		}

		private static TextComponentType HandleStringComponentText(TextComponentType textComponentType, StringBuilder currentComponent, AlphaNumericComponents alphaNumericComponents)
		{
			if (textComponentType == TextComponentType.Digit)
			{
				AddNumericComponent(currentComponent, alphaNumericComponents);
				currentComponent.Clear();
			}

			return TextComponentType.String;
		}

		private static void HandleStringComponentRemainder(TextComponentType textComponentType, StringBuilder currentComponent, AlphaNumericComponents alphaNumericComponents)
		{
			if (currentComponent.Length > 0)
			{
				if (textComponentType == TextComponentType.Digit)
				{
					AddNumericComponent(currentComponent, alphaNumericComponents);
				}
				else
				{
					alphaNumericComponents.TextComponents.Add(currentComponent.ToString());
				}
			}
		}

		private static void AddNumericComponent(StringBuilder currentComponent, AlphaNumericComponents alphaNumericComponents)
		{
			if (currentComponent.Length == 0)
			{
				return;
			}

			// A digit run too large for Int32 fails to parse and is dropped, so it does not appear
			// among the numbers.
			if (Int32.TryParse(currentComponent.ToString(), out var number))
			{
				alphaNumericComponents.NumericComponents.Add(number);
			}
		}

		private static String GetFormattedDay(DateTime dateTime)
		{
			var daySuffix = GetDateDaySuffix(dateTime.Day);
			return $"{dateTime.Day}{daySuffix}";
		}

		private static String GetDateDaySuffix(Int32 day)
		{
			// 11, 12 and 13 fall to the default and get "th", as in 12th.
			switch (day)
			{
				case 1:
				case 21:
				case 31:
				{
					return "st";
				}
				case 2:
				case 22:
				{
					return "nd";
				}
				case 3:
				case 23:
				{
					return "rd";
				}
				default:
				{
					return "th";
				}
			}
		}
	}
}
