/*
 * Builds one level of the tube grid from the map reader's coordinates. SetUp picks which final
 * strip holds the exit and spawns the exit piece and strip tiles. It then spawns the winning-path,
 * start and second tubes with openings taken from their neighbours, locks obstacle spaces, and
 * fills every remaining cell with random tubes. MixTubesInMatrix then scatters the movable tubes
 * over unlocked spaces and returns the tube grid indexed [y][x].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Tubing
{
    public class TubingGameBuilder : MonoBehaviour
    {
        #region Tuning Parameters
        [SerializeField] private SpacesMatrixController mainSpacesMatrix;
        [SerializeField] private SpacesMatrixController[] finalTubeSpacesMatrixes;
        [SerializeField] private TubingElementsFactory factory;
        private WaterManager water;
        private MapDataReader mapReader;

        /// <summary>
        /// Column of the exit opening in each final strip. A value equal to the main grid's width
        /// means that strip has no opening. The property setters below keep the two values in step.
        /// </summary>
        [SerializeField][Range(0,4)]private int upperMatrix;
        [SerializeField][Range(0,4)]private int lowerMatrix = 4;

        [SerializeField]private TubePlacementIntructions[] tubePlacementIntructions;


        #endregion
        #region Public Functions
        /// <summary>
        /// Runs the same build sequence as the three-argument overload, but uses mapReader as
        /// already cached without fetching it.
        /// </summary>
        public void SetUp(WaterManager waterManager, out List<List<MatrixSpace>> spaceMatrix, out List<MatrixObstacle> obstaclesInMatrix, int a)
        {
            water = waterManager;
            mapReader.ClearData();
            FindFinalTubePlacement();
            SpawnFinalTube();
            SpawnWinnerPathTubes();
            SpawnStartTubes();
            SpawnSecondTubes();
            obstaclesInMatrix = SpawnObstacles();
            List<Vector2> occupiedCoordinates = new List<Vector2>();
            occupiedCoordinates.Add(mapReader._FinalTubeCoor);
            occupiedCoordinates.AddRange(mapReader._WinnerPathTubesCoor);
            occupiedCoordinates.AddRange(mapReader._StartTubesCoor);
            occupiedCoordinates.AddRange(mapReader._SecondTubesCoor);
            occupiedCoordinates.AddRange(mapReader._ObstaclesCoor);
            SpawnFillingTubes(occupiedCoordinates);
            spaceMatrix = mainSpacesMatrix._MatrixRows;
        }
        #endregion

        #region Events
        #endregion
        #region Public Properties
        public MapDataReader _MapReader
        {
            get
            {
                return mapReader;
            }
        }
        /// <summary>
        /// Includes the exit piece and strip tiles, so a level reset reaches every active pooled
        /// tube.
        /// </summary>
        public List<GameObject> _AllTubes
        {
            get
            {
                return factory.GetAllActiveTubes(true);
            }
        }

        /// <summary>
        /// Assigning this while the lower column holds a real column (below the width) forces the
        /// upper one to the width. Assigning the width while the lower one is also the width pulls
        /// the lower one to width minus one. With width 5, setting lower to 5 and then upper to 2
        /// leaves upper 2 and lower 5.
        /// </summary>
        private int _UpperMatrix
        {
            get
            {
                return upperMatrix;
            }
            set
            {
                upperMatrix = value;
                if (lowerMatrix < mainSpacesMatrix._Dimentions.x)
                {
                    upperMatrix = (int)mainSpacesMatrix._Dimentions.x;
                }
                else if (upperMatrix == (int)mainSpacesMatrix._Dimentions.x && lowerMatrix == (int)mainSpacesMatrix._Dimentions.x)
                {
                    lowerMatrix = (int)mainSpacesMatrix._Dimentions.x - 1;
                }
            }
        }
        /// <summary>
        /// Mirror of _UpperMatrix. A real upper column forces this one to the width, and both at
        /// the width pulls the upper one to width minus one.
        /// </summary>
        private int _LowerMatrix
        {
            get
            {
                return lowerMatrix;
            }
            set
            {
                lowerMatrix = value;
                if (upperMatrix < mainSpacesMatrix._Dimentions.x)
                {
                    lowerMatrix = (int)mainSpacesMatrix._Dimentions.x;
                }
                else if (upperMatrix == (int)mainSpacesMatrix._Dimentions.x && lowerMatrix == (int)mainSpacesMatrix._Dimentions.x)
                {
                    upperMatrix = (int)mainSpacesMatrix._Dimentions.x - 1;
                }
            }
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// The order matters. Water must be assigned before start tubes subscribe to it, and
        /// FindFinalTubePlacement must run before the exit tiles and the boundary openings read the
        /// strip columns.
        /// </summary>
        public void SetUp(WaterManager waterManager, out List<List<MatrixSpace>> spaceMatrix, out List<MatrixObstacle> obstaclesInMatrix)
        {
            water = waterManager;
            if(mapReader == null)
            {
                mapReader = GetComponent<MapDataReader>();
            }

            mapReader.ClearData();
            FindFinalTubePlacement();
            SpawnFinalTube();
            SpawnWinnerPathTubes();
            SpawnStartTubes();
            SpawnSecondTubes();
            obstaclesInMatrix = SpawnObstacles();
            // Every cell listed here is skipped by SpawnFillingTubes, which fills all other cells
            // of the main grid.
            List<Vector2> occupiedCoordinates = new List<Vector2>();
            occupiedCoordinates.Add(mapReader._FinalTubeCoor);
            occupiedCoordinates.AddRange(mapReader._WinnerPathTubesCoor);
            occupiedCoordinates.AddRange(mapReader._StartTubesCoor);
            occupiedCoordinates.AddRange(mapReader._SecondTubesCoor);
            occupiedCoordinates.AddRange(mapReader._ObstaclesCoor);
            SpawnFillingTubes(occupiedCoordinates);
            spaceMatrix = mainSpacesMatrix._MatrixRows;
        }

        /// <summary>
        /// Each winning-path tube gets the piece whose openings match its neighbours and is moved
        /// onto its cell. These positions are provisional, because MixTubesInMatrix later drops the
        /// movable tubes into random unlocked spaces.
        /// </summary>
        private void SpawnWinnerPathTubes()
        {
            for(int i=0;i< mapReader._WinnerPathTubesCoor.Count; i++)
            {
                Vector2 coord = mapReader._WinnerPathTubesCoor[i];
                bool[] orifices;
                string[] placementNRot = FindTubePlacementInstructionMatch(coord, out orifices);
                Tube winnerTube = factory.SpawnTube(placementNRot);
                winnerTube._Orifices = orifices;
                winnerTube.transform.position = mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x].transform.position;
            }
        }
        /// <summary>
        /// Sets an opening flag for each orthogonal neighbour found among the winning-path tubes,
        /// the second tubes and the exit cell, plus start tubes when includeStartTubes is true.
        /// Cells that share neither row nor column with this cell, such as diagonals, add nothing.
        /// For example, cell (2,2) with path tubes at (2,3) and (1,2) gets flags 0 and 1, that is
        /// {true, true, false, false}.
        /// </summary>
        private string[] FindTubePlacementInstructionMatch(Vector2 coordinates, out bool[] orifices, bool? includeStartTubes=null)
        {
            string tubeInstructions = "";
            bool[] orificeTypes = new bool[4];
            bool _UpperMatrix_lt_maxX = _UpperMatrix < mainSpacesMatrix._Dimentions.x;
            for (int i=0;i< mapReader._WinnerPathTubesCoor.Count; i++)
            {
                Vector2 _wPathCoordinate = mapReader._WinnerPathTubesCoor[i];
                if (coordinates.x == _wPathCoordinate.x)
                {
                    if (coordinates.y + 1 == _wPathCoordinate.y)
                    {
                        orificeTypes[0] = true;
                    }
                    else if (coordinates.y - 1 == _wPathCoordinate.y)
                    {
                        orificeTypes[3] = true;
                    }
                }
                else if (coordinates.y == _wPathCoordinate.y)
                {
                    if (coordinates.x - 1 == _wPathCoordinate.x)
                    {
                        orificeTypes[1] = true;
                    }
                    else if (coordinates.x + 1 == _wPathCoordinate.x)
                    {
                        orificeTypes[2] = true;
                    }
                }
            }

            for (int i = 0; i < mapReader._SecondTubesCoor.Count; i++)
            {
                Vector2 _wPathCoordinate = mapReader._SecondTubesCoor[i];
                if (coordinates.x == _wPathCoordinate.x)
                {
                    if (coordinates.y + 1 == _wPathCoordinate.y)
                    {
                        orificeTypes[0] = true;
                    }
                    else if (coordinates.y - 1 == _wPathCoordinate.y)
                    {
                        orificeTypes[3] = true;
                    }
                }
                else if (coordinates.y == _wPathCoordinate.y)
                {
                    if (coordinates.x - 1 == _wPathCoordinate.x)
                    {
                        orificeTypes[1] = true;
                    }
                    else if (coordinates.x + 1 == _wPathCoordinate.x)
                    {
                        orificeTypes[2] = true;
                    }
                }
            }
            Vector2 _FinalTubeCoor = mapReader._FinalTubeCoor;
            if (coordinates.x == _FinalTubeCoor.x)
            {
                if (coordinates.y + 1 == _FinalTubeCoor.y)
                {
                    orificeTypes[0] = true;
                }
                else if (coordinates.y - 1 == _FinalTubeCoor.y)
                {
                    orificeTypes[3] = true;
                }
            }
            else if (coordinates.y == _FinalTubeCoor.y)
            {
                if (coordinates.x - 1 == _FinalTubeCoor.x)
                {
                    orificeTypes[1] = true;
                }
                else if (coordinates.x + 1 == _FinalTubeCoor.x)
                {
                    orificeTypes[2] = true;
                }
            }
            if (includeStartTubes != null && includeStartTubes.Value == true)
            {
                for (int i = 0; i < mapReader._StartTubesCoor.Count; i++)
                {
                    Vector2 _wPathCoordinate = mapReader._StartTubesCoor[i];
                    if (coordinates.x == _wPathCoordinate.x)
                    {
                        if (coordinates.y + 1 == _wPathCoordinate.y)
                        {
                            orificeTypes[0] = true;
                        }
                        else if (coordinates.y - 1 == _wPathCoordinate.y)
                        {
                            orificeTypes[3] = true;
                        }
                    }
                    else if (coordinates.y == _wPathCoordinate.y)
                    {
                        if (coordinates.x - 1 == _wPathCoordinate.x)
                        {
                            orificeTypes[1] = true;
                        }
                        else if (coordinates.x + 1 == _wPathCoordinate.x)
                        {
                            orificeTypes[2] = true;
                        }
                    }
                }
            }
            // A cell on the first or last row whose column equals the opening column gets an extra
            // opening toward the strip: flag 0 when the upper strip holds the opening, flag 3
            // otherwise. With width 5, upper 2 and five rows, cell (2,4) gains flag 0.
            if (coordinates.y == 0 || coordinates.y == mainSpacesMatrix._Dimentions.y - 1)
            {
                if (coordinates.x == (_UpperMatrix_lt_maxX?_UpperMatrix:_LowerMatrix))
                {
                    orificeTypes[_UpperMatrix_lt_maxX?0:3] = true;
                }
            }

            orifices = orificeTypes;
            // The first instruction whose flags equal the computed ones supplies the name. If none
            // match, the result is a straight piece: "I 1" when there is an x neighbour, "I 0"
            // otherwise. Splitting on the space gives the type and rotation, for example {"I",
            // "1"}.
            for (int i = 0; i < tubePlacementIntructions.Length; i++)
            {
                if (tubePlacementIntructions[i]._Instructions.SequenceEqual(orificeTypes))
                {
                    tubeInstructions = tubePlacementIntructions[i]._Name;
                    break;
                }
                else
                {
                    tubeInstructions = (orificeTypes[1] || orificeTypes[2])? "I 1":"I 0";
                }
            }
            return tubeInstructions.Split(" "[0]);
        }
        /// <summary>
        /// Only start tubes orthogonally next to a second tube are spawned. Each start tube's
        /// rotation index points it at that second tube: 0 when the start tube is at x-1, 2 at x+1,
        /// 1 at y-1 and 3 at y+1. The inner loop stops at the first match for each second tube.
        /// </summary>
        private void SpawnStartTubes()
        {
            int inititalRotIndex = 0;
            List<Vector2> startTubesCoors = mapReader._StartTubesCoor;
            List<Vector2> secondTubesCoors = mapReader._SecondTubesCoor;

            for (int i = 0; i < mapReader._SecondTubesCoor.Count;i++)
            {
                for (int j = 0; j < mapReader._StartTubesCoor.Count; j++)
                {
                    if (secondTubesCoors[i].y == startTubesCoors[j].y) //y==y
                    {
                        if (secondTubesCoors[i].x-1 == startTubesCoors[j].x) //x-1 == x
                        {
                            inititalRotIndex = 0;
                            SpawnStartTubes(j, inititalRotIndex);
                            break;
                        }
                        else if (secondTubesCoors[i].x + 1 == startTubesCoors[j].x) //x+1 == x
                        {
                            inititalRotIndex = 2;
                            SpawnStartTubes(j, inititalRotIndex);
                            break;
                        }
                    }
                    else if (secondTubesCoors[i].x == startTubesCoors[j].x)
                    {
                        if (secondTubesCoors[i].y - 1 == startTubesCoors[j].y)
                        {
                            inititalRotIndex = 1;
                            SpawnStartTubes(j, inititalRotIndex);
                            break;
                        }
                        if (secondTubesCoors[i].y + 1 == startTubesCoors[j].y)
                        {
                            inititalRotIndex = 3;
                            SpawnStartTubes(j, inititalRotIndex);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other pieces, start tubes are dropped straight into their space, given their
        /// grid coordinates and subscribed to the water manager, so water must already be set.
        /// </summary>
        private void SpawnStartTubes(int startTubeIndex, int rotIndex)
        {
            Vector2 coord = mapReader._StartTubesCoor[startTubeIndex];
            StartTube startTube = factory.SpawnStartTube(rotIndex);
            startTube.OnDrop(mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x].transform, mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x],"");
            startTube._CurrentCoordinates = coord;
            water.SubscribeStartTube(startTube);
        }
        /// <summary>
        /// Second tubes also count adjacent start tubes as openings, so their pieces connect to
        /// them.
        /// </summary>
        private void SpawnSecondTubes()
        {
            bool[] orificeTypes;
            for (int i = 0; i < mapReader._SecondTubesCoor.Count; i++)
            {
                Vector2 coord = mapReader._SecondTubesCoor[i];
                string[] placementNRot = FindTubePlacementInstructionMatch(coord, out orificeTypes, true);
                Tube winnerTube = factory.SpawnTube(placementNRot);
                winnerTube._Orifices = orificeTypes;
                winnerTube.transform.position = mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x].transform.position;
            }
            // The exit cell on the main grid also gets a connecting tube. Its flags include the
            // boundary opening toward the strip that holds the exit piece.
            string[] finalTubeInfo = FindTubePlacementInstructionMatch(mapReader._FinalTubeCoor, out orificeTypes);
            Tube finalTube = factory.SpawnTube(finalTubeInfo);
            finalTube._Orifices = orificeTypes;
            finalTube.transform.position = mainSpacesMatrix._MatrixRows[(int)mapReader._FinalTubeCoor.y][(int)mapReader._FinalTubeCoor.x].transform.position;
        }
        /// <summary>
        /// Each obstacle's space is locked. MixTubesInMatrix later gives locked spaces a hidden
        /// placeholder tube and unlocks them.
        /// </summary>
        private List<MatrixObstacle> SpawnObstacles()
        {
            List<MatrixObstacle> obstacles = new List<MatrixObstacle>();
            for (int i = 0; i < mapReader._ObstaclesCoor.Count; i++)
            {
                Vector2 coord = mapReader._ObstaclesCoor[i];
                MatrixObstacle obs = factory.SpawnObstacle();
                obstacles.Add(obs);
                obs.transform.position = mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x].transform.position;
                mainSpacesMatrix._MatrixRows[(int)coord.y][(int)coord.x].Locked = true;
            }

            return obstacles;
        }
        /// <summary>
        /// An exit not on row 0 opens in the upper strip at its column, and the lower strip gets
        /// the width as its no-opening marker. An exit on row 0 does the reverse. The width is
        /// written first, so the setters keep the real column assigned second. With width 5 and
        /// exit (3,4), the result is upper 3, lower 5.
        /// </summary>
        private void FindFinalTubePlacement()
        {
            if(mapReader._FinalTubeCoor.y != 0)
            {
                _LowerMatrix = (int)mainSpacesMatrix._Dimentions.x;
                _UpperMatrix = (int)mapReader._FinalTubeCoor.x;
            }
            else
            {
                _UpperMatrix = (int)mainSpacesMatrix._Dimentions.x;
                _LowerMatrix = (int)mapReader._FinalTubeCoor.x;
            }
        }
        /// <summary>
        /// The exit piece uses rotation 2 on row 0 and 0 otherwise, matching the strip tiles beside
        /// it: strip 0 takes tiles at rotation 0 and strip 1 at rotation 2. Each strip skips only
        /// its opening column, so when a strip is as wide as the grid and its column equals the
        /// width, every space gets a tile.
        /// </summary>
        private void SpawnFinalTube()
        {
            Vector2 tubeCoords = mapReader._FinalTubeCoor;
            Transform finalTube = factory.SpawnTube("Final", (int)tubeCoords.y == 0? 2 : 0).transform;
            finalTube.position = finalTubeSpacesMatrixes[((int)tubeCoords.y != 0) ? 0 : 1]._MatrixRows[0][(int)tubeCoords.x].transform.position;
            List<MatrixSpace> finalTubesAreaSpaces = finalTubeSpacesMatrixes[0]._MatrixRows[0];
            List<MatrixSpace> finalTubesAreaSpaces2 = finalTubeSpacesMatrixes[1]._MatrixRows[0];
            for (int i = 0; i < finalTubesAreaSpaces.Count; i++)
            {
                if (i != _UpperMatrix)
                {
                    Transform fSpace = factory.SpawnTube("F Tile", 0).transform;
                    fSpace.position = finalTubesAreaSpaces[i].transform.position;
                }
            }
            for (int i = 0; i < finalTubesAreaSpaces2.Count; i++)
            {
                if (i != _LowerMatrix)
                {
                    Transform fSpace = factory.SpawnTube("F Tile", 2).transform;
                    fSpace.position = finalTubesAreaSpaces2[i].transform.position;
                }
            }
        }
        /// <summary>
        /// Spawns one random tube per free cell, then places the tubes on the free cells in random
        /// order. With a 5 by 5 grid and 10 occupied cells, 15 tubes are made. The count relies on
        /// each occupied coordinate lying on the grid and appearing once.
        /// </summary>
        private void SpawnFillingTubes(List<Vector2> occupiedCoordinates)
        {
            int spacesAvailable = (int)(mainSpacesMatrix._Dimentions.x * mainSpacesMatrix._Dimentions.y) - occupiedCoordinates.Count;
            List<Tube> _unoccupiedTubes = new List<Tube>();
            for (int amountToSpawn = 0; amountToSpawn < spacesAvailable; amountToSpawn++)
            {
                // Random.Range with int arguments excludes the maximum, so every instruction index
                // can be drawn.
                int tubeIndex = UnityEngine.Random.Range(0, tubePlacementIntructions.Length);
                Tube tube = factory.SpawnTube(tubePlacementIntructions[tubeIndex]._Name.Split(" "[0]));
                tube._Orifices = tubePlacementIntructions[tubeIndex]._Instructions;
                _unoccupiedTubes.Add(tube);
            }
            for (int y = 0; y < mainSpacesMatrix._MatrixRows.Count; y++)
            {
                for (int x = 0; x < mainSpacesMatrix._MatrixRows[y].Count; x++)
                {
                    Vector2 spaceCoordinate = new Vector2(x, y);
                    if (!occupiedCoordinates.Contains(spaceCoordinate))
                    {
                        int randomIndex = UnityEngine.Random.Range(0, _unoccupiedTubes.Count);
                        _unoccupiedTubes[randomIndex].transform.position = mainSpacesMatrix._MatrixRows[y][x].transform.position;
                        _unoccupiedTubes.RemoveAt(randomIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Takes every active movable tube (stock ids "F Tile", "Final" and "Start" are left out)
        /// and drops a random one into each unlocked space, row by row. A locked space instead gets
        /// a new tube parked 1000 units up; its collider is disabled and its lock cleared, so the
        /// tube grid still has an entry there. Once the tubes run out, an unlocked space gets no
        /// entry and that row comes out shorter.
        /// </summary>
        public List<List<Tube>> MixTubesInMatrix(out List<List<Tube>> tubeMatrix)
        {
            tubeMatrix = new List<List<Tube>>();
            List<GameObject> availableTubes = factory.GetAllActiveTubes(false);
            for (int y = 0; y < mainSpacesMatrix._MatrixRows.Count; y++)
            {
                tubeMatrix.Add(new List<Tube>());
                for (int x = 0; x < mainSpacesMatrix._MatrixRows[y].Count; x++)
                {
                    MatrixSpace space = mainSpacesMatrix._MatrixRows[y][x];
                    if (!space.Locked && availableTubes.Count > 0)
                    {
                        int randomMinigameTubeIndex = UnityEngine.Random.Range(0, availableTubes.Count);
                        Tube minigameDraggableTube = availableTubes[randomMinigameTubeIndex].GetComponent<Tube>();
                        minigameDraggableTube.gameObject.SetActive(true);
                        minigameDraggableTube.OnDrop(space.transform, space,"");
                        tubeMatrix[y].Add(minigameDraggableTube);
                        availableTubes.RemoveAt(randomMinigameTubeIndex);
                    }
                    else if (space.Locked)
                    {
                        Tube lockedSpaceTube = factory.SpawnTube();
                        lockedSpaceTube.transform.localPosition = Vector3.up * 1000;
                        tubeMatrix[y].Add(lockedSpaceTube);
                        space.GetComponent<Collider>().enabled = false;
                        space.Locked = false;
                    }
                }
            }

            return tubeMatrix;
        }
        /// <summary>
        /// Resets the main grid and both strips. The game manager calls this before rebuilding a
        /// level, and SetUp then returns the same grid rows.
        /// </summary>
        public void SetUpMatrixes(out List<List<MatrixSpace>> spaceMatrix)
        {
            mainSpacesMatrix.SetUp();
            spaceMatrix = mainSpacesMatrix._MatrixRows;
            for (int i = 0; i < finalTubeSpacesMatrixes.Length; i++)
            {
                finalTubeSpacesMatrixes[i].SetUp();
            }
        }

        /// <summary>
        /// In the editor, passes only an inspector value that changed through its property setter,
        /// so the clamping rules apply to the edited field. The last values are kept to tell which
        /// one changed. The setters read mainSpacesMatrix, so it must be assigned.
        /// </summary>
        private void OnValidate()
        {
            if (upperMatrix != _LastUpperMatrix)
            {
                _UpperMatrix = upperMatrix;
            }
            if(lowerMatrix != _LastLowerMatrix)
            {
                _LowerMatrix = lowerMatrix;
            }
            _LastUpperMatrix = upperMatrix;
            _LastLowerMatrix = lowerMatrix;
        }
        private int _LastUpperMatrix { get; set; }
        private int _LastLowerMatrix { get; set; }
        #endregion
    }
}
