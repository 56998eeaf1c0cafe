using System;
using System.Text.RegularExpressions;
using DateExtractor.Interfaces;
using System.Linq;
using System.Collections.Generic;

namespace DateExtractor.Processing.Words
{
	public class Word : ICloneable
	{
		private string text = "";

		/// <summary>
		/// Numeric value (if any) associated with a date, for example a month number
		/// or day of the month.
		/// </summary>
		private int? numericValue;
		public int? NumericValue
		{
			get
			{
				return numericValue;
			}
		}

		private DateWordConfidence matchConfidence;
		/// <summary>
		/// Gets the match confidence, which is how this algorithm rates the word as a possible
		/// candidate for being part of a date match.
		/// </summary>
		/// <value>The match confidence.</value>
		public DateWordConfidence MatchConfidence
		{
			get
			{
				return matchConfidence;
			}
		}

		private int position;

		private bool pseudoWord;
		/// <summary>
		/// Gets a value indicating whether this is a pseudo word, ie. a calculated
		/// date value is generated from a relative reference, for example
		/// "In 7 days", which is not otherwise represented. 
		/// </summary>
		/// <value><c>true</c> if this instance is a pseudo word; otherwise, <c>false</c>.</value>
		public bool PseudoWord
		{
			get
			{
				return pseudoWord;
			}
		}

		private DateWordType wordType;
		public DateWordType DateWordType
		{
			get
			{
				return wordType;
			}
		}

		public int Position { get { return position; } }
		
		public string Text
		{
			get
			{
				return text;
			}
		}

		private static string[] daysOfWeek = null;
		/// <summary>
		/// Single letters map to weekdays, so standalone words like "m", "t", "w", "f" or "s" are
		/// taken as definite day-of-week matches.
		/// </summary>
		private static Dictionary<string, int> dowMap = new Dictionary<string, int> { { "sunday", 0 }, { "sun", 0 }, { "su", 0 }, { "monday", 1 }, { "mon", 1 }, { "m", 1 }, { "tuesday", 2 }, { "tue", 2 }, { "t", 2 }, { "wednesday", 3 }, { "wed", 3 }, { "w", 3 }, { "thursday", 4 }, { "thurs", 4 }, { "th", 4 }, { "friday", 5 }, { "fri", 5 }, { "f", 5 }, { "saturday", 6 }, { "sat", 6 }, { "s", 6 } };
		private static Dictionary<string, int> monthMap = new Dictionary<string, int> { { "january", 1 }, { "jan", 1 }, { "february", 2 }, { "feb", 2 }, { "march", 3 }, { "mar", 3 }, { "april", 4 }, { "apr", 4 }, { "may", 5 }, { "june", 6 }, { "july", 7 }, { "august", 8 }, { "aug", 8 }, { "september", 9 }, { "sep", 9 }, { "sept", 9 }, { "october", 10 }, { "oct", 10 }, { "november", 11 }, { "nov", 11 }, { "december", 12 }, { "dec", 12 } };
		private static string[] months = null;

		/// <summary>
		/// Not anchored, so any word containing digits:digits, such as "10:30am", counts as a time.
		/// </summary>
		public static Regex timeRegex = new Regex(@"(?<hour>\d{1,2}):(?<minute>\d{2})");
		/// <summary>
		/// Month comes first, so "3/4/15" reads as March 4th, 2015; only the end is anchored, so
		/// leading text is allowed, but not a digit, so "25/12/2027" is no date.
		/// </summary>
		public static Regex simpleDateRegex = new Regex(@"(?<!\d)(?<month>0?[1-9]|1[012])[-\/.](?<day>0?[1-9]|[12][0-9]|3[01])([-\/.](?<year>\d{2,4}))?$");
		private static string[] amPm = new string[] { "am", "pm" };
		/// <summary>
		/// Anchored at the start only, so "21st," still matches.
		/// </summary>
		private static Regex numericRegex = new Regex(@"^([1-9]|[1-3][0-9])(th|rd|st|nd)");
		
		static Word()
		{
			months = new List<string>(monthMap.Keys).ToArray();
			daysOfWeek = new List<string>(dowMap.Keys).ToArray();
		}

		public Word(string text, int value, DateWordConfidence confidence)
		{
			this.text = text;
			numericValue = value;
			matchConfidence = confidence;
		}

		public Word(Word toCopy)
		{
			this.matchConfidence = toCopy.matchConfidence;
			this.numericValue = toCopy.numericValue;
			this.position = toCopy.position;
			this.wordType = toCopy.wordType;
			this.text = toCopy.text;
			this.pseudoWord = toCopy.pseudoWord;
		}

		private Word (DateWordConfidence confidence, DateWordType wordType, int? numericValue)
		{
			this.matchConfidence = confidence;
			this.wordType = wordType;
			this.numericValue = numericValue;
		}

		/// <summary>
		/// Packs a text string into a Word structure, storing it's text and position. The
		/// assigned position must be taken into account, as the method does not keep track
		/// of where the word resides in relation to the entire body of text under parsing.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="position">Position.</param>
		private Word (string text, int position)
		{
			this.text = text;
			this.position = position;
		}

		/// <summary>
		/// Parse the specified text at the provided position, identifying
		/// any terms which may be portions of a date range.
		/// </summary>
		/// <returns>The parse.</returns>
		/// <param name="text">Text.</param>
		/// <param name="position">Position.</param>
		public static Word[] Parse (Word precedingWord, string text, int position)
		{
			return InterrogateText(precedingWord, text, position).ToArray();
		}

		private static List<Word> InterrogateText(Word precedingWord, string text, int position)
		{
			var words = new List<Word>();
			var word = new Word(text, position);
			words.Add(word);

			// Check month names, includes shortened terms.
			if(months.Contains(text, StringComparer.OrdinalIgnoreCase))
			{
				word.matchConfidence = DateWordConfidence.Definite;
				word.wordType = DateWordType.Month;
				word.numericValue = GetNumericMonthValue(text);

			}
			else if(daysOfWeek.Contains(text, StringComparer.OrdinalIgnoreCase))
			{
				word.matchConfidence = DateWordConfidence.Definite;
				word.wordType = DateWordType.DayOfWeek;
				word.numericValue = GetNumericDoWValue(text);
				// The pseudo day, month and year copy the weekday word, so they keep its text and
				// position and cluster together.
				if(precedingWord != null && string.Compare (precedingWord.Text, "next", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					// Convert to pseudo specific date as in "next wednesday" is obvious even though
					// Month, Day and Year aren't mentioned.
					// Push next day of the week to discrete month, day and year rather than a range.
					var next = FindNextDayOfWeek(DateTime.Now, word.NumericValue.Value);
					
					var day = new Word(word);
					day.wordType = DateWordType.Day;
					day.numericValue = next.Day;
					day.pseudoWord = true;
					day.matchConfidence = DateWordConfidence.Definite;
					words.Add(day);
					
					var month = new Word(word);
					month.wordType = DateWordType.Month;
					month.numericValue = next.Month;
					month.pseudoWord = true;
					month.matchConfidence = DateWordConfidence.Definite;
					words.Add(month);
					
					var year = new Word(word);
					year.wordType = DateWordType.Year;
					year.numericValue = next.Year;
					year.pseudoWord = true;
					year.matchConfidence = DateWordConfidence.Definite;
					words.Add(year);
				}
			}
			else
			{
				int n;
				// Numbers from 32 up to last year are left untyped, and the date pattern below
				// needs a separator, so they stay None.
				if(Int32.TryParse(text, out n)) 
				{
					// If possible day of month, flag as such. Since it is a single number, it is not
					// a definite match but may be of use for a date range. 
					if(n >= 1 && n <= 31)
					{
						// If preceeding word is "in", don't include this value for matching, otherwise
						// it will be mistakenly matched to the day of month.
						if(precedingWord == null || string.Compare (precedingWord.Text, "in", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							word.numericValue = n;
							word.matchConfidence = DateWordConfidence.Maybe;
							word.wordType = DateWordType.Day;
						}
					}
					else if(n >= (DateTime.Today.Year - 1) && n <= (DateTime.Today.Year + 10))
					{
						word.numericValue = n;
						word.matchConfidence = DateWordConfidence.Maybe;
						word.wordType = DateWordType.Year;
					}
				}
				else
				{
					// can possibly be a date, check for numeric suffix.
					if(numericRegex.IsMatch(text))
					{
						n = Int32.Parse(numericRegex.Matches(text)[0].Groups[1].Value);
						// The pattern only captures 1 to 39, so this drops 32 to 39.
						if(n >= 1 && n <= 31)
						{
							word.matchConfidence = DateWordConfidence.Definite;
							word.wordType = DateWordType.Day;
							word.numericValue = n;
						}
					}
				}
	
				// Time and am/pm checks run only when no day or year was found, so "10:30" falls
				// through here.
				if(word.wordType == DateWordType.None)
				{
					if(timeRegex.IsMatch(text))
					{
						word.matchConfidence = DateWordConfidence.Definite;
						word.wordType = DateWordType.Time;
					}
					else if(amPm.Contains(text, StringComparer.OrdinalIgnoreCase))
					{
						word.matchConfidence = DateWordConfidence.Maybe;
						word.wordType = DateWordType.TimeAmPm;
					}
				}

				if(word.wordType == DateWordType.None)
				{
					// The whole match gives the month, and a separate Day word and optional Year
					// word are added beside it.
					var match = simpleDateRegex.Match(text);
					if(match.Success)
					{
						word.wordType = DateWordType.Month;
						word.numericValue = Int32.Parse(match.Groups["month"].Value);
						word.matchConfidence = DateWordConfidence.Definite;

						var day = new Word(word);
						day.wordType  = DateWordType.Day;
						day.numericValue = Int32.Parse(match.Groups["day"].Value);
						day.matchConfidence = DateWordConfidence.Definite;
						words.Add(day);

						if(!string.IsNullOrEmpty(match.Groups["year"].Value))
						{
							var yearText = match.Groups["year"].Value;
							// A three-digit year such as "015" is silently dropped while month and
							// day are kept.
							if(yearText.Length == 2 || yearText.Length == 4)
							{
								var year = new Word(word);
								year.wordType  = DateWordType.Year;
								year.numericValue = Int32.Parse(match.Groups["year"].Value);
								// Two-digit years are taken as this century, so "15" becomes 2015.
								if(year.numericValue < 100)
								{
									year.numericValue += 2000;
								}
								year.matchConfidence = DateWordConfidence.Definite;
								words.Add(year);
							}
						}
					}
				}

				if(word.wordType == DateWordType.None)
				{

					// Not part of an explicit date. Does a preceeding word define this? For example,
					// "tomorrow" or "in X days" where no month/day is provided.
					if(string.Compare(text, "tomorrow", StringComparison.OrdinalIgnoreCase) == 0
					   && (precedingWord == null || string.Compare (precedingWord.Text, "from", StringComparison.OrdinalIgnoreCase) != 0))
					{
						// Uses today's date, so the result depends on when parsing runs;
						// "tomorrow" is only a Maybe, unlike "next <weekday>".
						var tomorrow = DateTime.Today.AddDays (1);
						word.wordType = DateWordType.Day;
						word.numericValue = tomorrow.Day;
						word.pseudoWord = true;
						word.matchConfidence = DateWordConfidence.Maybe;
						
						var month = new Word(word);
						month.wordType = DateWordType.Month;
						month.numericValue = tomorrow.Month;
						month.pseudoWord = true;
						month.matchConfidence = DateWordConfidence.Maybe;
						words.Add(month);
						
						var year = new Word(word);
						year.wordType = DateWordType.Year;
						year.numericValue = tomorrow.Year;
						year.pseudoWord = true;
						year.matchConfidence = DateWordConfidence.Maybe;
						words.Add(year);
					}
				}
			}

			return words;
		}

		/// <summary>
		/// Always lands in the calendar week after the basis date's week, Sunday first. From a
		/// Wednesday, asking for Monday (1) gives the Monday 5 days later, and asking for Friday
		/// gives the Friday 9 days later.
		/// </summary>
		private static DateTime FindNextDayOfWeek (DateTime basisDate, int dayOfWeek)
		{
			// Create a date from the following Sunday and add the specified day of week
			// value as an offset.
			var weekStartDate = basisDate.AddDays(7); 
			return weekStartDate.AddDays(dayOfWeek - (int)weekStartDate.DayOfWeek);
		}

		/// <summary>
		/// Returns -1 for unknown words, but callers only pass keys already found in the map.
		/// </summary>
		private static int GetNumericDoWValue (string day)
		{
			var lowerDay = day.ToLowerInvariant();
			if(dowMap.ContainsKey(lowerDay))
			{
				return dowMap[lowerDay];
			}
			return -1;
		}

		private static int GetNumericMonthValue (string month)
		{
			var lowerMonth = month.ToLowerInvariant();
			if(monthMap.ContainsKey(lowerMonth))
			{
				return monthMap[lowerMonth];
			}
			return -1;
		}

		public override string ToString ()
		{
			return string.Format("{0}, position {1}", text, position);
		}

		public object Clone()
		{
			return new Word(this);
		}
	}

	public enum DateWordConfidence
	{
		None,
		Maybe,
		Definite
	}

	public enum DateWordType
	{
		None,
		DayOfWeek,
		Month,
		Day,
		Year,
		Time,
		TimeAmPm
	}
}
