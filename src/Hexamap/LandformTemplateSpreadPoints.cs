/*
 * Scatters up to MaxQuantity cells over the biome's allocated cells. Each cell is drawn at random
 * and kept only when it is at least minDistance from every cell already kept; the kept cells form
 * the landform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hexamap
{
    public abstract class LandformTemplateSpreadPoints : LandformQuantity
    {
        protected LandformTemplateSpreadPoints(Biome biome, IEnumerable<Coords> allocatedCoords, int maxQuantity) :
            base(biome, allocatedCoords, maxQuantity, true)
        {
        
        }

        protected override IEnumerable<Coords> AllocateLandform()
        {
            var pointCoords_ = new List<Coords>();
            var points = AllocatedCoords.ToList();
            // 450 cells give ceil(4.5) = 5; unlike the river template, this spacing is not divided
            // by MaxQuantity.
            var minDistance = (int)Math.Ceiling(AllocatedCoords.Count() * 0.01f);


            // Ends at the quota or when every cell has been drawn, so fewer points may come back.
            while (pointCoords_.Count < MaxQuantity && points.Any())
            {
                var pointCoords = points[Map.RandomObject.Next(0, points.Count)];
                points.Remove(pointCoords);

                var ok = true;           
                foreach (var point in pointCoords_)
                {
                    if (pointCoords.GetDistanceFromCoords(point) < minDistance)
                    {
                        ok = false;
                        break;
                    }
                }
                if (ok)
                    pointCoords_.Add(pointCoords);
            }
          


            return pointCoords_;
        }
    }
}
