/*
 * Pairs a search method with the word type that clustering groups on.
 */
using DateExtractor.Clustering;
using DateExtractor.Processing.Words;

namespace DateExtractor
{
    internal class SearchConfiguration
    {
        public SearchMethod SearchMethod { get; set; }
        public DateWordType ClusteringWordType { get; set; }
    }
}
