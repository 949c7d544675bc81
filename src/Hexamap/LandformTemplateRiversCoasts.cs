/*
 * Carves river systems out of a biome's allocated cells and returns their cells as the landform.
 * Cells within one step of the biome with UUID "0" form the coast, and spaced mouths are drawn
 * from them; spaced sources are drawn from the remaining inner cells. Each pass of the main loop
 * picks the mouth whose nearest source is farthest away and joins the two with AStar.FindPath. It
 * then tries more paths from that mouth to its nearest remaining sources, two or three attempts in
 * all, and adds the system's cells to the landform. A static list shared by every instance makes
 * each biome generate rivers once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Hexamap
{
    public abstract class LandformTemplateRiversCoasts : LandformQuantity
    {
        /// <summary>
        /// Passed unchanged as the last argument of every AStar.FindPath call.
        /// </summary>
        protected Func<int> RandomFunction { get; set; }

        protected LandformTemplateRiversCoasts(Biome biome,  IEnumerable<Coords> allocatedCoords, int maxQuantity) : base(biome, allocatedCoords, maxQuantity, true) { }
     
        /// <summary>
        /// Static, so it is shared by all instances and all derived classes for the life of the
        /// process; nothing here ever clears it.
        /// </summary>
        static List<Biome> _generatedBiomes = new List<Biome>();

        protected override IEnumerable<Coords> AllocateLandform()
        {
            // A biome already recorded gets null rather than an empty list.
            if (_generatedBiomes.Contains(Biome))
                return null;

            // Coords.Expand with 1 covers the UUID "0" biome's cells plus their neighbours, so the
            // intersection keeps this biome's cells on that border; First throws if no biome has
            // UUID "0".
            var costa = AllocatedCoords.Intersect(Coords.Expand(Map.Biomes.First(l => l.UUID == "0").OccupedCoords, 1)).ToList();
            var landform = new List<Coords>();

            // With no coast cell there can be no mouth, so the biome is recorded and an empty
            // landform returned.
            if (costa.Count() == 0)
            {
               Debug.Log("No toca costa");
               _generatedBiomes.Add(Biome);
               return landform;
            }
            
            var mouths = new List<Coords>();

            // Spacing grows with area and shrinks with the quota: 1000 cells and MaxQuantity 2
            // give ceil(1000 * 0.01 / 2) = 5, while 150 cells and MaxQuantity 2 give ceil(0.75) =
            // 1. The same value later spaces the sources.
            var minDistance = (int)Math.Ceiling(AllocatedCoords.Count() * 0.01f / MaxQuantity);
            Debug.Log("minDistance "+ minDistance +" MaxQuantity "+ MaxQuantity);
            int attempts=0;

            // At most 99 draws, accepted or not; the first draw is always accepted because mouths
            // starts empty, so at least one mouth exists after this loop.
            while (mouths.Count < MaxQuantity && costa.Any() && attempts < 99)
            {
                // Next's upper bound is exclusive, giving a valid index; removing the drawn cell
                // means no cell is tried twice.
                var mouthCoords = costa[Map.RandomObject.Next(0, costa.Count)];
                costa.Remove(mouthCoords);

                var ok = true;
           
                foreach (var m in mouths)
                {
                    if (mouthCoords.GetDistanceFromCoords(m) < minDistance)
                    {
                        Debug.Log("Desembocaduras Descarte randCoords " + mouthCoords + " c " + m + " distancia " + mouthCoords.GetDistanceFromCoords(m));
                        Debug.Log(" distancia old " + mouthCoords.GetDistanceFromCoordsOld(m));
                        ok = false;
                        break;
                    }
                }

                if (ok)
                    mouths.Add(mouthCoords);

                attempts++;
            }

            // costa is reused for the inner cells, those not within one step of UUID "0", so a
            // source never coincides with a mouth.
            costa = AllocatedCoords.Except(Coords.Expand(Map.Biomes.First(l => l.UUID == "0").OccupedCoords, 1)).ToList();

            var sources = new List<Coords>();
            
            // The upper bound is exclusive: with 2 mouths this asks for 4 or 5 sources.
            var numSources = Map.RandomObject.Next(mouths.Count * 2, mouths.Count * 3);
            attempts = 0;
            
            Debug.Log(" numsources " + numSources);
  
            // Same draw-and-space loop as for mouths, with its own 99-draw cap; sources are spaced
            // only against each other, not against mouths.
            while (sources.Count < numSources && costa.Any() && attempts<99)
            {
                var sourceCoords = costa[Map.RandomObject.Next(0, costa.Count)];
                costa.Remove(sourceCoords);

                var ok = true;

                foreach (var m in sources)
                {
                    if (sourceCoords.GetDistanceFromCoords(m) < minDistance)
                    {
                        Debug.Log("Nacimientos Descarte randCoords " + sourceCoords + " c " + m + " distancia " + sourceCoords.GetDistanceFromCoords(m));
                        Debug.Log(" distancia old " + sourceCoords.GetDistanceFromCoordsOld(m));
                        ok = false;
                        break;
                    }
                }

                if (ok)
                    sources.Add(sourceCoords);

                attempts++;
            }


            Debug.Log(" guarda " + attempts);

            // mouths has at least one cell, as costa had; with no source (every allocated cell
            // touches the sea) no river is made and the loop below does not run.
            var sourceCoordsActual=sources.FirstOrDefault();
            var mouthCoordsActual=mouths[0];
            // hash starts as every allocated cell and shrinks as sources are used and systems
            // close; limits is the coast set. Both go to every AStar.FindPath call.
            var hash = AllocatedCoords.ToHashSet();
            var limits = AllocatedCoords.Intersect(Coords.Expand(Map.Biomes.First(l => l.UUID == "0").OccupedCoords, 1)).ToHashSet();

            // Each outer pass builds one river system; every inner step removes either a source or
            // a mouth, and nothing is ever added back.
            while (sources.Count()>0)
            {
                // cost gathers the current system's cells (mouth, sources and path cells) and is
                // handed to AStar while the system grows.
                var cost = new HashSet<Coords>();

                var first = true;
                var length = 0;
                // Next(2, 4) gives 2 or 3 path attempts for this system, the first one included.
                var quantityOfRiversToCreate = Map.RandomObject.Next(2, 4);

                while (quantityOfRiversToCreate >0)
                {
                    // For each mouth the nearest source is found, and the pair farthest apart
                    // wins. If mouth A's nearest source is 4 away and mouth B's is 9, B and its
                    // source are chosen with length 9; ties keep the earlier mouth.
                    if (first)
                    {
                        foreach (var m in mouths)
                        {
                            // Map.Size is the starting bound; if no source is nearer, sources[0]
                            // stays as the pick.
                            var minDistance2 = Map.Size;
                            var nearSource = sources[0];

                            foreach (var source in sources)
                                if (m.GetDistanceFromCoords(source) < minDistance2)
                                {
                                    nearSource = source;
                                    minDistance2 = m.GetDistanceFromCoords(source);
                                }

                            if (m.GetDistanceFromCoords(nearSource) > length)
                            {
                                mouthCoordsActual = m;
                                sourceCoordsActual = nearSource;
                                length = m.GetDistanceFromCoords(sourceCoordsActual);
                            }
                        }
                        Debug.Log("Mouth primero elegido " + mouthCoordsActual);
                    }
                    else
                    {
                        // Tributaries keep the system's mouth and take the source nearest to it
                        // among those left.
                        var minDistance2 = Map.Size;
                        foreach (var source in sources)
                            if (mouthCoordsActual.GetDistanceFromCoords(source) < minDistance2)
                            {

                                sourceCoordsActual = source;
                                minDistance2 = mouthCoordsActual.GetDistanceFromCoords(source);
                            }

                        Debug.Log("Mouth elegido " + mouthCoordsActual);
                    }    
                    
                    Debug.Log("Source elegido " + sourceCoordsActual);
                    Debug.Log("landform.Count " + landform.Count);


                    var path = AStar.FindPath(
                        mouthCoordsActual,
                        sourceCoordsActual,
                        hash,
                        cost,
                        limits,
                        RandomFunction);

             
                    
                    if (path != null && path.Any())
                    {
                        Debug.Log("path.Count " + path.Count());

                        // The mouth joins cost only on the first successful path, so later
                        // tributaries share it.
                        if (first) { first = false; cost.Add(mouthCoordsActual); }
                        
                        quantityOfRiversToCreate--;
                        cost.Add(sourceCoordsActual);
                        cost.UnionWith(path);
                        // Dropping the used source from both hash and sources keeps it from being
                        // picked again.
                        hash.Remove(sourceCoordsActual);
                        sources.Remove(sourceCoordsActual);

                        // Closing a system: its mouth and every cell within one step of its cells
                        // leave hash, the cells go into the landform, and the mouth is retired.
                        if (quantityOfRiversToCreate == 0)
                        {
                            hash.Remove(mouthCoordsActual);
                            hash = hash.Except(Coords.Expand(cost, 1)).ToHashSet();
                            landform.AddRange(cost);
                            mouths.Remove(mouthCoordsActual);
                        }
                    }
                    else
                    {
                        // A failed first path discards that mouth and ends this system; the next
                        // outer pass chooses again among the mouths left.
                        if (first)
                        {
                            Debug.Log("Path primero fail");
                            quantityOfRiversToCreate = 0;
                            mouths.Remove(mouthCoordsActual);
                            // When no mouth is left the method returns here without adding the
                            // biome to _generatedBiomes.
                            if (mouths.Count() == 0)
                                return landform;
                            else
                               mouthCoordsActual = mouths[0];
                        }
                        else { 
                            Debug.Log("Path fail");
                            // A failed tributary still counts toward the quota and its source is
                            // dropped, so the loop always ends; the last one closes the system too.
                            quantityOfRiversToCreate--;
                            sources.Remove(sourceCoordsActual);
                            if (quantityOfRiversToCreate == 0)
                            {
                                hash.Remove(mouthCoordsActual);
                                hash = hash.Except(Coords.Expand(cost, 1)).ToHashSet();
                                landform.AddRange(cost);
                                mouths.Remove(mouthCoordsActual);
                            }
                        }               
                    }
                }

             
            }

            // The biome is recorded only here and at the no-coast exit, and any later call for it
            // returns null.
            _generatedBiomes.Add(Biome);

            return landform;
        }
    }
}
