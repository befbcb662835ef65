using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Attributes;

namespace UrbanKeeper
{
    public class Build : MonoBehaviour // Esta clase posee la capacidad de instanciar el prefab de las ventanas
    {
        [Title("Information")]
        [Subtitle("Builds")]
        [SerializeField] List<Combination> combinations;
        [SerializeField] [Indent(1)] private int limit;
        // Transform components:
        private Transform _Transform;
        /// <summary>
        /// This property hides Component.transform and returns the Transform cached in Awake, so it
        /// is null until Awake has run.
        /// </summary>
        public Transform transform 
        { 
            get { return this._Transform; } 
            set { this._Transform = value; } 
        }

        /// <summary>
        /// In the editor, every combination takes the limit set on the build.
        /// </summary>
        void OnValidate()
        {
            for(int i = 0; i < combinations.Count; i ++)
            {
                combinations[i].Plimit = limit;
            }
        }

        void Awake() // Obtenemos los componentes Transform del elemento de escena
        {
            this.transform = GetComponent<Transform>();
        }
        int window = -1;
        public GameObject GetWindow(int stage) // Genera una ventana aleatoria según la etapa y la combinación de ventanas que correspondan
        {
            // Stages above limit are treated as limit, so the combination covering limit keeps
            // being used for higher stages.
            if(stage > this.limit)
                stage = this.limit;
            for(int i = 0; i < combinations.Count; i ++)
            {
                // The first combination whose range [Pmin, Pmax] contains the stage is the one
                // used. If no range contains the stage, null is returned.
                if(stage >= combinations[i].Pmin && stage <= combinations[i].Pmax)
                {
                    int resultWindow = UnityEngine.Random.Range(0, combinations[i].Pwindows.childCount);
                    // The window returned last time is not picked again right away, unless the
                    // combination has only one child window.
                    while(resultWindow == window && combinations[i].Pwindows.childCount > 1)
                        resultWindow = UnityEngine.Random.Range(0, combinations[i].Pwindows.childCount);
                    window = resultWindow;
                    return combinations[i].Pwindows.GetChild(resultWindow).gameObject;
                }
            }
            return null;
        }

        public void MoveHorizontalBuild(int stage, float Δx, float limit) // Desplaza el prefab del modelo del edificio
        {
            // Moving the building resets the memory of the last window, so the first window after
            // a move may repeat.
            window = -1;
            StartCoroutine(MoveHorizontalBuildCoroutine(stage, Δx, limit));
        }
        IEnumerator MoveHorizontalBuildCoroutine(int stage, float Δx, float limit) // Desplaza el prefab del modelo del edificio
        {
            Vector3 initialLocalPosition = this.transform.localPosition;
            Vector3 finalLocalPosition = new Vector3(this.transform.localPosition.x - Δx, this.transform.localPosition.y, this.transform.localPosition.z);
            
            // The visible set of windows is swapped only when the move ends exactly at x == 0,
            // which is the position where the stage layout is shown.
            if(finalLocalPosition.x == 0)// Genera y activa el tipo de edificio que se muestra para esa etapa en concreto
            {
                if(stage > this.limit)
                    stage = this.limit;
                for(int i = 0; i < combinations.Count; i ++)
                {
                    combinations[i].Pwindows.gameObject.SetActive((stage >= combinations[i].Pmin && stage <= combinations[i].Pmax)? true : false);
                }
            }

            for(float timeNow = Time.time, animationTime = timeNow + 5; Time.time <= animationTime; ) // Desplaza el prefab del modelo del edificio de forma horizontal a la izquierda por 5 segundos
            {
                // This interpolates linearly over 5 seconds. For example, at 2.5 seconds with Δx =
                // 10 the building has moved 5 units left.
                this.transform.localPosition = initialLocalPosition + (finalLocalPosition - initialLocalPosition) * (Time.time - timeNow) / 5;
                yield return null;
            }

            this.transform.localPosition = finalLocalPosition;
            // Once the building passes limit on the left, it wraps to Δx - limit. For example,
            // with Δx = 20 and limit = -20 it wraps to 40.
            if(this.transform.localPosition.x <= limit)
            {
                this.transform.localPosition = new Vector3(Δx - limit, this.transform.localPosition.y, this.transform.localPosition.z); // Retorna el elemento al inicio del loop
            }
        }
    }
    [System.Serializable]
    public class Combination
    {
        [SerializeField] private int min = 1;
        [SerializeField] private int max = 15;
        [SerializeField] private int limit = 15;
        [SerializeField] private Transform windows;
        public int Pmin
        {
            get { return this.min; }
        }
        public int Pmax
        {
            get { return this.max; }
        }
        public int Plimit
        {
            get { return this.limit; }
            set { this.limit = value; }
        }
        public Transform Pwindows
        {
            get { return this.windows; }
        }
    }
}
