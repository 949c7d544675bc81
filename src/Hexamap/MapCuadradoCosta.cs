/*
 * Builds a landmass of size cells bounded by a square, then fills enclosed water. AllocateMap
 * grows a blob from a random seed; limitesInterior holds cells with fewer allocated neighbours
 * than maximoVecinos allows. Growth continues from the newest cell or jumps to a random frontier
 * cell. Unallocated cells of a wider square are then grouped into clusters; the largest few stay
 * empty and the rest become land. FindLimits returns the _limits list, which stays empty until
 * AllocateMap runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Hexamap
{
    [MapShapeName("CuadradoCosta")]
    public class MapCuadradoCosta : Map
    {
        int _sidesLength;
        int _half;
        
        public MapCuadradoCosta(SettingsMap settingsMap) : base(settingsMap)
        {

        }
        readonly List<Coords> _limits = new List<Coords>();

        protected override IEnumerable<Coords> AllocateMap(int size)
        {
            DateTime tStart = DateTime.Now;

            List<Coords> allocatedCoords = new List<Coords>();
            List<Coords> limitesInterior = new List<Coords>();
            // For size 400 the side is 20 and _half is 10, so the seed's coordinates come from -10
            // to 9.
            _sidesLength = (int)Math.Sqrt(size);
            _half = (int)Math.Ceiling(_sidesLength / 2f);
            // Yields 2 up to size/300 - 1, and 2 below 1200 cells.
            var IslasRandom = RandomObject.Next(2, Math.Max(2, size / 300));
            var c = new Coords(RandomObject.Next(-_half, _half), RandomObject.Next(-_half, _half));

            allocatedCoords.Add(c);
            limitesInterior.Add(c);

            // The seed counts as the first of the size cells.
            size--;

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap ini while ");
            while (size > 0)
            {
                var neighbours =  c.getNeighbours().Except(allocatedCoords).ToList(); 

                // Free neighbours must exceed 6 minus the cell's cap. An interior cell (cap 6)
                // needs one, a cell on the ring at _half (cap 5) needs two, and no cell beyond
                // _half + 4 (cap 0) can ever qualify, which keeps growth near the square.
                if(neighbours.Count>(6-maximoVecinos(c,_half)))
                {
                    var candidate = neighbours[RandomObject.Next(0, neighbours.Count)];
                    allocatedCoords.Add(candidate);
                    size--;

                    var neighborsOfCandidate = candidate.getNeighbours().ToList();

                    // Any frontier neighbour that has now reached its cap leaves limitesInterior.
                    foreach (var c_ in neighborsOfCandidate)
                        if (limitesInterior.Contains(c_) && !(c_.getNeighbours().Intersect(allocatedCoords).Count()<maximoVecinos(c_,_half)))
                            limitesInterior.Remove(c_);

                    // The new cell joins the frontier and becomes the current cell only while it
                    // is under its cap; otherwise growth resumes from a random frontier cell.
                    if (candidate.getNeighbours().Intersect(allocatedCoords).Count() < maximoVecinos(candidate, _half))
                    {
                        limitesInterior.Add(candidate);
                        c = candidate;
                    }
                    else
                    {
                        c = limitesInterior[RandomObject.Next(0, limitesInterior.Count)];
                    }

                }
                else { 
                    Debug.Log("SINCANDIDATOS");
                    c = limitesInterior[RandomObject.Next(0, limitesInterior.Count)];
                }
                     
            }

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap fin while ");


            // Scans a square reaching five cells beyond _half on each side; a cell enters _limits
            // only with more than six allocated neighbours.
            for (int i = -(_half+5); i <= _half+5; i++)
            {
                for (int j = -(_half+5); j <= _half+5; j++)
                {

                    c = new Coords(i,j);
                    if (allocatedCoords.Contains(c) && c.getNeighbours().Intersect(allocatedCoords).Count() > 6)
                    {
                        _limits.Add(c);
                    }
                }
            }


            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap fin - allocatedCoords.Count"+allocatedCoords.Count);


            var interiorCostas=new HashSet<Coords>();

            // Every unallocated cell in the square reaching _half + 7, margin included, is
            // candidate water for clustering.
            for (int i = -(_half+7); i <=_half+7; i++)
            {
                for (int j = -(_half+7); j <= _half+7; j++)
                {

                    Coords c2 = new Coords(i,j);
                    if(!allocatedCoords.Contains(c2))
                    {
                        interiorCostas.Add(c2);
                    }
                }
            }

            var clus =Coords.FindClusters(interiorCostas).ToList();
            Debug.Log("CLUSTERS: "+clus.Count());


            // Removes the IslasRandom largest clusters from clus so they stay empty; stops early
            // if clusters run out.
            while(IslasRandom>0 && clus.Count()>0) 
            {
                var biggestCluster = 0;
                var biggestClusterW = -1;

                // Finds the index of the first cluster with the strictly greatest count, so ties
                // keep the earlier one.
                for (int i = 0; i < clus.Count(); i++)
                {  
                    foreach (var cl in clus)
                       if ( clus[i].Count() > biggestCluster)
                       {
                            biggestCluster = clus[i].Count();
                            biggestClusterW = i;

                       }
                }
                clus.RemoveAt(biggestClusterW);
                IslasRandom--;
            }



            // Every remaining cluster is added as land, so the result can hold more than size
            // cells.
            foreach (var cl in clus)
            {
              foreach(var c2 in cl) 
                  allocatedCoords.Add(c2);
            }


            return allocatedCoords;
        }

        /// <summary>
        /// Caps the neighbour count by square ring around the origin, where bordeTodos is the
        /// half-side. The cap is 6 strictly inside, 5 on the ring at bordeTodos, then 4, 3, 2 and 1
        /// on each ring out to bordeTodos + 4, and 0 beyond. With bordeTodos 10, (3, -2) gives 6,
        /// (10, 0) gives 5, (12, 5) gives 3 and (15, 0) gives 0.
        /// </summary>
        private int maximoVecinos(Coords c,int bordeTodos)
        {

            int maxNeighbours = 0;
            if (c.X > -bordeTodos && c.X<bordeTodos &&  c.Y > -bordeTodos && c.Y < bordeTodos)
                maxNeighbours=6;
            else  if (c.X >= -bordeTodos && c.X <= bordeTodos && c.Y >= -bordeTodos && c.Y <= bordeTodos)
                maxNeighbours = 5;
            else  if (c.X >= -(bordeTodos+1) && c.X <= bordeTodos+1 && c.Y >= -(bordeTodos+1) && c.Y <= bordeTodos+1)
                maxNeighbours = 4;
            else if (c.X >= -(bordeTodos + 2) && c.X <= bordeTodos + 2 && c.Y >= -(bordeTodos + 2) && c.Y <= bordeTodos + 2)
                maxNeighbours = 3;
            else if (c.X >= -(bordeTodos + 3) && c.X <= bordeTodos + 3 && c.Y >= -(bordeTodos + 3) && c.Y <= bordeTodos + 3)
                maxNeighbours = 2;
            else if (c.X >= -(bordeTodos + 4) && c.X <= bordeTodos + 4 && c.Y >= -(bordeTodos + 4) && c.Y <= bordeTodos + 4)
                maxNeighbours = 1;

            return maxNeighbours;
        }
        

        /// <summary>
        /// Returns every cell of the square reaching _half + 7 that AllocatedCoords lacks, so it
        /// relies on the _half that AllocateMap set.
        /// </summary>
        protected override IEnumerable<Coords> AllocateWorldLimits()
        {
            List<Coords> limites2 = new List<Coords>();

            for (int x = -(_half+7); x <= _half+7;  x++)
            {
                for (int k = -(_half + 7); k <= _half + 7; k++)
                { 
                    var c = new Coords(x, k);
                    if(!AllocatedCoords.Contains(c)) 
                    limites2.Add(c); 
                }
            }
            return limites2;
        }

        protected override IEnumerable<Coords> FindLimits()
        {
          return _limits;
        }
  
    }
}
