/*
 * Converts between xsd:date-style text and DateTime through two extension methods. TryParseXsdDate
 * splits the text on hyphens and parses year, month and day. It reports each failure to the
 * supplied Log, sets target to DateTime.MinValue and returns false. ToXsdDate writes a zero-padded
 * YYYY-MM-DD string.
 */
using System;
using IxraRiaFunctions.Logging;

namespace GaltaZo.Converter
{
	//https://www.w3.org/TR/xmlschema11-2/#date
	public static class Date
	{
		/// <summary>
		/// Returns true only when all three parts parse and DateTime accepts them. For example,
		/// "2024-03-15Z" gives the day part "15Z", which is cut at Z to "15", so the result is 15
		/// March 2024.
		/// </summary>
		public static bool TryParseXsdDate (this string xsdDateString, out DateTime target, Log log)
		{
			bool parseError = false;

			if (string.IsNullOrWhiteSpace (xsdDateString)) {
				log.Add ("String to convert to DateTime was empty. Set target to DateTime.MinValue", EnumLogLevel.ThreadSave);
				target = DateTime.MinValue;
				return false;
			}

			// A negative offset such as "-05:00" adds more parts, and those are ignored because
			// only the first three are read.
			string[] dateParts = xsdDateString.Split ("-".ToCharArray ());
			if (dateParts.Length >= 3) {
				int year;
				if (!int.TryParse (dateParts [0], out year)) {
					log.Add ("Error trying to convert the year-part [" + dateParts [0] + "] of the date [" + xsdDateString + "] to a number. Unable to convert to DateTime.");
					parseError = true;
				}

				int month;
				if (!int.TryParse (dateParts [1], out month)) {
					log.Add ("Error trying to convert the month-part [" + dateParts [1] + "] of the date [" + xsdDateString + "] to a number. Unable to convert to DateTime.");
					parseError = true;
				}

				//Remove timezone
				string[] daySplit = dateParts [2].Split ("Z+".ToCharArray ());
				int day;
				if (!int.TryParse (daySplit [0], out day)) {
					log.Add ("Error trying to convert the day-part [" + daySplit [0] + "] of the date [" + xsdDateString + "] to a number. Unable to convert to DateTime.");
					parseError = true;
				}

				// All three parse attempts run before this check, so every bad part gets its own
				// log entry.
				if (!parseError) {
					// Values that parse but are out of range, such as month 13 or day 30 in
					// February, make the constructor throw, and the catch turns that into a false
					// result.
					try {
						target = new DateTime (year, month, day);
						return true;
					} catch (Exception e) {
						log.Add ("Error trying to create a DateTime object from string [" + xsdDateString + "] with year: [" + year.ToString () + "], month: [" + month.ToString () + "], day: [" + day.ToString () + "]: " + e.GetBaseException ().Message);
						target = DateTime.MinValue;
						return false;
					}
				}
			}

			// Reached when there are fewer than three parts or when any part failed to parse.
			log.Add ("Unable to convert the string [" + xsdDateString + "] to DateTime. The expected format of a xsd:string is [YYYY-MM-DD]. Please make sure, that your dates are formated that way.");
			target = DateTime.MinValue;
			return false;
		}

		public static string ToXsdDate (this DateTime date)
		{
			// The "0000" format pads year 5 to "0005"; no time or offset is written.
			return date.Year.ToString ("0000") + "-" + date.Month.ToString ("00") + "-" + date.Day.ToString ("00");
		}
	}
}
