/*
 * Keeps observations in a list whose Clone copies each observation. The copies share their data
 * items with the originals and start with no cluster.
 */
using System;
using System.Collections.Generic;
using DateExtractor.Interfaces;

namespace DateExtractor.Clustering
{
	internal class ObservationCollection<T> : List<Observation<T>> where T : class, ICloneable
	{
		public ObservationCollection ()
		{
		}

		public ObservationCollection (IEnumerable<Observation<T>> initialObservations)
			: base (initialObservations)
		{
		}

		internal ObservationCollection<T> Clone ()
		{
			var output = new ObservationCollection<T> ();
			foreach (var observation in this) {
				output.Add (observation.Clone ());
			}
			return output;
		}
	}
}
