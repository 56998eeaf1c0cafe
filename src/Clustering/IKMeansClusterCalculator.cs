/*
 * Supplies the data-specific rules of clustering: how many clusters to form, how to compute a
 * centroid, an observation's distance from it, and cluster k's seed members.
 */
using System;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
	internal interface IKMeansClusterCalculator<T> where T: class, ICloneable
	{
		int GetK (ObservationCollection<T> observations);

		object CalculateCentroid (ObservationCollection<T> observations);

		double CalculateDistance (object centroid, Observation<T> observation);

		ObservationCollection<T> GetInitialClusterMembers (ObservationCollection<T> observations, int k, int totalClusterCount);
	}
}
