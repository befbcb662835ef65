/*
 * Builds the grid of drop cells at startup by cloning a reference cell, dimentions.x per row for
 * dimentions.y rows, and keeps the cells as a list of rows. Row 0 sits at the reference and later
 * rows rise along +y. SetUp returns every cell to empty, unlocked and clickable, and a gizmo
 * previews the layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tubing
{
    public class SpacesMatrixController : MonoBehaviour
    {
        [SerializeField] GameObject matrixSpaceReference;
        [SerializeField] Vector2 dimentions;
        [SerializeField] Vector2 separationDistance;
        float matrixSpaceSize;
        List<List<MatrixSpace>> matrixRows;

        public List<List<MatrixSpace>> _MatrixRows
        {
            get => matrixRows;
            set => matrixRows = value;
        }

        public Vector2 _Dimentions
        {
            get => dimentions;
            set => dimentions = value;
        }

        private void Awake()
        {
            // The cell width must be known before BuildMatrix runs, which uses it for both axes,
            // so cells are treated as square.
            matrixSpaceSize = matrixSpaceReference.transform.localScale.x * matrixSpaceReference.GetComponent<BoxCollider>().size.x;
            BuildMatrix();

        }
        public void BuildMatrix()
        {
            float refPosX = matrixSpaceReference.transform.position.x;
            float refPosY = matrixSpaceReference.transform.position.y;
            float refPosZ = matrixSpaceReference.transform.position.z;
            Vector3 currentPosition = new Vector3();
            List<MatrixSpace> rowList = new List<MatrixSpace>();
            matrixRows = new List<List<MatrixSpace>>();

            // With the reference at x = 0, width 2 and separation.x 0.5, the columns sit at 0, 2.5
            // and 5. After each row, x resets and y rises by the width plus separation.y.
            for (int i = 0; i < dimentions.y; ++i)
            {
                for (int j = 0; j < dimentions.x; ++j)
                {
                    currentPosition = new Vector3(refPosX, refPosY, refPosZ);
                    MatrixSpace t = Instantiate(matrixSpaceReference, currentPosition, Quaternion.identity).GetComponent<MatrixSpace>();
                    t.transform.SetParent(matrixSpaceReference.transform.parent);
                    rowList.Add(t);
                    refPosX += matrixSpaceSize + separationDistance.x;
                }
                matrixRows.Add(rowList);
                rowList = new List<MatrixSpace>();
                refPosX = matrixSpaceReference.transform.position.x;
                refPosY += matrixSpaceSize + separationDistance.y;
            }
            // The reference is switched off only after the loop, so the clones copy its active
            // state and stay enabled.
            matrixSpaceReference.SetActive(false);
        }
        public void SetUp()
        {
            for (int i = 0; i < _MatrixRows.Count; i++)
            {
                for (int j = 0; j < _MatrixRows[i].Count; j++)
                {
                    MatrixSpace currentMatrixSpace = _MatrixRows[i][j];
                    currentMatrixSpace.OnRemove();
                    currentMatrixSpace.Locked = false;
                    currentMatrixSpace._ColliderEnabled = true;
                }
            }
        }
        private void OnValidate()
        {
            // Truncates the dimensions to whole cells in the editor, so (3.7, 2.2) becomes (3, 2).
            dimentions = new Vector2((int)dimentions.x, (int)dimentions.y);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            DrawSpacesMatrix();
        }

        /// <summary>
        /// Draws from the reference's local position, pushed 20 units toward -z, and uses the
        /// collider's y size for the row step.
        /// </summary>
        private void DrawSpacesMatrix()
        {
            Transform trans = matrixSpaceReference.transform;
            BoxCollider col = matrixSpaceReference.GetComponent<BoxCollider>();
            Vector3 size = new Vector3(col.size.x * trans.localScale.x, col.size.y * trans.localScale.y, col.size.z * trans.localScale.z);
            float posX = matrixSpaceReference.transform.localPosition.x;
            float posY = matrixSpaceReference.transform.localPosition.y;
            float posZ = matrixSpaceReference.transform.localPosition.z - 20;

            for (int i = 0; i < dimentions.y; ++i)
            {
                for (int j = 0; j < dimentions.x; ++j)
                {
                    Gizmos.DrawWireCube(new Vector3(posX, posY, posZ), size);
                    posX += col.size.x * trans.localScale.x + separationDistance.x;
                }
                posX = trans.localPosition.x;
                posY += col.size.y * trans.localScale.y + separationDistance.y;
            }
        }
    }
}
