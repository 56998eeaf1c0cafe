using System;
using System.Collections.Generic;
using DateExtractor.Clustering;
using System.Linq;

namespace DateExtractor.Processing.Words
{
	/// <summary>
	/// Clustering calculation rules for Date Words.
	/// </summary>
	internal class WordsClusteringCalculator: IKMeansClusterCalculator<Word>
	{
		private DateWordType wordType;
		
		public WordsClusteringCalculator (DateWordType wordType)
		{
			this.wordType = wordType;
		}

		public int GetK (ObservationCollection<Word> observations)
		{
			// Each instance of this class is only used to cluster a particular
			// word type, so the number of K is simply the number of observations
			// of that type.
			return observations.Count(o => o.Data.DateWordType == this.wordType);
		}

		public object CalculateCentroid (ObservationCollection<Word> observations)
		{
			// An emptied cluster has no centroid; the distance below then becomes double.MaxValue,
			// so nothing moves into it again.
			if(observations.Count == 0)
			{
				return null;
			}

			// Centroid is the mean text position, for example words at 2 and 6 give 4.0.
			return observations.Average(o => o.Data.Position);
		}

		public double CalculateDistance (object centroid, Observation<Word> observation)
		{
			if(centroid == null)
			{
				return double.MaxValue;
			}

			return Math.Abs ( (double)centroid - observation.Data.Position);
		}

		/// <summary>
		/// Splits the list into consecutive chunks of ceil(count/clusters), the last taking the
		/// rest. With 7 items and 3 clusters that is 3, 3 and 1.
		/// </summary>
		public ObservationCollection<Word> GetInitialClusterMembers (ObservationCollection<Word> observations, int k, int totalClusterCount)
		{
			int nextInterval = (int)Math.Ceiling (observations.Count / (double)totalClusterCount);
			IEnumerable<Observation<Word>> recordsForCluster;
			
			if(k == totalClusterCount - 1)
			{
				recordsForCluster = observations.Skip (k * nextInterval);
			}
			else
			{
				// When ceil makes the chunks large, later clusters can start empty, such as 5
				// items in 4 clusters giving 2, 2, 1 and 0.
				recordsForCluster = observations.Skip (k * nextInterval).Take (nextInterval);
			}
			return new ObservationCollection<Word>(recordsForCluster);
		}
	}
}
