/*
 * Derives the terrain of a hex map from corner and center data, then labels each center with a
 * biome. Corner elevations are spread by rank and averaged onto centers, each corner's steepest
 * neighbour becomes its downslope, and rivers are traced along those downslopes. Moisture spreads
 * outward from fresh water and rivers across adjacent corners, and is then averaged onto centers.
 * Biomes come either from climate threshold tables or from a weighted random draw, and the same
 * pass numbers centers in row-major order into centersCoord. Downslopes must exist before rivers
 * are traced, and rivers before moisture is seeded, because each step reads what the one before
 * wrote.
 */
using System;
using System.Collections.Generic;
using DalreLor.Shared.Hex.Generator;

namespace DalreLor.Shared.Hex
{
    public partial class HexMap
    {
		/// <summary>
		/// Picks a biome for one center from the climate in localParam, testing conditions in a
		/// fixed order: ocean, then inland water, then land split into elevation bands, each band
		/// split by moisture. Every comparison is strict, so a value exactly on a threshold falls
		/// to the next check down. For example, in the Normal climate a land center with elevation
		/// 0.7 and moisture 0.7 falls in the 0.6 to 0.8 band and returns Tundra, while moisture
		/// 0.66 returns Desert.
		/// </summary>
		private Generator.BiomeEnum GetBiomeFromParams(Generator.Center p)
		{
			if (this.localParam.worldClimat == HexWorldParam.WorldClimatEnum.Normal)
			{
				if (p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				// Non-ocean water becomes Marsh when low, Ice when high and Lake otherwise,
				// whatever its moisture.
				if (p.water)
				{
					if (p.elevation < 0.1)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if (p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if (p.elevation > 0.8)
				{
					if (p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if (p.moisture > 0.33)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if (p.elevation > 0.6)
				{
					if (p.moisture > 0.66)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.elevation > _lakeThreshold)
				{
					if (p.moisture > 0.64)
					{
						return Generator.BiomeEnum.Forest;
					}
					if (p.moisture > 0.32)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if (p.moisture > 0.04)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.moisture > 0.64)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if (p.moisture > 0.32)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if (p.moisture > 0.04)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			// The Dry table keeps the Normal elevation bands but raises most moisture cut-offs.
			// Land below 0.6 elevation with moisture 0.6 or less is always Desert here, where
			// Normal only needs more than 0.04 to reach Plain.
			if (this.localParam.worldClimat == HexWorldParam.WorldClimatEnum.Dry)
			{
				if (p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if (p.water)
				{
					if (p.elevation < 0.1)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if (p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if (p.elevation > 0.8)
				{
					if (p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if (p.moisture > 0.1)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if (p.elevation > 0.6)
				{
					if (p.moisture > 0.8)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.elevation > _lakeThreshold)
				{
					if (p.moisture > 0.9)
					{
						return Generator.BiomeEnum.Forest;
					}
					if (p.moisture > 0.8)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if (p.moisture > 0.6)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.moisture > 0.9)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if (p.moisture > 0.8)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if (p.moisture > 0.6)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			else if (localParam.worldClimat == HexWorldParam.WorldClimatEnum.Wet)
			{
				// The Wet table widens Marsh to water below elevation 0.2 and lowers the moisture
				// cut-offs. In the 0.6 to 0.8 band it compares moisture against _lakeThreshold
				// rather than a fixed number.
				if (p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if (p.water)
				{
					if (p.elevation < 0.2)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if (p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if (p.elevation > 0.8)
				{
					if (p.moisture > 0.7)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if (p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if (p.elevation > 0.6)
				{
					if (p.moisture > _lakeThreshold)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.elevation > _lakeThreshold)
				{
					if (p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Forest;
					}
					if (p.moisture > 0.2)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if (p.moisture > 0.02)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.moisture > 0.5)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if (p.moisture > 0.2)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if (p.moisture > 0.02)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			else
			{
				// Any climate other than Normal, Dry or Wet falls through to a copy of the Normal
				// thresholds.
				if (p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if (p.water)
				{
					if (p.elevation < 0.1)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if (p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if (p.elevation > 0.8)
				{
					if (p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if (p.moisture > 0.33)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if (p.elevation > 0.6)
				{
					if (p.moisture > 0.66)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.elevation > _lakeThreshold)
				{
					if (p.moisture > 0.64)
					{
						return Generator.BiomeEnum.Forest;
					}
					if (p.moisture > 0.32)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if (p.moisture > 0.04)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if (p.moisture > 0.64)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if (p.moisture > 0.32)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if (p.moisture > 0.04)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
		}

		/// <summary>
		/// Uses the same tables as GetBiomeFromParams but reads the climate from world.worldParam
		/// instead of localParam. A change to one table has to be repeated in the other method to
		/// keep the two paths in step.
		/// </summary>
		private Generator.BiomeEnum GetBiome(Generator.Center p)
		{
			if(this.world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Normal)
			{
				if(p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if(p.water)
				{
					if(p.elevation < 0.1)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if(p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if(p.elevation > 0.8)
				{
					if(p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if(p.moisture > 0.33)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if(p.elevation > 0.6)
				{
					if(p.moisture > 0.66)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.elevation > _lakeThreshold)
				{
					if(p.moisture > 0.64)
					{
						return Generator.BiomeEnum.Forest;
					}
					if(p.moisture > 0.32)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if(p.moisture > 0.04)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.moisture > 0.64)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if(p.moisture > 0.32)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if(p.moisture > 0.04)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			if(this.world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Dry)
			{
				if(p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if(p.water)
				{
					if(p.elevation < 0.1)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if(p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if(p.elevation > 0.8)
				{
					if(p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if(p.moisture > 0.1)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if(p.elevation > 0.6)
				{
					if(p.moisture > 0.8)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.elevation > _lakeThreshold)
				{
					if(p.moisture > 0.9)
					{
						return Generator.BiomeEnum.Forest;
					}
					if(p.moisture > 0.8)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if(p.moisture > 0.6)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.moisture > 0.9)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if(p.moisture > 0.8)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if(p.moisture > 0.6)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			if(world.worldParam.worldClimat == HexWorldParam.WorldClimatEnum.Wet)
			{
				if(p.ocean)
				{
					return Generator.BiomeEnum.Ocean;
				}
				if(p.water)
				{
					if(p.elevation < 0.2)
					{
						return Generator.BiomeEnum.Marsh;
					}
					if(p.elevation > 0.8)
					{
						return Generator.BiomeEnum.Ice;
					}
					return Generator.BiomeEnum.Lake;
				}
				if(p.elevation > 0.8)
				{
					if(p.moisture > 0.7)
					{
						return Generator.BiomeEnum.Mountain;
					}
					if(p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Plain;
				}
				if(p.elevation > 0.6)
				{
					if(p.moisture > _lakeThreshold)
					{
						return Generator.BiomeEnum.Tundra;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.elevation > _lakeThreshold)
				{
					if(p.moisture > 0.5)
					{
						return Generator.BiomeEnum.Forest;
					}
					if(p.moisture > 0.2)
					{
						return Generator.BiomeEnum.Grassland;
					}
					if(p.moisture > 0.02)
					{
						return Generator.BiomeEnum.Plain;
					}
					return Generator.BiomeEnum.Desert;
				}
				if(p.moisture > 0.5)
				{
					return Generator.BiomeEnum.Jungle;
				}
				if(p.moisture > 0.2)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if(p.moisture > 0.02)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			// Reached only when the climate is none of Normal, Dry or Wet, and it applies the
			// Normal thresholds.
			if(p.ocean)
			{
				return Generator.BiomeEnum.Ocean;
			}
			if(p.water)
			{
				if(p.elevation < 0.1)
				{
					return Generator.BiomeEnum.Marsh;
				}
				if(p.elevation > 0.8)
				{
					return Generator.BiomeEnum.Ice;
				}
				return Generator.BiomeEnum.Lake;
			}
			if(p.elevation > 0.8)
			{
				if(p.moisture > 0.5)
				{
					return Generator.BiomeEnum.Mountain;
				}
				if(p.moisture > 0.33)
				{
					return Generator.BiomeEnum.Tundra;
				}
				return Generator.BiomeEnum.Plain;
			}
			if(p.elevation > 0.6)
			{
				if(p.moisture > 0.66)
				{
					return Generator.BiomeEnum.Tundra;
				}
				return Generator.BiomeEnum.Desert;
			}
			if(p.elevation > _lakeThreshold)
			{
				if(p.moisture > 0.64)
				{
					return Generator.BiomeEnum.Forest;
				}
				if(p.moisture > 0.32)
				{
					return Generator.BiomeEnum.Grassland;
				}
				if(p.moisture > 0.04)
				{
					return Generator.BiomeEnum.Plain;
				}
				return Generator.BiomeEnum.Desert;
			}
			if(p.moisture > 0.64)
			{
				return Generator.BiomeEnum.Jungle;
			}
			if(p.moisture > 0.32)
			{
				return Generator.BiomeEnum.Grassland;
			}
			if(p.moisture > 0.04)
			{
				return Generator.BiomeEnum.Plain;
			}
			return Generator.BiomeEnum.Desert;
		}

		/// <summary>
		/// Returns a new list of the corners that are neither ocean nor coast, leaving the input
		/// list unchanged.
		/// </summary>
		private List<Generator.Corner> LandCorners(List<Generator.Corner> corners)
		{
			List<Generator.Corner> locations = new List<Generator.Corner>();
			foreach(Generator.Corner q in corners)
			{
				if(!q.ocean && !q.coast)
				{
					locations.Add(q);
				}
			}
			return locations;
		}

		/// <summary>
		/// Walks rows y, then columns x, taking centers by a running index. This assumes centers is
		/// laid out row-major with at least width times height entries. For each center it stores
		/// the biome, index, coordinates and odd-row flag, and places it in centersCoord. With
		/// width 4, index 6 becomes x 2, y 1, isOdd true.
		/// </summary>
		private void AssignBiomesFromParams()
		{
			int counter = 0;
			for(int y = 0; y < this.height; y++)
			{
				for(int x = 0; x < this.width; x++)
				{
					Generator.Center curHex = centers[counter];
					
					curHex.biome = GetBiomeFromParams(curHex);
					curHex.hexIndex = counter;
					// Marks odd rows, where hex grids usually offset their cells.
					curHex.isOdd = ((y % 2) == 1);
					
					counter += 1;
					
					curHex.x = x;
					curHex.y = y;

					
					centersCoord [x, y] = curHex;
					
				}
			}
		}

		/// <summary>
		/// Same row-major pass as AssignBiomesFromParams, but classifies through GetBiome, so the
		/// climate comes from world.worldParam.
		/// </summary>
		private void AssignBiomes()
		{
			int counter = 0;
			for(int y = 0; y < this.height; y++)
			{
				for(int x = 0; x < this.width; x++)
				{
					Generator.Center curHex = centers[counter]; 

					curHex.biome = GetBiome(curHex);
					curHex.hexIndex = counter;
					curHex.isOdd = ((y % 2) == 1);

					counter += 1;

					curHex.x = x;
					curHex.y = y;

					centersCoord [x, y] = curHex;
				}
			}
		}

		/// <summary>
		/// Builds a bag holding each biome as many times as its percent value in localParam, so a
		/// uniform pick from the bag weights biomes by those values. For example, desert 10 and
		/// plain 30 make a 40-entry bag with one desert in four. Ocean centers are exempt and
		/// always stay Ocean. Elevation and moisture play no part in this pass.
		/// </summary>
		private void AssignRandomBiomesFromParams()
		{
			int counter = 0;
			int biomesCount = localParam.desertPercent + localParam.tundraPercent +
				localParam.mountainPercent + localParam.plainPercent +
				localParam.grassPercent + localParam.forestPercent +
				localParam.junglePercent + localParam.lakePercent + localParam.marshPercent;
			
			// The bag size is the sum of all nine percent fields, so the fields need not add up to
			// 100.
			var biomes = new Generator.BiomeEnum[biomesCount];
			int biomeIter = 0;
			
			// Fills the bag in a fixed biome order, one run after another, with biomeIter as the
			// shared write position.
			for (int i = 0; i < localParam.desertPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Desert;
				biomeIter++;
			} 

			for (int i = 0; i < localParam.tundraPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Tundra;
				biomeIter++;
			}

			for (int i = 0; i < localParam.mountainPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Mountain;
				biomeIter++;
			}

			for (int i = 0; i < localParam.plainPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Plain;
				biomeIter++;
			}

			for (int i = 0; i < localParam.grassPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Grassland;
				biomeIter++;
			}

			for (int i = 0; i < localParam.forestPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Forest;
				biomeIter++;
			}

			for (int i = 0; i < localParam.junglePercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Jungle;
				biomeIter++;
			}
			
			for (int i = 0; i < localParam.lakePercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Lake;
				biomeIter++;
			}

			for (int i = 0; i < localParam.marshPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Marsh;
				biomeIter++;
			}

			while (biomeIter < biomesCount)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Plain;
				biomeIter++;
			}

			for (int y = 0; y < this.height; y++)
			{
				for (int x = 0; x < this.width; x++)
				{
					Generator.Center curHex = centers[counter];
					if (curHex.ocean)
					{
						curHex.biome = Generator.BiomeEnum.Ocean;
					}
					else
					{
						// Each land center draws independently, so the actual mix only approaches
						// the bag's proportions on average. The draw consumes _random once per
						// land center, so the results depend on the generator's state before the
						// pass.
						var random = this._random.NextIntRange(0, biomesCount - 1); 
						curHex.biome = biomes[random];
					}
					
					curHex.hexIndex = counter;
					curHex.isOdd = ((y % 2) == 1);
					
					counter += 1;
					
					curHex.x = x;
					curHex.y = y;
					
					centersCoord [x, y] = curHex;
				}
			}
		}

		/// <summary>
		/// Same weighted random assignment as AssignRandomBiomesFromParams, but the percent values
		/// come from world.worldParam.
		/// </summary>
		private void AssignRandomBiomes()
		{
			int counter = 0;
			int biomesCount = world.worldParam.desertPercent + world.worldParam.tundraPercent + 
				              world.worldParam.mountainPercent + world.worldParam.plainPercent + 
				              world.worldParam.grassPercent + world.worldParam.forestPercent + 
				              world.worldParam.junglePercent + world.worldParam.lakePercent + world.worldParam.marshPercent;
			
			Generator.BiomeEnum[] biomes = new Generator.BiomeEnum[biomesCount];
			int biomeIter = 0;
			
			for (int i = 0; i < world.worldParam.desertPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Desert;
				biomeIter++;
			} 
			
			for (int i = 0; i < world.worldParam.tundraPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Tundra;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.mountainPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Mountain;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.plainPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Plain;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.grassPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Grassland;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.forestPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Forest;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.junglePercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Jungle;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.lakePercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Lake;
				biomeIter++;
			}
			
			for (int i = 0; i < world.worldParam.marshPercent; i++)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Marsh;
				biomeIter++;
			}
			
			while (biomeIter < biomesCount)
			{
				biomes[biomeIter] = Generator.BiomeEnum.Plain;
				biomeIter++;
			}
			
			for (int y = 0; y < this.height; y++)
			{
				for (int x = 0; x < this.width; x++)
				{
					Generator.Center curHex = centers[counter];
					if (curHex.ocean)
					{
						curHex.biome = Generator.BiomeEnum.Ocean;
					}
					else
					{
						int random = this._random.NextIntRange(0, biomesCount - 1); 
						curHex.biome = biomes[random];
					}
					
					curHex.hexIndex = counter;
					curHex.isOdd = ((y % 2) == 1);
					
					counter += 1;
					
					curHex.x = x;
					curHex.y = y;
					
					centersCoord [x, y] = curHex;
				}
			}
		}

        /// <summary>
        /// Sets each center's moisture to the mean of its corners' moisture. Any corner above 1.0
        /// is first clamped to 1.0 in place, because river corners can be seeded up to 3.0. For
        /// example, corners at 2.0, 0.5 and 0.0 clamp to 1.0 and give 0.5. A center with no corners
        /// divides zero by zero and gets NaN.
        /// </summary>
        private void AssignPolygonMoisture()
        {
            double totalMoisture;
            foreach (Generator.Center p in centers)
            {
                totalMoisture = 0.0;
                foreach (Generator.Corner q in p.corners)
                {
                    if (q.moisture > 1.0)
                    {
                        q.moisture = 1.0;
                    }
                    totalMoisture += q.moisture;
                }
                p.moisture = totalMoisture / p.corners.Count;
            }
        }

		/// <summary>
		/// Replaces each corner's moisture with its rank divided by count minus one after sorting
		/// ascending, which spreads values evenly from 0 to 1. For example, five corners get 0,
		/// 0.25, 0.5, 0.75 and 1. Tied values end up in whatever order the sort leaves them, and a
		/// single-corner list divides by zero.
		/// </summary>
		private void RedistributeMoisture(List<Generator.Corner> locations)
		{
			locations.Sort(new Comparison<Generator.Corner>(delegate (Generator.Corner c1, Generator.Corner c2)
			{
				return c1.moisture.CompareTo(c2.moisture);
			}));

            for (int i = 0; i < locations.Count; i++)
			{
				locations[i].moisture = (double)i / (locations.Count - 1);
			}
		}

		/// <summary>
		/// Spreads moisture outward from fresh water with a breadth-first queue, then forces ocean
		/// and coast corners to full moisture.
		/// </summary>
		private void AssignCornerMoisture()
		{
			Queue<Generator.Corner> q = new Queue<Generator.Corner>();

			foreach (Generator.Corner c in this.corners)
			{
				// Seeds only inland water or river corners. Every other corner starts dry, and the
				// ocean is not a source.
				if ((c.water || c.river > 0) && !c.ocean)
				{
					// A river count takes precedence over standing water, giving 0.2 per river
					// capped at 3.0. River 2 gives 0.4, river 20 or more gives 3.0, and a plain
					// lake corner gives 1.0.
					c.moisture = ((c.river > 0) ? Math.Min(3.0, (0.2 * c.river)) : 1.0);
					q.Enqueue(c);
				}
				else
				{
					c.moisture = 0.0;
				}
			}
			while (q.Count > 0)
			{
				Generator.Corner c;
				c = q.Dequeue();

				foreach (Generator.Corner cc in c.adjacent)
				{
					double newM;
					// Each step away from a source keeps 90 percent, so 1.0 becomes 0.9, then
					// 0.81. A neighbour is updated and requeued only when this value beats what it
					// already holds. Each update strictly raises a value that shrinks with
					// distance, which is why the queue eventually empties.
					newM = c.moisture * 0.9;
					if (newM > cc.moisture)
					{
						cc.moisture = newM;
						q.Enqueue(cc);
					}
				}
			}
			foreach (Generator.Corner c in this.corners)
			{
				// Ocean and coast corners may pick up spread moisture above, but all of them end
				// at exactly 1.0 here.
				if (c.ocean || c.coast)
				{
					c.moisture = 1.0;
				}
			}
		}

		/// <summary>
		/// Finds the edge in q.protrudes that has s as one of its endpoints, scanning in list order
		/// and returning the first match. It returns null when no such edge exists.
		/// </summary>
		private Generator.GraphEdge LookupEdgeFromCorner(Generator.Corner q, Generator.Corner s)
		{
			foreach (Generator.GraphEdge edge in q.protrudes)
			{
				if (edge.v0 == s || edge.v1 == s)
				{
					return edge;
				}
			}
			return null;
		}

		/// <summary>
		/// Makes size divided by two attempts to start a river at a random corner. Only non-ocean
		/// corners with elevation between _lakeThreshold and 0.9 inclusive start one. From there
		/// the river follows downslope links until it reaches a coast or a corner that is its own
		/// downslope. Paths that overlap add to the same counts, so shared stretches build higher
		/// river values.
		/// </summary>
		private void CreateRivers(int size)
		{
			for (int i = 0; i < size / 2; i++)
			{
				var random = this._random.NextIntRange(0, this.corners.Count - 2); 
				Generator.Corner q = this.corners[random];
				if ((!q.ocean) && (q.elevation >= _lakeThreshold) && (q.elevation <= 0.9))
				{
					while (!q.coast)
					{
						if (q == q.downslope)
						{
							// swamp!
							break;
						}

						// q is in the protrudes of e.
						Generator.GraphEdge e = this.LookupEdgeFromCorner(q, q.downslope);
						// Counts the step unless both ends are water, so a river crossing a lake
						// is not marked on edges lying wholly inside it. The edge and both of its
						// corners are incremented together.
						if (!e.v0.water || !e.v1.water)
						{
							e.river++;
							q.river++;
							q.downslope.river++;
						}
						q = q.downslope;
					}
				}
			}
		}

		/// <summary>
		/// Sets each corner's downslope to its lowest adjacent corner, or to itself when every
		/// neighbour is higher. Because the test is less-or-equal, ties go to the neighbour that
		/// comes later in q.adjacent, and an equally high neighbour replaces the corner itself.
		/// CreateRivers stops at a corner whose downslope is itself.
		/// </summary>
		private void CalculateDownslopes()
		{
			foreach (Generator.Corner q in this.corners)
			{
				Generator.Corner r;
				r = q;
				foreach (Generator.Corner s in q.adjacent)
				{
					if (s.elevation <= r.elevation)
					{
						r = s;
					}
				}
				q.downslope = r;
			}
		}

        /// <summary>
        /// Sets each center's elevation to the plain mean of its corners' elevations. Unlike
        /// moisture, no clamping is done, so it relies on corner values already being in range.
        /// </summary>
        private void AssignPolygonElevations()
        {
            double totalElevation;
            foreach (Generator.Center p in centers)
            {
                totalElevation = 0.0;
                foreach(Generator.Corner q in p.corners)
                {
                    totalElevation += q.elevation;
                }
                p.elevation = totalElevation / p.corners.Count;
            }
        }

		/// <summary>
		/// Reassigns elevations by rank so their spread follows a fixed curve, whatever the
		/// original values were. With rank fraction y from 0 to 1, the new elevation is sqrt(1.1)
		/// minus sqrt(1.1 times (1 minus y)), capped at 1.0. For example, y 0 gives 0, y 0.5 gives
		/// about 1.049 minus 0.742, so 0.307, and y 1 gives about 1.049, capped to 1.0. This pushes
		/// most corners toward low elevation, leaving few peaks. Only the top fraction of about 0.2
		/// percent reaches the cap.
		/// </summary>
		private void RedistributeElevations(List<Generator.Corner> locations)
		{
			double SCALE_FACTOR = 1.1;
			locations.Sort(new Comparison<Generator.Corner>(delegate (Generator.Corner c1, Generator.Corner c2)
				{
					return c1.elevation.CompareTo(c2.elevation);
				}));

            for (int i = 0; i < locations.Count; i++)
			{
                double y = (double)i / (locations.Count - 1);
                var x = Math.Sqrt(SCALE_FACTOR) - Math.Sqrt(SCALE_FACTOR * (1.0 - y));
				if (x > 1.0)
				{
					x = 1.0;
				}
				locations[i].elevation = x;
            }
		}
    }
}
