/*
 * Collects groups of date words, turns each group into a concrete DateTime and picks the group
 * that scores best. AddCandidate prunes pseudo words from a group and resolves its date through
 * FindDate and FindHourMinutes. It then wraps the group in a nested Candidate, whose Words setter
 * computes Breadth and whose Score is computed lazily and cached. CalculateScore must run after
 * the last AddCandidate to fill the prime candidate that PrimeCandidate and GetWinner return, and
 * each AddCandidate clears it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DateExtractor.Processing.Words;

namespace DateExtractor
{
    class SearchResult
    {
        private List<Candidate> allCandidates = new List<Candidate>();
        /// <summary>
        /// Null until CalculateScore finds a candidate with a positive score, and reset to null by
        /// every AddCandidate.
        /// </summary>
        private Candidate primeCandidate;
        /// <summary>
        /// Fallback year used by FindDate when no year word in a group is Definite.
        /// </summary>
        private int currentYear;
        private SearchConfiguration configuration;

        public Candidate PrimeCandidate
        {
            get
            {
                return primeCandidate;
            }
        }

        public Candidate[] AllCandidates
        {
            get
            {
                // ToArray builds a new array, so callers can't add or remove entries in the
                // internal list, though the Candidate objects are shared.
                return allCandidates.ToArray();
            }
        }

        public double CalculateScore()
        {
            // Candidates scored double.MinValue or zero are filtered out. OrderByDescending is
            // stable, so on a tie the earliest added candidate wins.
            primeCandidate = allCandidates.OrderByDescending(c => c.Score).Where(c => c.Score > 0).FirstOrDefault();
            if (primeCandidate != null)
            {
                return primeCandidate.Score;
            }

            // double.MinValue signals that no candidate scored above zero; primeCandidate is then
            // null.
            return double.MinValue;
        }

        public SearchConfiguration SearchConfiguration
        {
            get
            {
                return configuration;
            }
        }

        public SearchResult(SearchConfiguration configuration, int currentYear)
        {
            this.configuration = configuration;
            this.currentYear = currentYear;
        }

        public void AddCandidate(List<Word> words)
        {
            // Clears the previous winner because the new candidate may outscore it.
            primeCandidate = null;
            // FindDate drops pseudo words from the list, so it runs before Words sets the Breadth.
            allCandidates.Add(new Candidate()
            {
                ConvertedDate = FindDate(words),
                Words = words
            });
        }

        private DateTime FindDate(List<Word> words)
        {
            // Once a real Day word exists, pseudo Day and pseudo Year words are removed from the
            // caller's list, so they never enter the combinations below. The Month and Year blocks
            // apply the same rule.
            if (words.Count(w => w.DateWordType == DateWordType.Day && !w.PseudoWord) > 0)
            {
                words.RemoveAll(w => w.DateWordType == DateWordType.Day && w.PseudoWord);
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);
            }

            if (words.Count(w => w.DateWordType == DateWordType.Month && !w.PseudoWord) > 0)
            {
                words.RemoveAll(w => w.DateWordType == DateWordType.Month && w.PseudoWord);
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);
            }

            if (words.Count(w => w.DateWordType == DateWordType.Year && !w.PseudoWord) > 0)
            {
                words.RemoveAll(w => w.DateWordType == DateWordType.Year && w.PseudoWord);
            }

            // Years are sorted by confidence so Definite years are tried first.
            List<Word> years = words.Where(w => w.DateWordType == DateWordType.Year).OrderByDescending(w => w.MatchConfidence).ToList();
            if (years.Count == 0 || !years.Any(w => w.MatchConfidence == DateWordConfidence.Definite))
            {
                // The current year goes after any Maybe years, so it is tried only when none of
                // them forms a valid date.
                years.Add(new Word(currentYear.ToString(), currentYear, DateWordConfidence.Definite));
            }
            List<Word> months = words.Where(w => w.DateWordType == DateWordType.Month).OrderByDescending(w => w.MatchConfidence).ToList();
            // Maybe-confidence months also count as day numbers, because a small number may be
            // either field.
            List<Word> daysNumber = words.Where(w => w.DateWordType == DateWordType.Day || w.DateWordType == DateWordType.Month && w.MatchConfidence == DateWordConfidence.Maybe).OrderByDescending(w => w.MatchConfidence).ToList();
            List<Word> daysWordOrAbbr = words.Where(w => w.DateWordType == DateWordType.DayOfWeek).ToList();
            Word timeWord = words.FirstOrDefault(w => w.DateWordType == DateWordType.Time);
            Word amPmWord = words.FirstOrDefault(w => w.DateWordType == DateWordType.TimeAmPm);
            // With an AM/PM marker but no time word, the closest preceding day or month number of
            // at most 12 is taken as the hour. For example, in "5 pm" a 5 tagged as a day becomes
            // hour 5.
            if (timeWord == null && amPmWord != null)
            {
                timeWord = words.OrderByDescending(w => w.Position).FirstOrDefault(w => (w.DateWordType == DateWordType.Day
                                                         || w.DateWordType == DateWordType.Month) && w.NumericValue <= 12
                                                         && w.Position < amPmWord.Position);
            }

            int? hour;
            int? minute;
            FindHourMinutes(timeWord, amPmWord, out hour, out minute);

            DateTime prospectiveDate = DateTime.MinValue;
            foreach (var year in years)
            {
                foreach (var month in months)
                {
                    // Skips pairing a Maybe month word with itself as the day.
                    foreach (var day in daysNumber.Where(d => d != month))
                    {
                        DateTime prospectiveDateResult;
                        try
                        {
                            // Every combination is tried in confidence order, and the first one
                            // that forms a valid date is remembered as the fallback result.
                            prospectiveDateResult = new DateTime(year.NumericValue.Value, month.NumericValue.Value, day.NumericValue.Value, hour.Value, minute.Value, 0);
                            if (prospectiveDate == DateTime.MinValue)
                            {
                                prospectiveDate = prospectiveDateResult;
                            }
                        }
                        catch
                        {
                            // Impossible combinations, such as day 30 in month 2, make the
                            // constructor throw and are skipped.
                            continue;
                        }
                        if (daysWordOrAbbr.Count > 0)
                        {
                            // Day-of-week values are compared with the DayOfWeek enum, where
                            // Sunday is 0, so only a date that falls on one of the named weekdays
                            // is accepted.
                            if (daysWordOrAbbr.Select(w => w.NumericValue.Value).Contains((int)prospectiveDateResult.DayOfWeek))
                            {
                                return prospectiveDateResult;
                            }
                        }
                        else
                        {
                            return prospectiveDateResult;
                        }
                    }
                }
            }

            // Either the first valid date, when no combination matched the weekday, or
            // DateTime.MinValue when nothing was valid. MinValue gives the candidate a score of
            // double.MinValue.
            return prospectiveDate;

        }

        private void FindHourMinutes(Word timeWord, Word amPmWord, out int? hour, out int? minute)
        {
            hour = null;
            minute = null;
            if(timeWord != null)
            {
                Match match = Word.timeRegex.Match(timeWord.Text);
                if (match.Success)
                {
                    // Uses the named hour and minute groups of the shared time pattern.
                    hour = int.Parse(match.Groups["hour"].Value);
                    minute = int.Parse(match.Groups["minute"].Value);
                }
                int number;
                // A bare integer such as "7" overrides the regex result and means that hour on the
                // hour.
                if (int.TryParse(timeWord.Text, out number))
                {
                    hour = number;
                    minute = 0;
                }
            }
            if(amPmWord != null)
            {
                // "am" only changes 12 to 0. Any other marker text adds 12 to hours below 12, so 3
                // pm becomes 15.
                if(string.Compare(amPmWord.Text, "am", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (hour != null && hour == 12)
                    {
                        hour = 0;
                    }
                }
                else
                {
                    if (hour != null && hour < 12)
                    {
                        hour += 12;
                    }
                }
            }
            else
            {
                if (hour != null && hour < 12)
                {
                    hour += 12;
                }
            }
            if (minute == null)
            {
                minute = 0;
            }

            // With no usable time at all, the date gets 12:00. This keeps hour.Value and
            // minute.Value in FindDate from failing.
            if (hour == null)
            {
                hour = 12;
            }
        }

        public Candidate GetWinner()
        {
            return primeCandidate;
        }

        /// <summary>
        /// One group of words with its resolved date. ConvertedDate must be set before Score is
        /// first read, because the score is cached after that.
        /// </summary>
        public class Candidate
        {
            /// <summary>
            /// Lazily computed cache. Setting Words or ConvertedDate later does not reset it.
            /// </summary>
            double? score;
            List<Word> words;

            public double Score
            {
                get
                {
                    if (!score.HasValue)
                    {
                        // A group with no recognised words, or one whose date could not be built,
                        // gets the lowest possible score, so CalculateScore never picks it.
                        if (Breadth == 0)
                        {
                            score = double.MinValue;
                        }
                        else if (ConvertedDate == DateTime.MinValue)
                        {
                            score = double.MinValue;
                        }
                        else
                        {
                            score = 0;
                            foreach (var word in words)
                            {
                                switch (word.DateWordType)
                                {
                                    case DateWordType.Day:
                                        // A Definite day adds 1. A Maybe day is divided by one
                                        // plus the number of Maybe days in the group, so with two
                                        // Maybe days each adds 1/3.
                                        score += 1 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : (1.0 / (1 + words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe))));
                                        break;
                                    case DateWordType.DayOfWeek:
                                        score += 0.8 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : (1.0 / (1 + words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe))));
                                        break;
                                    case DateWordType.Month:
                                        score += 1 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : (1.0 / (1 + words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe))));
                                        break;
                                    case DateWordType.Year:
                                        score += 0.75 * (word.MatchConfidence == DateWordConfidence.Definite ? 1 : (1.0 / (1 + words.Count(w => w.DateWordType == word.DateWordType && w.MatchConfidence == DateWordConfidence.Maybe))));
                                        break;
                                    case DateWordType.Time:
                                        // A Definite time adds 0.25 and a Maybe time adds 0.125.
                                        score += 0.5 * (word.MatchConfidence == DateWordConfidence.Definite ? 0.5 : 0.25);
                                        break;
                                    case DateWordType.TimeAmPm:
                                        score += 0.5;
                                        break;
                                }
                                score += Breadth;
                            }
                        }
                    }
                    return score.Value;
                }
            }
            public double Breadth { get; set; }
            public List<Word> Words
            {
                get
                {
                    return words;
                }
                set
                {
                    words = value;

                    Breadth = CalculateCoverage(words);
                }
            }
            public DateTime ConvertedDate { get; set; }

            /// <summary>
            /// Adds 1 for each word type that has a Definite word, or 0.5 if that type has only
            /// Maybe words. For example, a Definite day plus a Maybe month gives 1.5.
            /// </summary>
            private double CalculateCoverage(List<Word> words)
            {
                double result = 0;
                foreach (DateWordType wordType in Enum.GetValues(typeof(DateWordType)))
                {
                    if (words.Any(w => w.DateWordType == wordType && w.MatchConfidence == DateWordConfidence.Definite))
                    {
                        result++;
                    }
                    else if (words.Any(w => w.DateWordType == wordType && w.MatchConfidence == DateWordConfidence.Maybe))
                    {
                        result += 0.5;
                    }
                }
                return result;
            }

        }
    }
}
