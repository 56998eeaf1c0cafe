/*
 * Runs DateFinder end to end: load text, parse it into typed words, search, then read back the
 * best date and the ranked TopHits. Most texts put NextYear into their {0} placeholders so the
 * dates are in the future. Other tests cover the removal expressions, the Regex search method
 * through FindDate, and SearchResult breadth scoring used directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DateExtractor.Processing.Words;

namespace DateExtractor.Tests
{
    public class DateFinderTests
    {
        /// <summary>
        /// WordTests shows that years from last year to ten years on parse as Year, so next year
        /// stays in range whenever the tests run.
        /// </summary>
        private static readonly int NextYear = DateTime.Today.Year + 1;

        private static DateFinder Load(string text)
        {
            var finder = new DateFinder(DateTime.Today.Year);
            finder.LoadText(text);
            return finder;
        }

        /// <summary>
        /// Expected times: a date with no time gives 12:00, a bare 10:30 gives 22:30, and "5 pm"
        /// gives 17:00.
        /// </summary>
        [Theory]
        [InlineData("Lunch on Friday, March 5th {0} at 12:30 pm", 3, 5, 12, 30)]
        // The am two words after the date stays inside the quartile fences.
        [InlineData("call me 12/25/{0} 7:45 am", 12, 25, 7, 45)]
        [InlineData("Deadline is June 2nd, {0}.", 6, 2, 12, 0)]
        [InlineData("Review on April 9th {0} at 10:30", 4, 9, 22, 30)]
        [InlineData("Party May 1st {0} 5 pm", 5, 1, 17, 0)]
        public void ExecuteFindsTheDateAndTime(string text, int month, int day, int hour, int minute)
        {
            var finder = Load(string.Format(text, NextYear));

            Assert.Equal(new DateTime(NextYear, month, day, hour, minute, 0), finder.Execute());
        }

        [Fact]
        public void ExecuteWithoutADateReturnsTheCurrentTime()
        {
            var finder = Load("Nothing to see here");

            // With no date, Execute falls back to the current time, so the check only allows a
            // one-minute window. TopHits stays empty.
            Assert.InRange(finder.Execute(), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Empty(finder.TopHits);
        }

        [Fact]
        public void CandidateBreadthLeavesOutDroppedPseudoWords()
        {
            // "friday" is parsed after "next", giving a weekday plus pseudo day, month and year
            // words; "8" is parsed with no preceding word and adds a fifth word.
            var words = Word.Parse(Word.Parse(null, "next", 0)[0], "friday", 1).Concat(Word.Parse(null, "8", 2)).ToList();
            var result = new SearchResult(new SearchConfiguration(), DateTime.Today.Year);

            result.AddCandidate(words);

            // Weekday 1, pseudo month 1 and the Maybe day 8 0.5; the pseudo day and year are dropped.
            Assert.Equal(2.5, result.AllCandidates.Single().Breadth);
        }

        [Fact]
        public void TopHitsHoldEachDateBestFirst()
        {
            // Neither date has a time, so both resolve to 12:00. The earlier March date must rank
            // first in TopHits.
            var finder = Load(string.Format("Meet on March 5th {0} or else April 9th {0} please", NextYear));

            var best = finder.Execute();

            Assert.Equal(new[] { new DateTime(NextYear, 3, 5, 12, 0, 0), new DateTime(NextYear, 4, 9, 12, 0, 0) }, finder.TopHits);
            // Execute returns the first of TopHits.
            Assert.Equal(finder.TopHits[0], best);
        }

        [Fact]
        public void RemovalExpressionsStripTextBeforeTheSearch()
        {
            string nl = Environment.NewLine;
            // Each pair holds an expression and a prefix it should strip, and each prefix contains
            // a March 1st date.
            var removals = new (Regex, string)[]
            {
                (DateFinder.EmailHeaderRegex, "From: a@example.com\nSent: March 1st {0}\nTo: b@example.com\n"),
                (DateFinder.BannerRegex, "-----" + nl + "Printed March 1st {0}" + nl + "-----" + nl),
                (new Regex(@"Draft[^\n]*"), "Draft of March 1st {0}\n"),
            };

            foreach (var (regex, removed) in removals)
            {
                // The prefix comes before the real appointment, so both dates are in the text.
                string text = string.Format(removed + "See you on May 3rd {0} at 9:00 am", NextYear);
                var all = Load(text);
                all.Execute();
                // Without removal the March date is found, which shows the prefix does hold a date
                // the stripped run must lose.
                Assert.Contains(all.TopHits, d => d.Month == 3);

                var stripped = Load(text);
                // The expression is added after LoadText and still takes effect, so it only has to
                // be in place before Execute.
                stripped.RemovalExpressions.Add(regex);
                Assert.Equal(new DateTime(NextYear, 5, 3, 9, 0, 0), stripped.Execute());
                Assert.DoesNotContain(stripped.TopHits, d => d.Month == 3);
            }
        }

        [Fact]
        public void ParseTextTypesEachTokenWithItsPosition()
        {
            // Because of the double space, "on" is at position 2 and position 1 gets no word, so
            // positions count split tokens, not words.
            var finder = Load(string.Format("Lunch  on Friday March 5th {0} at 10:30 pm", NextYear));

            finder.ParseText();

            Assert.Equal(
                new[] { (DateWordType.None, 0), (DateWordType.None, 2), (DateWordType.DayOfWeek, 3), (DateWordType.Month, 4), (DateWordType.Day, 5),
                    (DateWordType.Year, 6), (DateWordType.None, 7), (DateWordType.Time, 8), (DateWordType.TimeAmPm, 9) },
                finder.ParsedWords.Select(w => (w.DateWordType, w.Position)));
            // Friday's value is 5, March's is 3, 5th's is 5, and the year is NextYear.
            Assert.Equal(new int?[] { 5, 3, 5, NextYear }, finder.ParsedWords.Skip(2).Take(4).Select(w => w.NumericValue));

            // Execute parses the text itself, without a ParseText call, and fills ParsedWords with
            // one word per token.
            var executed = Load("Lunch on March 5th");
            executed.Execute();
            Assert.Equal(4, executed.ParsedWords.Count);
        }

        [Fact]
        public void RegexSearchMakesOneCandidatePerMatchingToken()
        {
            var finder = Load(string.Format("due 3/4/{0} or 12/25 at the latest", NextYear));

            // The Regex method makes one candidate per matching token instead of clustering nearby
            // words.
            var result = finder.FindDate(new SearchConfiguration { SearchMethod = SearchMethod.Regex });

            // 12/25 has no year, so the finder's constructor year is used. 3/4/{0} splits into
            // three words and 12/25 into two.
            Assert.Equal(
                new[] { new DateTime(NextYear, 3, 4, 12, 0, 0), new DateTime(DateTime.Today.Year, 12, 25, 12, 0, 0) },
                result.AllCandidates.Select(c => c.ConvertedDate));
            Assert.Equal(new[] { 3, 2 }, result.AllCandidates.Select(c => c.Words.Count));
        }
    }
}
