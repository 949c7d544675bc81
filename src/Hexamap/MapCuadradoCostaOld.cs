/*
 * Builds a landmass bounded by a square, starting from two random seeds. AllocateMap first walks
 * c1 towards c2, one strictly closer neighbour per step, adding each step so the seeds end up
 * joined by a path. It then grows land from random cells of xSet, the cells still under the
 * neighbour cap from maximoVecinos, until size cells have been spent. _limits, maximoVecinos and
 * AllocateWorldLimits work as in MapCuadradoCosta, but enclosed water is not filled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Hexamap
{
    [MapShapeName("CuadradoCostaOld")]
    public class MapCuadradoCostaOld : Map
    {
        int _sidesLength;
        int _half;
        
        public MapCuadradoCostaOld(SettingsMap settingsMap) : base(settingsMap)
        {
        }
        readonly List<Coords> _limits = new List<Coords>();

        protected override IEnumerable<Coords> AllocateMap(int size)
        {
            DateTime tStart = DateTime.Now;
            List<Coords> xSet= new List<Coords>();
            
            List<Coords> allocatedCoords = new List<Coords>();
            _sidesLength = (int)Math.Sqrt(size);
            // For size 400, _half is 10 and both seeds come from -10 to 9 on each axis.
            _half = (int)Math.Ceiling(_sidesLength / 2f);
            var c1 = new Coords(RandomObject.Next(-_half, _half), RandomObject.Next(-_half, _half));
            var c2 = new Coords(RandomObject.Next(-_half, _half), RandomObject.Next(-_half, _half));

            
            allocatedCoords.Add(c1);
            xSet.Add(c1);

            size--;

            allocatedCoords.Add(c2);
            xSet.Add(c2);
            size--;
    
            var countLoop = 999;
            // Stops once the walker is at most one step from c2, or after 999 steps.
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

                    // Only neighbours strictly closer to c2 qualify, so each step shortens the
                    // distance.
                    if (c.GetDistanceFromCoords(c2) < c1.GetDistanceFromCoords(c2))
                    {
                        neighbours2.Add(c);
                        
                    }
                        
                }

                // Next's upper bound is exclusive, so when there are two or more closer neighbours
                // the last one listed is never chosen; a single one is.
                c1 = neighbours2[RandomObject.Next(0, neighbours2.Count-1)];
                 
                allocatedCoords.Add(c1);
                xSet.Add(c1);
                // Walk cells count against size too, so a long walk can leave size at zero or
                // below and skip the growth loop.
                size--;
            }

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap ini while ");
            // Unlike MapCuadradoCosta, each round picks any xSet cell at random and leaves it in
            // xSet; a cell with no free neighbour just costs a round.
            while (size > 0)
            {
                
                c1 = xSet[RandomObject.Next(0, xSet.Count)]; 

                var neighbours = c1.getNeighbours().Except(allocatedCoords).ToList(); 

                if(neighbours.Count>0)
                {
                    var amostrar = neighbours[RandomObject.Next(0, neighbours.Count)];
                    allocatedCoords.Add(amostrar);


                    // The new cell joins xSet only while it is under its cap.
                    if(amostrar.getNeighbours().Intersect(allocatedCoords).Count()<maximoVecinos(amostrar,_half)) xSet.Add(amostrar); 

                    var neighborsOfCandidate = amostrar.getNeighbours().ToList();

                    // Neighbours that have now reached their cap leave xSet.
                    foreach (var c_ in neighborsOfCandidate)
                        if (xSet.Contains(c_) && !(c_.getNeighbours().Intersect(allocatedCoords).Count()<maximoVecinos(c_,_half)))
                            xSet.Remove(c_);

                    size--;
                }
                
            }

            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap fin while ");



            // A cell in the square reaching _half + 5 enters _limits only with more than six
            // allocated neighbours.
            for (int i = -(_half+5); i <= _half+5; i++)
            {
                for (int j = -(_half+5); j <= _half+5; j++)
                {

                    c1 = new Coords(i,j);
                    if (allocatedCoords.Contains(c1) && c1.getNeighbours().Intersect(allocatedCoords).Count() > 6)
                    {
                        _limits.Add(c1);
                    }
                }
            }


            Debug.Log((DateTime.Now - tStart).TotalSeconds + "AllocateMap fin - allocatedCoords.Count"+allocatedCoords.Count);

            return allocatedCoords;
        }

        /// <summary>
        /// Same ring cap as in MapCuadradoCosta: 6 inside the half-side square, 5 on its edge, one
        /// less per ring outward, and 0 beyond bordeTodos + 4.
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
        /// Returns every cell of the square reaching _half + 7 that AllocatedCoords lacks.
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
