using DateExtractor.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DateExtractor.Clustering
{
    internal class KMeansClusterAlgorithm<T>
    {
        int k = 1;
        List<Observation<T>> observations = new List<Observation<T>>();
        List<Cluster<T>> clusters = new List<Cluster<T>>();
        ISimilarityMeasure<T> calculator;

        public List<Cluster<T>> Clusters => clusters;

        public KMeansClusterAlgorithm(ISimilarityMeasure<T> calculator)
        {
            this.calculator = calculator;
        }

        public void AddObservation(T item)
        {
            observations.Add(new Observation<T>(item));
        }

        private void CreateClusters()
        {
            
            clusters = new List<Cluster<T>>();

            for (int i = 0; i < k; i++)
            {
                Cluster<T> temp = new Cluster<T>();
                // Seeds are spread evenly through the observation list; with k at 1 the only seed
                // is observation 0. An empty list throws here, because index 0 does not exist.
                temp.Observations.Add(observations[i * (observations.Count / k)]);
                clusters.Add(temp);
            }
        }

        private void UpdateClusters()
        {
            
            // The exclusive distance is reset on every pass but never read or assigned again in
            // this method.
            observations.ForEach(o => o.DistanceFromExclusiveNearestCluster = double.MaxValue);

            clusters.ForEach(c => c.RecalculateAverage());

            // Averages are recalculated from the previous assignment before the members are
            // cleared, so each pass measures against last pass's centres.
            clusters.ForEach(c => c.Observations.Clear());

            observations.ForEach(o =>
            {
                Cluster<T> temp = null;
                double checkUnique = double.MaxValue;
                bool unique = false;
                clusters.ForEach(c =>
                {
                    double distance = calculator.Calculate(o.Data, c.Average);
                    // The nearest distance is not reset inside this method, so an observation only
                    // moves when a centre comes strictly closer than any earlier pass. Otherwise
                    // it stays unassigned for this pass.
                    if (distance < o.DistanceFromNearestCluster)
                    {
                        temp = c;
                        unique = distance < checkUnique;
                        o.DistanceFromNearestCluster = distance
                            ;
                    }
                    
                });
                
                if (temp != null)
                    temp.Observations.Add(o);


            });
        }

        
        public void Execute()
        {
            double distanceTolerance = 10;
            while (true)
            {
                CreateClusters();

                // Continuous Convergence 
                XYPoint? temp = null;


                while (true)
                {
                    UpdateClusters();

                    XYPoint ttemp = new XYPoint(0, 0);

                    clusters.ForEach(c =>
                    {
                        ttemp.x += c.Average.x;
                        ttemp.y += c.Average.y;
                    });

                    // Convergence is measured on the sum of all centre coordinates. The loop stops
                    // once that sum moves no more than 10 units between passes.
                    if (temp == null || DistanceCalculator(temp.Value, ttemp) > distanceTolerance)
                    {
                        temp = ttemp;
                    }
                    else
                    {
                        break;
                    }
                }

                // Check to see if two nodes are colected. If they are
                // adjust the distance calculator and try again.

                var cluster = clusters.Where(c => c.Observations.Count >= 2).FirstOrDefault();
                // Clusters with fewer than two members are discarded, so Clusters only ever holds
                // groups of two or more observations.
                clusters.RemoveAll(c => c.Observations.Count < 2);
                if (cluster == null)
                {
                    return;
                }
                else
                {
                    // Starting from k of 1, any surviving cluster drops k to 0 and ends the loop,
                    // so at most one round of clustering runs.
                    k--;
                    if (k < 1)
                        break;
                    Clear();
                }

            }

        }

        private double DistanceCalculator(XYPoint p_1, XYPoint p_2)
        {
            return Math.Sqrt(Math.Pow(p_1.x - p_2.x, 2) + Math.Pow(p_1.y - p_2.y, 2));
        }

        private void Clear()
        {
            clusters.Clear();
            // Distances go back to double.MaxValue so the next round starts from scratch.
            observations.ForEach(o => { o.DistanceFromNearestCluster = double.MaxValue; o.DistanceFromExclusiveNearestCluster = double.MaxValue; });
        }
    }



}
