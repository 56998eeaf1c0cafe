/*
 * Lists two search methods: k-clustering and regular expressions.
 */
namespace DateExtractor
{
	internal enum SearchMethod
	{
		KClustering,
		Regex
	}
}
