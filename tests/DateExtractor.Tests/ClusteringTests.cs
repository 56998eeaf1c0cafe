/*
 * Tests the generic k-means algorithm over parsed words, using a calculator that scores words by
 * their position in the text. A helper builds an algorithm and feeds it one observation per token.
 * One test checks which positions end up together. The other checks the argument checks and the
 * call order: adding after Execute throws until Reset is called, and Execute throws when a
 * calculator's initial members leave observations out.
 */
using System;
using System.Linq;
using DateExtractor.Clustering;
using DateExtractor.Processing.Words;

namespace DateExtractor.Tests
{
    public class ClusteringTests
    {
        /// <summary>
        /// Each token is parsed with no preceding word, and only the first resulting word is added,
        /// so a token that parses into several words still gives one observation; with no tokens
        /// the algorithm starts empty.
        /// </summary>
        private static KMeansClusterAlgorithm<Word> Cluster(IKMeansClusterCalculator<Word> calculator, params (string Text, int Position)[] tokens)
        {
            var algorithm = new KMeansClusterAlgorithm<Word>(calculator);
            foreach (var token in tokens)
                algorithm.AddObservation(Word.Parse(null, token.Text, token.Position)[0]);
            return algorithm;
        }

        [Fact]
        public void ClustersWordsByPositionIntoOneClusterPerWordOfTheType()
        {
            // With Month as the type, the month words at positions 1 and 20 anchor the clusters:
            // 5th at 2 lies nearer 1, while 2030 at 22 and 10:30 at 23 lie nearer 20.
            var algorithm = Cluster(new WordsClusteringCalculator(DateWordType.Month),
                ("March", 1), ("5th", 2), ("June", 20), ("1st", 21), ("2030", 22), ("10:30", 23));

            algorithm.Execute();

            // The clusters are compared in order, but the positions within each cluster are sorted
            // first, so member order inside a cluster is not checked.
            Assert.Equal(
                new[] { new[] { 1, 2 }, new[] { 20, 21, 22, 23 } },
                algorithm.Clusters.Select(c => c.Observations.Select(o => o.Data.Position).OrderBy(p => p).ToArray()));
        }

        [Fact]
        public void RejectsMisuse()
        {
            Assert.Throws<ArgumentNullException>(() => new KMeansClusterAlgorithm<Word>(null));
            Assert.Throws<ArgumentNullException>(() => Cluster(new WordsClusteringCalculator(DateWordType.Day)).AddObservation(null));

            var executed = Cluster(new WordsClusteringCalculator(DateWordType.Day), ("5th", 0));
            executed.Execute();
            // Once executed, the algorithm refuses new observations; after the Reset on the next
            // line, the same add must succeed.
            Assert.Throws<InvalidOperationException>(() => executed.AddObservation(Word.Parse(null, "6th", 1)[0]));
            executed.Reset();
            executed.AddObservation(Word.Parse(null, "6th", 1)[0]);

            // With only the first word seeded and one cluster, the second word starts outside
            // every cluster, and Execute is expected to reject that.
            var leftOut = Cluster(new FirstOnlyCalculator(), ("5th", 0), ("6th", 1));
            Assert.Throws<InvalidOperationException>(() => leftOut.Execute());
        }

        /// <summary>
        /// Puts only the first observation in a cluster, leaving the rest out.
        /// </summary>
        private class FirstOnlyCalculator : IKMeansClusterCalculator<Word>
        {
            /// <summary>
            /// Centroid and distance are delegated to a Day calculator, so only GetK and the
            /// seeding differ from a normal run.
            /// </summary>
            private readonly WordsClusteringCalculator inner = new WordsClusteringCalculator(DateWordType.Day);

            public int GetK(ObservationCollection<Word> observations) => 1;

            public object CalculateCentroid(ObservationCollection<Word> observations) => inner.CalculateCentroid(observations);

            public double CalculateDistance(object centroid, Observation<Word> observation) => inner.CalculateDistance(centroid, observation);

            /// <summary>
            /// Ignores k and totalClusterCount and always returns the first observation alone.
            /// </summary>
            public ObservationCollection<Word> GetInitialClusterMembers(ObservationCollection<Word> observations, int k, int totalClusterCount)
                => new ObservationCollection<Word>(observations.Take(1));
        }
    }
}
