/*
 * Groups a track's spawn positions and chooses which one to spawn at from a progress fraction.
 */
using System;
using UnityEngine;
using GalvoNor;

using Random = UnityEngine.Random;

namespace Frantics.Bike
{
	[Serializable]
    public class TrackSpawnPoint
    {
        public SpawnPoint[] SpawnPositions = new SpawnPoint[0];
		/// <summary>
		/// Returns the largest position that is ≤ percentage, or the first entry if none qualifies.
		/// Example: {0.5, 0.1, 0.3} with 0.4 gives 0.3. An empty array throws.
		/// </summary>
		public double GetClosestBehind(double percentage)
		{
			double currentClosest = this.SpawnPositions[0].SpawnPosition;

			for(int i =0; i< this.SpawnPositions.Length; i++)
			{
				if(this.SpawnPositions[i].SpawnPosition <= percentage)
				{
					if(currentClosest > percentage || currentClosest <= this.SpawnPositions[i].SpawnPosition)
					{
						currentClosest = this.SpawnPositions[i].SpawnPosition;
					}
				}
			}

			return currentClosest;
		}
    }
}
