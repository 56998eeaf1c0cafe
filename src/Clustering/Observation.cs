/*
 * Wraps one data item for clustering, together with the cluster it currently belongs to. The
 * public constructor stores a clone of the item, while Clone shares the data and leaves the
 * cluster unset.
 */
using System;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
	internal class Observation<T> where T: class, ICloneable
	{
		private T data;
		public T Data
		{
			get
			{
				return data;
			}
		}

		private Cluster<T> cluster;
		public Cluster<T> Cluster
		{
			get
			{
				return cluster;
			}
			set
			{
				cluster = value;
			}
		}

		public Observation (T data)
		{
			this.data = data.Clone() as T;
		}

		public Observation (Observation<T> toCopy)
		{
			this.data = toCopy.data;
		}

		internal Observation<T> Clone ()
		{
			return new Observation<T>(this);
		}
	}
}
