/*
 * Builds a long strip of land along the Y axis. Two seeds sit at opposite ends, on Y = -_ladoLargo
 * and Y = _ladoLargo near X = 0, and a walk from one to the other lays a path between them. Cells
 * taken from xCandidates then add all their free neighbours inside an X band until two thirds of
 * size are spent. _limits and AllocateWorldLimits both take every cell of a rectangle widened by
 * WorldLimitSize that lies outside the inner rectangle or is not allocated.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Hexamap
{
    [MapShapeName("Nilo")]
    public class MapNilo : Map
    {
        int _sidesLength;
        int _ladoCorto;
        int _ladoLargo;
        
        public MapNilo(SettingsMap settingsMap) : base(settingsMap)
        {
            Debug.Log("MapNilo");
        }
        readonly HashSet<Coords> _limits = new HashSet<Coords>();

        protected override IEnumerable<Coords> AllocateMap(int size)
        {
            Debug.Log("AllocateMap tamano"+size);

            List<Coords> xCandidates = new List<Coords>();
            List<Coords> allocatedCoords = new List<Coords>();
            // For size 400 the side is 20, _ladoLargo is ceil(10) = 10 and _ladoCorto 9, and
            // _ladoLargo then becomes 11.
            _sidesLength = (int)Math.Sqrt(size);
            _ladoLargo = (int)Math.Ceiling(_sidesLength / 2f);
            _ladoCorto = _ladoLargo-1;
            _ladoLargo++;
            Debug.Log("ladoLargo "+_ladoCorto+" ladoCorto "+_ladoLargo) ;


            // Only two thirds of the cells are spent by growth: 400 becomes 266.
            size =  size*2/3;
            var tStart = DateTime.Now;
            // With _ladoCorto 9 the seeds' X is drawn from -3 to 2.
            var c1 = new Coords(RandomObject.Next(-_ladoCorto/3, _ladoCorto/3), -_ladoLargo);
            var c2 = new Coords(RandomObject.Next(-_ladoCorto/3, _ladoCorto/3), _ladoLargo);

            
            xCandidates.Add(c1);
            allocatedCoords.Add(c1);
            size--;

            xCandidates.Add(c2);
            allocatedCoords.Add(c2);
            size--;
    
            var countLoop = 999;
            // Same walk as in MapCuadradoCostaOld: only strictly closer neighbours are taken, for
            // at most 999 steps, and Next's exclusive bound skips the last of several options.
            while (c1.GetDistanceFromCoords(c2) > 1 && countLoop>0)
            {
                if(countLoop<99) {
                    Debug.Log("AllocateMap loop " + c1.GetDistanceFromCoords(c2) + " bucle " + countLoop+" c "+c1+" final "+c2+" distancia "+c1.GetDistanceFromCoords(c2));
                }
                countLoop--;
                var neighbours = c1.getNeighbours().ToList(); 
                var neighbours2 = new List<Coords>();
                foreach (var c in neighbours)
                {

                    if (c.GetDistanceFromCoords(c2) < c1.GetDistanceFromCoords(c2))
                    {
                        neighbours2.Add(c);
                        
                    }
                        
                }

                c1 = neighbours2[RandomObject.Next(0, neighbours2.Count-1)];
                 
                xCandidates.Add(c1);
                allocatedCoords.Add(c1);
                size--;
            }

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap ini while ");
            while (size > 0)
            {
                Debug.Log("size "+size);
                // Each candidate is removed once expanded, and the neighbours it adds become
                // candidates, so the land spreads outward from the path.
                c1 = xCandidates[RandomObject.Next(0, xCandidates.Count)];
                xCandidates.Remove(c1);
                var neighbours = c1.getNeighbours().Except(allocatedCoords).ToList();
                // Keeps X strictly between -(_ladoCorto - 1) and _ladoCorto - 1; with _ladoCorto
                // 9, only X from -7 to 7 survives.
                neighbours.RemoveAll(r=>r.X<=-(_ladoCorto-1) || r.X>=(_ladoCorto-1));
                if(neighbours.Count>0)
                {
                    allocatedCoords.AddRange(neighbours);
                    xCandidates.AddRange(neighbours);
                    // All free neighbours are added at once, so size can drop below zero and the
                    // map can go slightly past two thirds.
                    size-=neighbours.Count;


                }
                
            }

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap fin while ");

            // The float loop counters are cast to int for each cell. A cell goes into _limits if
            // it lies beyond ±_ladoCorto in X or ±_ladoLargo in Y, or is unallocated inside.
            for (float i = -_ladoCorto- WorldLimitSize; i <= _ladoCorto + WorldLimitSize; i++)
            {
                for (float j = -_ladoLargo- WorldLimitSize; j <= _ladoLargo + WorldLimitSize; j++)
                {

                    c1 = new Coords((int)i, (int)j);
                    if (i < -_ladoCorto|| i > _ladoCorto || j < -_ladoLargo || j > _ladoLargo || !allocatedCoords.Contains(c1))
                    {
                        _limits.Add(c1);
                    }
                }
            }

            return allocatedCoords;
        }

        /// <summary>
        /// Repeats the same rectangle test, but against AllocatedCoords instead of the local list.
        /// </summary>
        protected override IEnumerable<Coords> AllocateWorldLimits()
        {
            List<Coords> limites2 = new List<Coords>();

            for (float x = -_ladoCorto- WorldLimitSize; x <= _ladoCorto + WorldLimitSize;  x++)
            {
                for (float k = -_ladoLargo - WorldLimitSize; k <= _ladoLargo + WorldLimitSize; k++)
                {
                    var c = new Coords((int)x, (int)k);
                    if (x < -_ladoCorto || x > _ladoCorto || k < -_ladoLargo || k > _ladoLargo || !AllocatedCoords.Contains(c)) limites2.Add(c); 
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
