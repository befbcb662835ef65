/*
 * Reads a level layout from a texture. Each pixel whose hue in whole degrees matches a configured
 * value marks a start tube, second tube, winner path tube, obstacle or final tube at that pixel's
 * column and row. The getters scan lazily and cache each list through the out parameter. SetMap
 * only swaps the texture, so ClearData must follow it for the next reads to rescan.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tubing
{
    public class MapDataReader : MonoBehaviour
    {
        [SerializeField] Texture2D[] mapDataTextures;
		[SerializeField] Texture2D currentMap;

		[SerializeField] int startTubeHue;
        [SerializeField] int secondTubeHue;
        [SerializeField] int winnerTubePathHue;
        [SerializeField] int finalTubeHue;
        [SerializeField] int obstacleHue;

        List<Vector2> startTubesCoordinates;
        List<Vector2> secondTubesCoordinates;
        List<Vector2> winnerPathTubesCoordinates;
        List<Vector2> obstaclesCoordinates;
        List<Vector2> finalTubeCoordinates;
        public int _MapsCount => mapDataTextures.Length;

		/// <summary>
		/// Falls back to the first texture while none is selected, and returns null only when the
		/// array is empty.
		/// </summary>
		public Texture2D _CurrentMap
		{
			get
			{
				if (currentMap == null)
				{
                    if (mapDataTextures.Length == 0) return null;
					return mapDataTextures[0];
				}
				return currentMap;
			}
		}

		public List<Vector2> _StartTubesCoor
        {
            get
            {
                if (startTubesCoordinates == null)
                {
                    return FindPixelCoordinatesByHueValue(startTubeHue, out startTubesCoordinates);
                }
                return startTubesCoordinates;
            }
        }
        public List<Vector2> _SecondTubesCoor
        {
            get
            {
                if (secondTubesCoordinates == null)
                {
                    return FindPixelCoordinatesByHueValue(secondTubeHue, out secondTubesCoordinates);
                }
                return secondTubesCoordinates;
            }
        }
        public List<Vector2> _WinnerPathTubesCoor
        {
            get
            {
                if (winnerPathTubesCoordinates == null)
                {
                    return FindPixelCoordinatesByHueValue(winnerTubePathHue, out winnerPathTubesCoordinates);
                }
                return winnerPathTubesCoordinates;
            }
        }
        public List<Vector2> _ObstaclesCoor
        {
            get
            {
                if (obstaclesCoordinates == null)
                {
                    return FindPixelCoordinatesByHueValue(obstacleHue, out obstaclesCoordinates);
                }
                return obstaclesCoordinates;
            }
        }
        public Vector2 _FinalTubeCoor
        {
            get
            {
                if (finalTubeCoordinates == null)
                {
                    // Only the bottom and top rows (0 and height - 1) are scanned, row 0 first. At
                    // least one pixel there must carry finalTubeHue, or indexing [0] throws.
                    return FindPixelCoordinatesByHueValue(finalTubeHue, out finalTubeCoordinates, 0, _CurrentMap.height - 1)[0];
                }
                return finalTubeCoordinates[0];
            }
        }

        /// <summary>
        /// Converts each pixel's hue from Unity's 0..1 range to rounded degrees before comparing,
        /// so 0.5 becomes 180. Without rowIndexes every row is scanned; with them, only the listed
        /// rows in the given order.
        /// </summary>
        public List<Vector2> FindPixelCoordinatesByHueValue(int hueValue, out List<Vector2> coordinates, params int[] rowIndexes)
        {
            coordinates = new List<Vector2>();
            float currentHue, saturation, currentValue;
            bool anySI = rowIndexes.Length > 0;
            int x = _CurrentMap.width, y = _CurrentMap.height;
            if (anySI)
            {
                y = rowIndexes.Length; 
            }
            for (int i = 0; i < y; i++)
            {
                int currentIndex = anySI ? rowIndexes[i] : i;
                for (int j = 0; j < x; j++)
                {
                    Color.RGBToHSV(_CurrentMap.GetPixel(j, currentIndex), out currentHue, out saturation, out currentValue);
                    if (Mathf.Round(currentHue * 360f) == hueValue)
                    {
                        Vector2 currentCoordinates = new Vector2(j, currentIndex);
                        coordinates.Add(currentCoordinates);
                    }
                }
            }
            return coordinates;
        }

        public void SetMap(int mapIndex)
        {
            currentMap = mapDataTextures[mapIndex];
        }

		public void ClearData()
		{
			startTubesCoordinates = null;
			secondTubesCoordinates = null;
			winnerPathTubesCoordinates = null;
			obstaclesCoordinates = null;
			finalTubeCoordinates = null;
		}
	}
}
