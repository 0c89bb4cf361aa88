/*
 * Checks the XSD date extensions. Parsing accepts a trailing Z and gives a date without a time
 * part, and formatting pads month and day to two digits. Each rejected input leaves
 * DateTime.MinValue in the out value and at least one log entry.
 */
using System;
using GaltaZo.Converter;
using IxraRiaFunctions.Logging;
using Xunit;

namespace GaltaZo.Tests
{
	public class DateTests
	{
		[Fact]
		public void ReadsAndWritesXsdDates ()
		{
			Log log = new Log ();
			Assert.True ("2020-03-07Z".TryParseXsdDate (out DateTime date, log));
			Assert.Equal (new DateTime (2020, 3, 7), date);
			Assert.Equal ("2021-03-05", new DateTime (2021, 3, 5).ToXsdDate ());
			Assert.Equal (0, log.Count);
		}

		[Theory]
		[InlineData (" ")]
		[InlineData ("2020-March-07")]
		[InlineData ("2020-13-07")]
		public void RejectsEmptyTextNonNumbersAndOutOfRangeParts (string text)
		{
			Log log = new Log ();
			Assert.False (text.TryParseXsdDate (out DateTime date, log));
			Assert.Equal (DateTime.MinValue, date);
			Assert.True (log.Count > 0);
		}
	}
}
