/*
 * Picks the most likely date out of a block of text. LoadText stores the text, and Execute runs
 * each search configuration through FindDate, which restores the original text, strips
 * RemovalExpressions matches, splits the text into Word objects and clusters the date-like words
 * with k-means. Each pruned cluster becomes a candidate in a SearchResult, the highest-scoring
 * result supplies the returned date, and TopHits keeps the best candidate dates across all
 * results.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DateExtractor.Processing.Words;
using DateExtractor.Clustering;
using System.Linq;
using DateExtractor.ExtensionMethods;

namespace DateExtractor
{
    public partial class DateFinder
    {

        /// <summary>
        /// Filled by Execute with the distinct dates of the top five scoring candidates; cleared at
        /// the start of each run.
        /// </summary>
        private List<DateTime> topHits = new List<DateTime>();
        
        private List<Word> parsedWords = new List<Word>();
        /// <summary>
        /// Splits on each single whitespace character, so runs of whitespace produce empty tokens.
        /// </summary>
        private Regex wordSplitRegex = new Regex(@"\s", RegexOptions.Multiline);
        
        private List<Regex> removalExpressions = new List<Regex>();

        private string[] punctuation = { ",", "." };

        /// <summary>
        /// Matches three consecutive header lines that start with Date:, Sent:, From: or To:, in
        /// any mix.
        /// </summary>
        public static Regex EmailHeaderRegex = new Regex(@"((Date|Sent|From|To)\:[^\n]*\n){3}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches one or two lines framed by lines of at least five dashes, with line breaks equal
        /// to Environment.NewLine.
        /// </summary>
        public static Regex BannerRegex = new Regex(@"-{5,}"+Environment.NewLine+@"([^\n]+" + Environment.NewLine+@"){1,2}-{5,}", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public List<Regex> RemovalExpressions => removalExpressions;
        public List<Word> ParsedWords => parsedWords;

        public DateTime[] TopHits => topHits.ToArray();

        private string originalText = "";
        private string text = "";
        /// <summary>
        /// Passed to every SearchResult that FindDate creates.
        /// </summary>
        private int currentYear = DateTime.Today.Year;

        public DateFinder(int currentYear)
        {
            this.currentYear = currentYear;
        }

        public void LoadText(string text)
        {
            this.originalText = text;
            this.text = text;
        }

        internal void Reset()
        {
            text = originalText;
            parsedWords = new List<Word>();
        }

        /// <summary>
        /// Appends to parsedWords instead of replacing it, so FindDate calls Reset before it.
        /// </summary>
        public void ParseText()
        {
            // Turns <br>, <BR/> and similar tags into spaces so the words they join split apart.
            string cleanedText = Regex.Replace(text, @"\<BR\/?\>", " ", RegexOptions.IgnoreCase);

            string[] words = wordSplitRegex.Split(cleanedText);

            Word lastWord = null;

            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                // Skipped empty tokens still advance i, so a word's position is its index in the
                // split array, not its count among real words.
                if (string.IsNullOrWhiteSpace(word))
                    continue;

                foreach (string p in punctuation)
                    word = word.Replace(p, "");

                parsedWords.AddRange(Word.Parse(lastWord, word, i));
                lastWord = parsedWords.LastOrDefault();
            }

        }

        
        internal SearchResult FindDate(SearchConfiguration config)
        {

            // We must be able to reset the text so the finder may
            // be executed multiple times. 
            Reset();

            var result = new SearchResult(config, currentYear);

            // Each pattern works on the output of the previous one, in list order.
            foreach (var re in removalExpressions)
                text = re.Replace(text, "");

            ParseText();
            
            switch (config.SearchMethod)
            {   
                case SearchMethod.Regex:
                    SearchRegex(result);
                    break;
                case SearchMethod.KClustering:
                    SearchKMeans(result);
                    break;
                default:
                    break;
            }

            return result;
        }
        
        private void SearchKMeans(SearchResult result)
        {
            
            var calculator = new WordsClusteringCalculator(result.SearchConfiguration.ClusteringWordType);
            

            var algorithm = new KMeansClusterAlgorithm<Word>(calculator);

            // Only date-like words become observations. If none exist, GetK gives 0 and Execute
            // makes no cluster.
            foreach (var w in parsedWords.Where(w => w.DateWordType != DateWordType.None))
                algorithm.AddObservation(w);

            algorithm.Execute();

            var foundClusters = new List<Cluster<Word>>();
            // Later steps sort and prune these clones rather than the algorithm's own clusters.
            algorithm.Clusters.ForEach(c => foundClusters.Add(c.Clone()));


            foreach (var foundCluster in foundClusters)
            { 
                RemoveOutliers(foundCluster);

                result.AddCandidate(foundCluster.Observations.Select(o => o.Data).ToList());
            }

        }

        private void SearchRegex(SearchResult result)
        {
            // Each token that matches the date pattern gives one candidate of the words parsed from it.
            foreach (var group in parsedWords.Where(w => Word.simpleDateRegex.IsMatch(w.Text)).GroupBy(w => w.Position))
                result.AddCandidate(group.ToList());
        }

        /// <summary>
        /// Returns the position at the nth percentile of a list already sorted by position, using
        /// rank = n/100 × count − 1. For four items and n = 25 the rank is 0, a whole number, so
        /// positions 0 and 1 are averaged; for three items and n = 75 the rank 1.25 rounds up to
        /// index 2; for one item the negative rank rounds up to index 0.
        /// </summary>
        private static double Percentile(int n, ObservationCollection<Word> list)
        {
            double rank = n / 100d * list.Count - 1d;
            
            if (rank % 1 == 0)
            {
                int j = System.Convert.ToInt32(rank);
                return (list[j].Data.Position + list[j+1].Data.Position) / 2;
            }
            else
            {
                return list[System.Convert.ToInt32(Math.Ceiling(rank))].Data.Position;
            }
        }

        /// <summary>
        /// Keeps only observations within 1.5 interquartile ranges of the quartiles. Example:
        /// positions 2, 4, 6, 8, 10, 12, 14, 100 give Q1 = 5 and Q3 = 13, an IQR of 8 and bounds −7
        /// to 25, so only 100 is removed.
        /// </summary>
        private void RemoveOutliers(Cluster<Word> cluster)
        {

            double minValue;
            double maxValue;

            if (cluster.Observations.Count == 0)
                return;

            cluster.Observations.Sort((a,b) => a.Data.Position.CompareTo(b.Data.Position));

            double quart_1 = Percentile(25, cluster.Observations);
            double quart_3 = Percentile(75, cluster.Observations);

            
            double IQR = quart_3 - quart_1;
            maxValue = quart_3 + 1.5 * IQR;
            minValue = quart_1 - 1.5 * IQR;

            cluster.Observations.RemoveAll(o => o.Data.Position < minValue || o.Data.Position > maxValue);

            // Pruning must leave at least one observation, otherwise the search stops with an
            // exception.
            if (cluster.Observations.Count == 0)
                throw new InvalidOperationException();

        }

        /// <summary>
        /// Runs the month, day-of-week and day configurations in that order. If no result scores
        /// above zero it returns DateTime.Now and TopHits stays empty.
        /// </summary>
        public DateTime Execute()
        {
            topHits.Clear();

            List<SearchConfiguration> configs = new List<SearchConfiguration>();

            configs.Add(new SearchConfiguration()
            {
                SearchMethod = SearchMethod.KClustering,
                ClusteringWordType = DateWordType.Month
            });

            configs.Add(new SearchConfiguration()
            {
                SearchMethod = SearchMethod.KClustering,
                ClusteringWordType = DateWordType.DayOfWeek
            });
            
            configs.Add(new SearchConfiguration()
            {
                SearchMethod = SearchMethod.KClustering,
                ClusteringWordType = DateWordType.Day
            });

            
            List<SearchResult> results = new List<SearchResult>();

            foreach (var config in configs)
            {
                var result = FindDate(config);
                result.CalculateScore();
                results.Add(result);
            }

            // find the highest scoring result

            var winningResult = results.OrderByDescending(sr => sr.CalculateScore()).Where(sr => sr.CalculateScore() > 0).FirstOrDefault();

            if (winningResult == null)
                return DateTime.Now;

            var winningCandidate = winningResult.GetWinner();

            // Distinct runs after Take(5), so repeated dates can leave fewer than five hits.
            topHits.AddRange(
                results.SelectMany(r => r.AllCandidates).OrderByDescending(c => c.Score).Where(c => c.Score > 0).Take(5).Select(c => c.ConvertedDate).Distinct()
                );

            return winningCandidate.ConvertedDate;
            

        }

        private DateTime ConverToDate(List<Word> bestCluster)
        {
            return DateTime.Now;

        }

    }
}
