/*
 * Checks how Word.Parse types one token, given the word before it (or null), the text and a
 * position, and returns a list of words. It covers single tokens, the accepted range of years
 * relative to today, numeric dates split into month, day and year words, and relative phrases that
 * add pseudo date words.
 */
using System;
using System.Linq;
using DateExtractor.Processing.Words;

namespace DateExtractor.Tests
{
    public class WordTests
    {
        /// <summary>
        /// A day above 31 is rejected. A bare number counts as a Maybe day only after "on". Numeric
        /// dates are read month first, so 25/12/2027 yields no word at all.
        /// </summary>
        [Theory]
        [InlineData(null, "Sept", DateWordType.Month, 9, DateWordConfidence.Definite)]
        [InlineData(null, "thurs", DateWordType.DayOfWeek, 4, DateWordConfidence.Definite)]
        [InlineData(null, "2nd", DateWordType.Day, 2, DateWordConfidence.Definite)]
        [InlineData(null, "31st", DateWordType.Day, 31, DateWordConfidence.Definite)]
        [InlineData(null, "32nd", DateWordType.None, null, DateWordConfidence.None)]
        [InlineData("on", "17", DateWordType.Day, 17, DateWordConfidence.Maybe)]
        [InlineData("in", "17", DateWordType.None, null, DateWordConfidence.None)]
        [InlineData(null, "45", DateWordType.None, null, DateWordConfidence.None)]
        [InlineData(null, "10:30", DateWordType.Time, null, DateWordConfidence.Definite)]
        [InlineData(null, "PM", DateWordType.TimeAmPm, null, DateWordConfidence.Maybe)]
        [InlineData(null, "25/12/2027", DateWordType.None, null, DateWordConfidence.None)]
        public void ParseTypesOneToken(string preceding, string text, DateWordType type, int? value, DateWordConfidence confidence)
        {
            // The preceding word takes position 0 and the token position 1.
            var before = preceding == null ? null : Word.Parse(null, preceding, 0)[0];

            var word = Assert.Single(Word.Parse(before, text, 1));

            // Text keeps the token exactly as given, including case such as "Sept" or "PM".
            Assert.Equal((type, value, confidence, text, 1), (word.DateWordType, word.NumericValue, word.MatchConfidence, word.Text, word.Position));
        }

        [Fact]
        public void ParseReadsYearsFromLastYearToTenYearsOn()
        {
            // Last year through ten years on are accepted, with the far end only at Maybe
            // confidence. Two years back or eleven on gives None.
            int year = DateTime.Today.Year;

            Assert.Equal(DateWordType.Year, Word.Parse(null, (year - 1).ToString(), 0)[0].DateWordType);
            Assert.Equal(DateWordConfidence.Maybe, Word.Parse(null, (year + 10).ToString(), 0)[0].MatchConfidence);
            Assert.Equal(DateWordType.None, Word.Parse(null, (year - 2).ToString(), 0)[0].DateWordType);
            Assert.Equal(DateWordType.None, Word.Parse(null, (year + 11).ToString(), 0)[0].DateWordType);
        }

        /// <summary>
        /// A two-digit year reads as 2000 plus the value (15 gives 2015). A three-digit year or a
        /// dotted pair gives only the month and day words.
        /// </summary>
        [Theory]
        [InlineData("3/4/15", 3, 4, 2015)]
        [InlineData("12-25-2030", 12, 25, 2030)]
        [InlineData("7.9", 7, 9, null)]
        [InlineData("7/9/015", 7, 9, null)]
        public void ParseSplitsADateIntoMonthDayAndYear(string text, int month, int day, int? year)
        {
            var words = Word.Parse(null, text, 4);

            // The Where drops the year entry when no year is expected.
            Assert.Equal(
                new (DateWordType, int?)[] { (DateWordType.Month, month), (DateWordType.Day, day), (DateWordType.Year, year) }.Where(t => t.Item2 != null),
                words.Select(w => (w.DateWordType, w.NumericValue)));
            // Every split word keeps the token's position, is Definite and is not a pseudo word.
            Assert.All(words, w => Assert.Equal((4, DateWordConfidence.Definite, false), (w.Position, w.MatchConfidence, w.PseudoWord)));
        }

        [Fact]
        public void ParseTurnsNextWeekdayAndTomorrowIntoPseudoDates()
        {
            var today = DateTime.Today;
            // Friday of the week after the current Sunday-based week. For example, on a Wednesday
            // (3) this adds 7 - 3 + 5 = 9 days, and on a Sunday (0) it adds 12.
            var friday = today.AddDays(7 - (int)today.DayOfWeek + 5);
            var tomorrow = today.AddDays(1);

            var next = Word.Parse(Word.Parse(null, "next", 2)[0], "Friday", 3);
            var relative = Word.Parse(null, "tomorrow", 5);

            // The weekday word comes first, followed by pseudo day, month and year words. All of
            // them share the token's position and are Definite.
            Assert.Equal(
                new (DateWordType, int?, bool)[] { (DateWordType.DayOfWeek, 5, false), (DateWordType.Day, friday.Day, true), (DateWordType.Month, friday.Month, true), (DateWordType.Year, friday.Year, true) },
                next.Select(w => (w.DateWordType, w.NumericValue, w.PseudoWord)));
            Assert.All(next, w => Assert.Equal((3, DateWordConfidence.Definite), (w.Position, w.MatchConfidence)));
            Assert.Equal(
                new (DateWordType, int?, bool)[] { (DateWordType.Day, tomorrow.Day, true), (DateWordType.Month, tomorrow.Month, true), (DateWordType.Year, tomorrow.Year, true) },
                relative.Select(w => (w.DateWordType, w.NumericValue, w.PseudoWord)));
            // "tomorrow" alone gives Maybe pseudo words, and after "from" it gives a single None
            // word.
            Assert.All(relative, w => Assert.Equal(DateWordConfidence.Maybe, w.MatchConfidence));
            Assert.Equal(DateWordType.None, Word.Parse(Word.Parse(null, "from", 4)[0], "tomorrow", 5).Single().DateWordType);
        }
    }
}
