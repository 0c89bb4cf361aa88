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
	}
}
