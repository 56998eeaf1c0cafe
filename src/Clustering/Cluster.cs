/*
 * Holds one group of observations for k-means style clustering, with the centroid and its
 * arithmetic delegated to an IKMeansClusterCalculator. Each observation points back to the cluster
 * that owns it. AddObservation moves an observation out of its previous cluster. Adding or
 * removing sets a modified flag that CalculateCentroid clears. LoadObservations creates the list,
 * so it must run before adding, removing or computing a centroid.
 */
using System;
using System.Collections.Generic;
using DateExtractor.ExtensionMethods;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
	internal class Cluster<T> where T: class, ICloneable
	{
		private IKMeansClusterCalculator<T> calculationProvider;

		private ObservationCollection<T> observations;

		private object centroid;
		public object Centroid
		{
			get
			{
				return centroid;
			}
		}
		
		private bool membersChanged;
		public bool IsModified
		{
			get
			{
				return membersChanged;
			}
		}

		public ObservationCollection<T> Observations
		{
			get
			{
				return observations;
			}
		}

		public Cluster (IKMeansClusterCalculator<T> clusterCalculator)
		{
			this.calculationProvider = clusterCalculator;
		}

		public Cluster (Cluster<T> toCopy)
		{
			this.membersChanged = toCopy.membersChanged;
			this.centroid = toCopy.centroid;
			this.calculationProvider = toCopy.calculationProvider;
			if(toCopy.observations != null)
			{
				// The copy gets its own list and observation objects, each re-pointed at the new
				// cluster, so the original cluster's back-references stay intact.
				this.observations = toCopy.observations.Clone();
				foreach(var observation in this.observations)
				{
					observation.Cluster = this;
				}
			}
		}

		public void CalculateCentroid ()
		{
			// Clearing the flag marks the centroid as current for the present members.
			membersChanged = false;
			centroid = calculationProvider.CalculateCentroid (observations);
		}

		public void LoadObservations (ObservationCollection<T> initialObservations)
		{
			observations = new ObservationCollection<T>(initialObservations);
			observations.ForEach(o => o.Cluster = this);
		}

		public void RemoveObservation (Observation<T> observation)
		{
			if(observations.Remove(observation))
			{
				membersChanged = true;
			}
		}

		public void AddObservation (Observation<T> observation)
		{
			// Check if observation has been previously assigned to this, in which case do nothing - no changes.
			if(observation.Cluster != this)
			{
				observations.Add(observation);
				// An observation taken from another cluster is removed there, which marks that
				// cluster modified too.
				if(observation.Cluster != null)
				{
					observation.Cluster.RemoveObservation(observation);
				}
				observation.Cluster = this;
				membersChanged = true;
			}
		}

		public Cluster<T> Clone()
		{
			return new Cluster<T>(this);
		}
	}
}
