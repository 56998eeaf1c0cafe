using System;
using System.Collections.Generic;
using System.Linq;
using DateExtractor.ExtensionMethods;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
	internal class KMeansClusterAlgorithm<T> where T: class, ICloneable
	{
		private IKMeansClusterCalculator<T> calculationProvider;

		private List<Cluster<T>> clusters;
		public List<Cluster<T>> Clusters
		{
			get
			{
				return clusters;
			}
		}

		private ObservationCollection<T> observations = new ObservationCollection<T>();

		/// <summary>
		/// Initializes a new instance of the <see cref="KMeansClusterAlgorithm`1" /> class.
		/// </summary>
		/// <param name="calculationProvider">Calculation provider.</param>
		public KMeansClusterAlgorithm (IKMeansClusterCalculator<T> calculationProvider)
		{
			if(calculationProvider == null)
			{
				throw new ArgumentNullException("calculationProvider");
			}
			this.calculationProvider = calculationProvider;
		}

		/// <summary>
		/// Adds the observation.
		/// </summary>
		/// <param name="data">Observation data.</param>
		public void AddObservation (T data)
		{
			if(this.clusters != null)
			{
				throw new InvalidOperationException("A calculation has been performed, call Reset() before adding more observations.");
			}

			if(data == null)
			{
				throw new ArgumentNullException("data");
			}
			
			this.observations.Add(new Observation<T>(data));
		}

		/// <summary>
		/// Clears all clustering data allowing new data to be added.
		/// </summary>
		public void Reset ()
		{
			this.clusters = null;
		}

		public void Execute ()
		{
			// Zero or less leaves Clusters as an empty list rather than null, so a later
			// AddObservation still throws.
			int k = calculationProvider.GetK(observations);

			clusters = new List<Cluster<T>>();

			// If no K provided, no data is clustered
			if(k <= 0)
			{
				return;
			}

			// Create k clusters, passing each a reference to the IKMeansClusterCalculator
			// implementation to perform calculations.
			for(int i = 0; i < k; i++)
			{
				clusters.Add(new Cluster<T>(calculationProvider));
			}

			// Assign observations in some arbitrary way
			for(int i = 0; i < k; i++)
			{
				var currentCluster = clusters[i];
				var initialClusterMemberObservations = calculationProvider.GetInitialClusterMembers(observations, i, k);
				currentCluster.LoadObservations(initialClusterMemberObservations);
			}

			// Guards against a calculator whose initial split leaves some observation out, which
			// would leave it with no cluster.
			observations.ForEach(o => {
				if(o.Cluster == null)
				{
					throw new InvalidOperationException("One or more observations are not assigned to an initial cluster.");
				}
			});

			// Copy list to avoid updates to clusters.
			var clustersToUpdate = new List<Cluster<T>>(clusters);

			// Iterate while we have modified clusters
			do
			{
				// Calculate centroids
				clustersToUpdate.ForEach(c => c.CalculateCentroid());

				// Examine all observations for a better cluster
				foreach(var observation in observations)
				{
					// Get the observation's current cluster
					var oldCluster = observation.Cluster;
					// Stays null only when every distance is double.MaxValue, such as when all
					// centroids are null; the observation then keeps its cluster.
					Cluster<T> bestCluster = null;
					var distanceToBestCluster = double.MaxValue;

					// Find the cluster with the shortest distance to this observation
					foreach(var cluster in clusters)
					{
						double distance = calculationProvider.CalculateDistance(cluster.Centroid, observation);
						// Strict less-than means on a tie the earlier cluster in the list wins,
						// which keeps the assignment stable.
						if(distance < distanceToBestCluster)
						{
							distanceToBestCluster = distance;
							bestCluster = cluster;
						}
					}

					// Check if the observation can reside in a better cluster
					if(bestCluster != null && bestCluster != oldCluster)
					{
						// Reassign
						bestCluster.AddObservation(observation);
					}
				}

				// Update clustersToUpdate with the clusters which had observations
				// reassigned.  If not more clusters are modified, the loop will terminate.
				clustersToUpdate = GetModifiedClusters();
			}
			while(clustersToUpdate.Count > 0);

		}

		private List<Cluster<T>> GetModifiedClusters()
		{
			// Stops once a full pass moves nothing; only clusters that gained or lost members get
			// their centroid recalculated.
			return clusters.Where(c => c.IsModified).ToList();
		}

	}
}
