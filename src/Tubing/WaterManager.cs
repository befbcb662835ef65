/*
 * Runs the water flow of the tube puzzle over a grid indexed [y][x]. A start tube's event calls
 * StartFlow, which sends water into the neighbour it faces. Each Water that finishes moving calls
 * ContinueFlow, which branches into every locked, non-empty neighbour whose facing orifice
 * matches, so flows spread one tube at a time, and a tube counts as filled once its collider is
 * disabled. Losing is raised when a flow dead-ends away from finalTubeCoordinates, and winning
 * when the final tube is reached and nothing flows on. SetUp must run before a flow starts, and
 * Clear undoes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tubing
{
    public class WaterManager : MonoBehaviour
    {
        private const float FILL_DURATION_QUICK = 0.1f;
        private const float FILL_DURATION_NORMAL = 2f;

        [SerializeField] private GameObject water;
        [SerializeField] private TubingElementsFactory factory;
        [SerializeField] private float fillDuration = 3f;

        private List<StartTube> startTubes;
        private List<List<Tube>> tubesMatrix;
        private List<List<MatrixSpace>> spacesMatrix;
        private List<Water> waterFlows;
        private bool finalTubeArrived = false;

        public Vector2 finalTubeCoordinates;
        public Action OnStartFlowing;
        public Action OnWinning;
        public Action OnLosing;

        public void SetUp(List<List<Tube>> tubesMatrix, List<List<MatrixSpace>> spacesMatrix, Vector2 finalTubeCoordinates)
        {
            finalTubeArrived = false;
            waterFlows = new List<Water>();
            // SetUp always restarts at the normal 2 s per tube, overriding the serialized value; a
            // start tube's press timeout later drops it to 0.1 s.
            fillDuration = FILL_DURATION_NORMAL;
            this.tubesMatrix = tubesMatrix;
            this.spacesMatrix = spacesMatrix;
            this.finalTubeCoordinates = finalTubeCoordinates;
        }

        public void SubscribeStartTube(StartTube startTube)
        {
            if(startTubes == null)
            {
                startTubes = new List<StartTube>();
            }
            startTube.OnStartingWaterFlow += StartFlow;
            // Because fillDuration is shared, the speed-up applies to every segment started
            // afterwards.
            startTube.OnPressedTimeout += delegate { fillDuration = FILL_DURATION_QUICK; };
            startTubes.Add(startTube);
        }

        public void StartFlow(StartTube startTube)
        {
            OnStartFlowing?.Invoke();
            bool startsSuccessfully;
            startsSuccessfully = true;
            FModHandler.Play("event:/MiniGameSewers/Water");
            FModHandler.Play("event:/MiniGameSewers/OpenWater");
            // Rotation 0, 1, 2 or 3 points the start tube at x+1, y+1, x-1 or y-1 respectively.
            Vector2 startFlowCoordinates = FindStartFlowDirection(startTube._CurrentCoordinates, startTube._CurrentRotationIndex);
            // The lookup runs before the bounds check below, so a -1 coordinate yields no space
            // here and the loss branch handles it.
            MatrixSpace nextTubeSpace = (startFlowCoordinates.x >= 0 && startFlowCoordinates.y >= 0) ? spacesMatrix[(int)startFlowCoordinates.y][(int)startFlowCoordinates.x] : default;
            Water startWater;
            // The water is spawned before any check, so it exists even when the start fails and
            // OnLosing is raised.
            startWater = SpawnWater(startTube.transform);
            startWater.OnEndingMovement += ContinueFlow;
            startWater._StartPointCoordinates = startTube._CurrentCoordinates;
            startWater._EndPointCoordinates = startFlowCoordinates;
            startWater._InIndex = GetInOutIndex(startWater._EndPointCoordinates - startWater._StartPointCoordinates, true);

            if (startFlowCoordinates.x >= 0 && startFlowCoordinates.y >= 0)
            {
                if (nextTubeSpace.Locked && !nextTubeSpace.Empty)
                {
                    if (CanFlowStart(startTube, startFlowCoordinates))
                    {
                        Tube nextTube;
                        nextTube = tubesMatrix[(int)startFlowCoordinates.y][(int)startFlowCoordinates.x];
                        // Disabling both colliders marks the target as filled, which ContinueFlow
                        // reads to detect tubes surrounded by water.
                        nextTube._ColliderEnabled = false;
                        nextTubeSpace._ColliderEnabled = false;
                        startWater.Flow(nextTube.transform, fillDuration);
                    }
                    else
                    {
                        startsSuccessfully = false;
                    }
                }
                else
                {
                    startsSuccessfully = false;
                }
            }
            else
            {
                startsSuccessfully = false;
            }

            if (!startsSuccessfully)
            {
                OnLosing?.Invoke();
            }
        }

        private void ContinueFlow(Water endedFlow)
        {
            TubingGameManager.instance.TubeFilled();
            // CancelInvoke with no name cancels every pending Invoke on this manager, including a
            // delayed Parabienes or Paramales scheduled by an earlier segment.
            CancelInvoke();
            Water newFlow;
            newFlow = null;
            Tube currentTube = null;
            Vector2 flowPosition;
            flowPosition = new Vector2();
            Vector2 currentCoordinates;
            currentCoordinates = endedFlow._EndPointCoordinates;
            Queue<Vector2> flowDirections;
            flowDirections = FindFlowDirections(currentCoordinates, tubesMatrix[(int)currentCoordinates.y][(int)currentCoordinates.x]._Orifices);
            int notFlowCount;
            notFlowCount = 0;
            int count;
            count = flowDirections.Count;
            List<Vector2> flowDirectionsList;
            flowDirectionsList = flowDirections.ToList();
            int totalSurroundingTubesNoWater;
            totalSurroundingTubesNoWater = 0;
            bool createsNewFlows;
            createsNewFlows = true;
            Vector2 specificFlowPosition;
            specificFlowPosition = new Vector2();
            for (int i = 0; i < flowDirectionsList.Count; i++)
            {
                specificFlowPosition = flowDirectionsList[i];
                // Neighbours outside the grid are not counted, so a tube with an orifice facing
                // the edge is never treated as surrounded.
                if (specificFlowPosition.x >= 0 && specificFlowPosition.y >= 0 && !tubesMatrix[(int)specificFlowPosition.y][(int)specificFlowPosition.x]._ColliderEnabled)
                {
                    totalSurroundingTubesNoWater += 1;
                }
            }

            // When every outlet leads into an already filled tube, no new water is moved and the
            // round is settled after fillDuration + 0.75 s: a win if the final tube was reached,
            // otherwise a loss.
            if (totalSurroundingTubesNoWater >= flowDirectionsList.Count)
            {

                createsNewFlows = false;
                Debug.Log($"Tube at {specificFlowPosition} is surrounded by water");
                if (finalTubeArrived)
                {
                    Invoke("Parabienes", fillDuration + 0.75f);
                }
                else
                {
                    Invoke("Paramales", fillDuration + 0.75f);
                }
            }
            for (int i = 0; i < count; i++)
            {
                flowPosition = flowDirections.Dequeue();
                if (flowPosition.x >= 0 && flowPosition.y >= 0)
                {
                    MatrixSpace nextTubeSpace;
                    nextTubeSpace = spacesMatrix[(int)flowPosition.y][(int)flowPosition.x];
                    currentTube = tubesMatrix[(int)flowPosition.y][(int)flowPosition.x];
                    if (nextTubeSpace.Locked && !nextTubeSpace.Empty)
                    {
                        if (CanFlow(currentCoordinates, flowPosition, endedFlow._InIndex))
                        {
                            newFlow = SpawnWater(tubesMatrix[(int)currentCoordinates.y][(int)currentCoordinates.x].transform);
                            newFlow.OnEndingMovement += ContinueFlow;
                            newFlow._StartPointCoordinates = currentCoordinates;
                            newFlow._EndPointCoordinates = flowPosition;
                            newFlow._InIndex = GetInOutIndex(newFlow._EndPointCoordinates - newFlow._StartPointCoordinates, true);
                            currentTube._ColliderEnabled = false;
                            nextTubeSpace._ColliderEnabled = false;
                            // With createsNewFlows false, the segment is still spawned and marks
                            // the tube filled, but it is not moved, so it never reports back.
                            if (createsNewFlows)
                            {
                                newFlow.Flow(currentTube.transform, fillDuration);
                            }
                        }
                        else
                        {
                            notFlowCount++;
                        }
                    }
                    else
                    {
                        notFlowCount++;
                    }
                }
                else
                {
                    notFlowCount++;
                }
            }

            // Loss condition verification
            if (notFlowCount > 1)
            {
                // The inlet leading back to the previous tube always fails CanFlow and counts
                // once, so more than one failure means another outlet is blocked. A straight tube
                // with an open outlet gives 1 and continues, while a T with one blocked arm gives
                // 2.
                if (currentCoordinates != finalTubeCoordinates)
                {
                    OnLosing?.Invoke();
                }
                else
                {
                    // Reaching the final tube cancels the delayed loss and stops the running-water
                    // sound.
                    finalTubeArrived = true;
                    CancelInvoke("Paramales");
                    FModHandler.Stop("event:/MiniGameSewers/Water");
                }
            }

            // Win condition verification
            if (notFlowCount >= count && finalTubeArrived && !TubingGameManager._GameEnded)
            {
                // Immediate win: no outlet of this tube flowed, the final tube has been reached
                // and the game has not already ended.
                OnWinning?.Invoke();
            }
        }

        /// <summary>
        /// Parabienes and Paramales are called only by name through Invoke and CancelInvoke, so
        /// renaming them breaks those strings.
        /// </summary>
        private void Parabienes()
        {
            OnWinning?.Invoke();
        }

        private void Paramales()
        {
            OnLosing?.Invoke();
        }

        //Water flow methods
        private Vector2 FindStartFlowDirection(Vector2 coordinates, int rotIndex)
        {
            // Width comes from the first row and height from the row count, and unlisted rotations
            // leave (0, 0). A start at y = 0 with rotation 3 gives (x, -1).
            Vector2 flowDirection;
            flowDirection = new Vector2();
            float retVal = 0;

            switch (rotIndex)
            {
                case 0:
                    retVal = coordinates.x + 1;
                    flowDirection = new Vector2((retVal >= 0 && retVal < spacesMatrix[0].Count) ? retVal : -1, coordinates.y);
                    break;
                case 1:
                    retVal = coordinates.y + 1;
                    flowDirection = new Vector2(coordinates.x, (retVal >= 0 && retVal < spacesMatrix.Count) ? retVal : -1);
                    break;
                case 2:
                    retVal = coordinates.x - 1;
                    flowDirection = new Vector2((retVal >= 0 && retVal < spacesMatrix[0].Count) ? retVal : -1, coordinates.y);
                    break;
                case 3:
                    retVal = coordinates.y - 1;
                    flowDirection = new Vector2(coordinates.x, (retVal >= 0 && retVal < spacesMatrix.Count) ? retVal : -1);
                    break;
            }
            return flowDirection;
        }

        private Queue<Vector2> FindFlowDirections(Vector2 coordinates, bool[] orifices)
        {
            // Orifice 0 leads to y+1, 1 to x-1, 2 to x+1 and 3 to y-1. A neighbour outside the
            // grid gets -1 on that axis, so orifice 2 at x = 4 in a 5-wide grid gives (-1, y).
            Queue<Vector2> singleDimensionTubes = new Queue<Vector2>();
            Vector2 singleDimensionTubesElement;
            singleDimensionTubesElement = new Vector2();
            for (int i = 0; i < orifices.Length; i++)
            {
                if (orifices[i])
                {
                    float retVal = 0;
                    switch (i)
                    {
                        case 0:
                            retVal = coordinates.y + 1;
                            singleDimensionTubesElement = new Vector2(coordinates.x, (retVal >= 0 && retVal < spacesMatrix.Count) ? retVal : -1);
                            break;
                        case 1:
                            retVal = coordinates.x - 1;
                            singleDimensionTubesElement = new Vector2((retVal >= 0 && retVal < spacesMatrix[0].Count) ? retVal : -1, coordinates.y);
                            break;
                        case 2:
                            retVal = coordinates.x + 1;
                            singleDimensionTubesElement = new Vector2((retVal >= 0 && retVal < spacesMatrix[0].Count) ? retVal : -1, coordinates.y);
                            break;
                        case 3:
                            retVal = coordinates.y - 1;
                            singleDimensionTubesElement = new Vector2(coordinates.x, (retVal >= 0 && retVal < spacesMatrix.Count) ? retVal : -1);
                            break;
                    }
                    singleDimensionTubes.Enqueue(singleDimensionTubesElement);
                }
            }

            return singleDimensionTubes;
        }

        /// <summary>
        /// Flow can start only if the receiving tube has the orifice facing back at the start tube:
        /// rotation 0 needs orifice 1, 1 needs 3, 2 needs 2 and 3 needs 0.
        /// </summary>
        private bool CanFlowStart(StartTube startTube, Vector2 flowDirection)
        {
            bool hasMatch;
            hasMatch = false;
            int orificeMatchIndex;
            orificeMatchIndex = GetOrificeMatchIndex(startTube._CurrentRotationIndex);
            bool[] orifices;
            orifices = tubesMatrix[(int)flowDirection.y][(int)flowDirection.x]._Orifices;
            for (int i = 0; i < orifices.Length; i++)
            {
                if (orifices[i] && orificeMatchIndex == i)
                {
                    hasMatch = true;
                }
            }
            return hasMatch;
        }

        /// <summary>
        /// Blocks only the flow straight back into the tube the water came from. Water arriving
        /// upward stores in-index 0, and going back down asks for receiving orifice 0, which equals
        /// it; any other direction checks the neighbour's facing orifice.
        /// </summary>
        private bool CanFlow(Vector2 flowStartPos, Vector2 flowEndPos, int endedFlowInIndex)
        {
            bool canFlow = false;

            Vector2 posDiff;
            posDiff = flowEndPos - flowStartPos;

            int receivingOrificeIndex;
            receivingOrificeIndex = GetInOutIndex(posDiff, false);

            //If the flow won't start in the same spot it last flowed
            if (receivingOrificeIndex != endedFlowInIndex)
            {
                canFlow = tubesMatrix[(int)flowEndPos.y][(int)flowEndPos.x]._Orifices[receivingOrificeIndex];
            }

            return canFlow;
        }

        private int GetOrificeMatchIndex(int orificeIndex)
        {
            int orificeMatchIndex;
            orificeMatchIndex = 0;

            switch (orificeIndex)
            {
                case 0:
                    orificeMatchIndex = 1;
                    break;
                case 1:
                    orificeMatchIndex = 3;
                    break;
                case 2:
                    orificeMatchIndex = 2;
                    break;
                case 3:
                    orificeMatchIndex = 0;
                    break;
            }

            return orificeMatchIndex;
        }

        /// <summary>
        /// With getInIndex true it returns the sending-side orifice (up 0, left 1, right 2, down
        /// 3), and with false the opposite, receiving side. Vertical movement is checked before
        /// horizontal, and a zero difference gives 0.
        /// </summary>
        private int GetInOutIndex(Vector2 flowPosDiff, bool getInIndex)
        {
            int orificeMatchIndex;
            orificeMatchIndex = 0;

            //Vertical flows
            if (flowPosDiff.y > 0)
            {
                orificeMatchIndex = getInIndex ? 0 : 3;
            }
            else if (flowPosDiff.y < 0)
            {
                orificeMatchIndex = getInIndex ? 3 : 0;
            }
            //Horizontal flows
            else if (flowPosDiff.x > 0)
            {
                orificeMatchIndex = getInIndex ? 2 : 1;
            }
            else if (flowPosDiff.x < 0)
            {
                orificeMatchIndex = getInIndex ? 1 : 2;
            }

            return orificeMatchIndex;
        }

        //Water spawn methods
        private Water SpawnWater(Transform position)
        {
            // Every spawned segment is tracked so Clear can deactivate it.
            Water retObj;
            retObj = factory.SpawnWater(position);
            waterFlows.Add(retObj);
            return retObj;
        }

        public void Clear()
        {
            //Unsubscribing to events
            if(startTubes != null && startTubes.Count > 0)
            {
                for (int i = 0; i < startTubes.Count; i++)
                {
                    startTubes[i].OnStartingWaterFlow -= StartFlow;
                }
            }

            if(waterFlows != null)
            {
                for (int i = 0; i < waterFlows.Count; i++)
                {
                    Water w;
                    w = waterFlows[i];
                    // Each water is detached and hidden, and its handler removed, so a later end
                    // of movement no longer reaches ContinueFlow.
                    w.transform.SetParent(null);
                    w.gameObject.SetActive(false);
                    waterFlows[i].OnEndingMovement -= ContinueFlow;
                }
            }

            finalTubeArrived = false;
            waterFlows = new List<Water>();
            startTubes = new List<StartTube>();
            // The matrices are dropped, so SetUp must run again before the next StartFlow.
            tubesMatrix = null;
            spacesMatrix = null;
            finalTubeCoordinates = default;
        }
    }
}
