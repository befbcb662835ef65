/*
 * Runs a wave-based fight minigame on top of the overworld. StartGame resets the fight state,
 * hides the map and starts a coroutine that swaps UI and camera, plays an optional transition,
 * spawns the first wave and shows the tutorial. SpawnWave records each new devourer in a
 * per-figure dictionary through RegisterDevourer, and UnregisterDevourer counts what remains: when
 * the count reaches zero it either schedules the next wave or starts Win. Win and LoseSequence
 * pause the game and show a tally. EndGameSequence then runs EndFight, which clears the devourers,
 * saves in the web configuration, and calls EndGame, which restores the overworld and raises the
 * won, lost and finished callbacks. The fields currentWave, won and the win and lose coroutine
 * handles carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DevourerFight;
using Cinemachine;
using City;
using TMPro;
using Attributes;

namespace DevourerFight
{
	/// <summary>
	/// RequireComponent guarantees that a Spawner sits on the same object, so the GetComponent call
	/// in Awake has something to return.
	/// </summary>
	[RequireComponent(typeof(Spawner))]
	public class DFGameManager : MonoBehaviourSingleton<DFGameManager>
	{
		[SerializeField]
		private AnimationCurve progressionCurve;

		public bool loseCoins;

		[Title("Spawn")]
		[SerializeField]
		private int maxWaveCount;
		[SerializeField]
		private int enemiesPerRound;
		/// <summary>
		/// OnValidate keeps radius at 0.1 or more. SpawnWave draws a number between radius and
		/// thickness and subtracts 12.5 from it to scale each spawn offset.
		/// </summary>
		[HideInInspector]
		public float radius;
		[HideInInspector]
		public float thickness;


		/// <summary>
		/// Counts the waves already spawned. SpawnWave raises it after spawning, so during the
		/// first wave it is 1. UnregisterDevourer compares it with maxWaveCount to decide between a
		/// new wave and a win.
		/// </summary>
		[SerializeField]
		private int currentWave;
		/// <summary>
		/// The delay in seconds is passed both to the Invoke that spawns the next wave and to the
		/// onWaveEnded listeners.
		/// </summary>
		[SerializeField]
		private float newWaveDelay;

		[SerializeField]
		private GameObject minigameUI;

		[SerializeField]
		private GameObject gameUI;

		[SerializeField]
		private GameObject vCam;

		[SerializeField]
		private GameObject OverworldPlayer;

		/// <summary>
		/// Getter whether the game is in its paused state or not
		/// </summary>
		public bool isPaused { get; private set; }

		/// <summary>
		/// Field that contains the <see cref="Spawner"/> component.
		/// </summary>
		private Spawner spawner;

		/// <summary>
		/// Getter/Setter for the schedulled bool
		/// </summary>
		private bool schedulled { get; set; }

		private bool won { get; set; }

		[SerializeField]
		private GameObject sendButton;

		[SerializeField]
		LighthouseTutorial faroTutorial;

		private bool hasQuestion;

		private string qPath;

		private OverworldDevourer fightInstigator;

		public Action<Devourer> onDevourerRemoved;
		public Action<Devourer> onDevourerRegistered;

		public Action<int> onWaveStarted;
		public Action<float> onWaveEnded;

		public Action<int> onStarted;

		public Action OnFightEnded;

		/// <summary>
		/// The add accessor ignores a delegate that is already in the invocation list, so
		/// subscribing the same method twice still calls it only once. The remove accessor only
		/// acts when the delegate is present.
		/// </summary>
		public event Action OnGameWon
		{
			add
			{
				if (onGameWon == null || !onGameWon.GetInvocationList().Contains(value))
				{
					onGameWon += value;
				}
			}
			remove
			{
				if (onGameWon != null && onGameWon.GetInvocationList().Contains(value))
				{
					onGameWon -= value;
				}
			}
		}
		public event Action OnGameLost;
		public event Action OnGameFinised
		{
			add
			{
				if (onGameFinished == null || !onGameFinished.GetInvocationList().Contains(value))
				{
					onGameFinished += value;
				}
			}
			remove
			{
				if (onGameFinished != null && onGameFinished.GetInvocationList().Contains(value))
				{
					onGameFinished -= value;
				}
			}
		}

		private Action onGameWon;
		private Action onGameLost;
		private Action onGameFinished;

		/// <summary>
		/// Getter for the instance of this class
		/// </summary>
		public static DFGameManager Instance { get; private set; }

		public Player Player;

		/// <summary>
		/// Getter for the Detector instance in the scene
		/// </summary>
		public CatFigures.FigureDetector Detector { get; private set; }

		/// <summary>
		/// Record of the devourers that are currently in the scene
		/// </summary>
		public Dictionary<Figures, List<Devourer>> RegisteredDevourers;

		public Coroutine wonCoroutine;
		public Coroutine loseCoroutine;

		private Coroutine gameIntegrityCheck;

		public RectTransform waves;

		public Transform anotherPlayer;

		private Coroutine dissolveCoroutine;

		/// <summary>
		/// Editor-side clamp. For example, radius 0.5 forces thickness to at least -0.4.
		/// </summary>
		void OnValidate()
		{
			if (radius < 0.1f)
			{
				radius = 0.1f;
			}
			if (thickness < -radius + 0.1f)
			{
				thickness = -radius + 0.1f;
			}
		}

		protected override void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
			else if (Instance != this)
			{
				Destroy(gameObject);
			}
			spawner = GetComponent<Spawner>();
			Detector = FindObjectOfType<CatFigures.FigureDetector>();
			Detector.gameObject.SetActive(false);
			Player.gameObject.SetActive(false);
			RegisteredDevourers = new Dictionary<Figures, List<Devourer>>();
			// Creates one empty list for every Figures value. RegisterDevourer, UnregisterDevourer
			// and MigrateDevourer can then index by faction without a missing-key error.
			Figures[] array = (Figures[])Enum.GetValues(typeof(Figures));
			foreach (Figures key in array)
			{
				RegisteredDevourers.Add(key, new List<Devourer>());
			}
			OnGameWon += () => { Debug.Log("OnGameWon Is Working"); };
		}

		/// <summary>
		/// Method for starting the devourer game
		/// </summary>
		public void StartGame(string questionPath, OverworldDevourer insigator, bool loseCoins)
		{
			// Collapses the map panel to zero scale and closes it so it does not overlap the
			// fight.
			var map = FindObjectOfType<UIManager>()._MapUIModule._MapPanel;

			map.transform.localScale = Vector3.zero;
			FindObjectOfType<UIManager>()._MapUIModule.OutCloseObject();
			FocusObjectUI.instance.UnFocusUI(true, false);
			if (gameIntegrityCheck == null)
			{
				gameIntegrityCheck = StartCoroutine(CheckGameIntegrity());
			}
            // FindObjectsOfType only returns active objects, so this hides every devourer still
            // visible in the scene before the fight begins.
            foreach (var devourer in FindObjectsOfType<Devourer>().Select(x => x.gameObject))
            {
                devourer.gameObject.SetActive(false);
            }

            currentWave = 0;
			won = false;
			sendButton.SetActive(true);
			this.loseCoins = loseCoins;

			FModAudioManager.DevourerFightIn();

			// Integer Random.Range excludes its upper bound, so this gives 2 to 4 waves and 1 to 5
			// base enemies.
			if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web 
				&& GameData.Current._FaroTutorial)
			{
				maxWaveCount = UnityEngine.Random.Range(2, 5);
				enemiesPerRound = UnityEngine.Random.Range(1, 6);
			}

			fightInstigator = insigator;

			// With a null or empty path, Win shows the plain tally instead of the question tally.
			if (string.IsNullOrEmpty(questionPath))
			{
				hasQuestion = false;
			}
			else
			{
				hasQuestion = true;
				qPath = questionPath;
			}

			StopAllCoroutines();

			StartCoroutine(StartGameSequence());
		}
		private IEnumerator StartGameSequence()
		{
			Detector.gameObject.SetActive(value: true);
			minigameUI.SetActive(value: true);
			// Releases the joystick through OnPointerUp before gameUI is hidden, so no held input
			// remains on the hidden control.
			gameUI.GetComponentInChildren<Joystick>()?.OnPointerUp(null);
			gameUI.SetActive(value: false);
			TouchUtils.currentCanvas = minigameUI.GetComponent<Canvas>();
			FModHandler.Play("event:/UserInteface/Trans");
			FModHandler.Stop("event:/MUSICAS/MusicaMundo");
			Player.gameObject.SetActive(value: true);
			FightTransition component = FindObjectOfType<FightTransition>();
			if (component != null)
			{
				// When a FightTransition exists, the camera, the first wave and the tutorial wait
				// until its transition coroutine finishes.
				yield return StartCoroutine(component.ExecuteTransition());
			}
			vCam.SetActive(true);
			// After this call currentWave is 1. onStarted receives the total wave count so
			// listeners can size their wave display.
			SpawnWave();
			onStarted?.Invoke(maxWaveCount);
			StartTutorial();
		}

		/// <summary>
		/// Method that shows or hides the tutorial of the fight
		/// </summary>
		private void StartTutorial()
		{
			if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
			{
				if (!GameData.Current.devourerTutorialSeen)
				{
					MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByApplication);
					minigameUI.GetComponentInChildren<DevourerUIManager>().ShowTutorial();
				}
				else
				{
					minigameUI.GetComponentInChildren<DevourerUIManager>().HideTutorial();
				}
			}
			else
			{
				minigameUI.GetComponentInChildren<DevourerUIManager>().ShowTutorial();
			}
		}

		/// <summary>
		/// EndFight runs first, while won still holds the result, because it decides whether
		/// devourers are deactivated or destroyed. In the web configuration, EndGame runs only from
		/// the save success callback. A failed save only writes a log line.
		/// </summary>
		public void EndGameSequence()
		{
			UnityEngine.Debug.Log("Enter to end");

			EndFight();

			StopAllCoroutines();

			if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
			{
				GameData.Current.firstTime = true;
				GameData.Current._Position = anotherPlayer.position;

				GameData.Save(() =>
				{
					EndGame();
				}, () =>
				{
					Debug.Log("Error al guardar en los devourers");
				}, true);
			}
			else
			{
				EndGame();
			}
		}

		public void OnDisable()
		{
			FModAudioManager.CityIn();
		}

		/// <summary>
		/// Copies every registered devourer into one list before removing any. Removing entries
		/// from the dictionary's lists while enumerating those same lists would throw. After a win
		/// the devourers are deactivated; otherwise they are destroyed. Then the spawner stock is
		/// cleared, the lists are emptied, and the wave count and coroutine handles are reset.
		/// </summary>
		private void EndFight()
		{
			CancelInvoke();
			if (gameIntegrityCheck != null)
			{
				StopCoroutine(gameIntegrityCheck);
				gameIntegrityCheck = null;
			}

			Player.Reset();
			var arr = new List<Devourer>();
			foreach(KeyValuePair<Figures, List<Devourer>> keyValuePair in RegisteredDevourers)
			{
				foreach(Devourer dev in keyValuePair.Value)
				{
					arr.Add(dev);
				}
			}

			if (won)
			{
				for (int j = 0; j < arr.Count; ++j)
				{
					if (RegisteredDevourers[arr[j].faction].Remove(arr[j]))
					{
						onDevourerRemoved?.Invoke(arr[j]);
						arr[j].gameObject.SetActive(false);
                    }
                }
			}
			else
			{
				for (int j = 0; j < arr.Count; ++j)
				{
					if (RegisteredDevourers[arr[j].faction].Remove(arr[j]))
					{
						onDevourerRemoved?.Invoke(arr[j]);
						Destroy(arr[j].gameObject);
					}
				}
			}
			spawner.ClearStock();
			foreach (List<Devourer> currentEnemies in RegisteredDevourers.Values)
			{
				currentEnemies.Clear();
			}
			currentWave = 0;
			loseCoroutine = null;
			wonCoroutine = null;
		}

		/// <summary>
		/// Method that initiates the win sequence
		/// </summary>
		private IEnumerator Win()
		{
			OnFightEnded?.Invoke();
			float eDelay = 1.0f;
			yield return new WaitForSeconds(2f);
			MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByApplication);
			FModHandler.SetEventParam("event:/" + "MUSICAS/MusicaEncuentroDev", "Resultado", 1f);
			FModHandler.Stop("event:/Objetos/Grieta 2");
			FModHandler.Stop("event:/UserInteface/DevTension");
			if (hasQuestion)
			{
				minigameUI.GetComponentInChildren<DevourerUIManager>().ShowQuestionTally(qPath);
				sendButton.SetActive(false);
			}
			else
			{
				minigameUI.GetComponentInChildren<DevourerUIManager>().ShowTally(true, eDelay);
				sendButton.SetActive(true);
			}

			sendButton.GetComponentInChildren<TextMeshProUGUI>(true).text = hasQuestion ? "Enviar respuesta" : "Aceptar";

			yield return null;

			TouchUtils.currentCanvas = minigameUI.GetComponent<Canvas>();
			if (fightInstigator != null)
			{
				fightInstigator.Disable();
			}

			wonCoroutine = null;
			won = true;
		}

		/// <summary>
		/// Method that initiates the lose sequence
		/// </summary>
		public void Lose()
		{
			if (loseCoroutine == null)
			{
				loseCoroutine = StartCoroutine(LoseSequence());
			}
		}
		/// <summary>
		/// Uses realtime waits, so it still advances after the pause. The tally gets eDelay * 2.5 =
		/// 2.5 seconds before onGameFinished is raised directly from here.
		/// </summary>
		private IEnumerator LoseSequence()
		{
			OnFightEnded?.Invoke();
			var eDelay = 1.0f;
			yield return new WaitForSecondsRealtime(2f);
			MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByApplication);

			FModHandler.SetEventParam("event:/"
				+ "MUSICAS/MusicaEncuentroDev", "Resultado", 2f);

			FModHandler.Stop("event:/Objetos/Grieta 2");
			FModHandler.Stop("event:/UserInteface/DevTension");
			minigameUI.GetComponentInChildren<DevourerUIManager>().ShowTally(false, eDelay);
			yield return new WaitForSeconds(eDelay * 2.5f);

			TouchUtils.currentCanvas = minigameUI.GetComponent<Canvas>();

			loseCoroutine = null;
			won = false;
			onGameFinished?.Invoke();
		}

		/// <summary>
		/// Method for checking if the game is on a correct state.
		/// </summary>
		private IEnumerator CheckGameIntegrity()
		{
			while (true)
			{
				Debug.Log("Game Integrity is on force");
				if (currentWave > maxWaveCount)
				{
					StartCoroutine(Win());
				}

				yield return new WaitForSeconds(3f);
			}
		}

		#region ---DEVOUR AND DISSOLVE---

		// Dissolve devourer
		public void Dissolve(double waitTime = 0)
		{
			Debug.Log("Dissolve: " + waitTime);
			if(OverworldDevourer.effectDevourer != null)
			{
				if (dissolveCoroutine != null)
				{
					StopCoroutine(dissolveCoroutine);
				}
				dissolveCoroutine = StartCoroutine(DissolveCoroutine(OverworldDevourer.effectDevourer.transform.GetChild(0).GetChild(0).gameObject.GetComponent<SkinnedMeshRenderer>(), waitTime, () => { dissolveCoroutine = null; }));
			}
			else
			{
				if (dissolveCoroutine != null)
				{
					StopCoroutine(dissolveCoroutine);
				}
			}
			
		}
		// Dissolve corutine
		public static IEnumerator DissolveCoroutine(SkinnedMeshRenderer skinned, double waitTime = 0, Action output = null)
		{
			FModHandler.Play("event:/MiniGameDevo/Disolve");

			if(Time.timeScale == 1)
				yield return new WaitForSeconds((float)waitTime);
			else
				yield return new WaitForSecondsRealtime((float)waitTime);
			
			if(OverworldDevourer.effectDevourer == null)
			{
				yield break;
			}
			skinned.sharedMaterial.SetFloat("_DissolveThreshold", 0);
			float time;
			if (Time.timeScale == 1)
			{
				time = Time.time;
				while (Time.time <= (time + 3f))
				{
					skinned.sharedMaterial.SetFloat("_DissolveThreshold", (Time.time - time) / 3);
					yield return null;
				}
			}
			else
			{
				time = Time.unscaledTime;
				while (Time.unscaledTime <= (time + 3f))
				{
					skinned.sharedMaterial.SetFloat("_DissolveThreshold", (Time.unscaledTime - time) / 3);
					yield return null;
				}
			}
		
			skinned.sharedMaterial.SetFloat("_DissolveThreshold", 0);
			Destroy(skinned.gameObject.transform.parent.parent.gameObject);
			OverworldDevourer.effectDevourer = null;

			output?.Invoke();
		}

		#endregion

		/// <summary>
		/// Swaps back to the overworld UI, camera and player. On a win, the web configuration with
		/// the lighthouse tutorial flag already set raises onGameWon. Otherwise, the reward popup
		/// is wired so that closing it begins the lighthouse tutorial and opening it turns off the
		/// money and answer effect updates. Both win paths dissolve the overworld devourer. A loss
		/// raises OnGameLost. In every case, won is reset, the game resumes, the minigame UI is
		/// cleaned and onGameFinished is raised.
		/// </summary>
		private void EndGame()
		{
			Debug.Log("Ending game");
			Detector.gameObject.SetActive(value: false);
			minigameUI.SetActive(value: false);
			gameUI.SetActive(value: true);
			Player.gameObject.SetActive(value: false);
			vCam.SetActive(value: false);
			OverworldPlayer.SetActive(value: true);
			FModAudioManager.DevourerFightOut();

			if (won)
			{
				if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
				{
					if (!GameData.Current._FaroTutorial)
					{
						Debug.Log("Faro tutorial is now showing");
						MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
						QuestionRewardPopup.OnClose = faroTutorial.Begin;
						QuestionRewardPopup.OnOpen = () => { QuestionRewardPopup._UpdateMoney = false; QuestionRewardPopup._UpdateAnswersVfx = false; };
						Dissolve();
					}
					else
					{
						if (onGameWon != null)
						{
							onGameWon();
						}

						MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
						Dissolve();
					}
				}
                else
                {
					Debug.Log("Faro tutorial is now showing");
					MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
					QuestionRewardPopup.OnClose = faroTutorial.Begin;
					QuestionRewardPopup.OnOpen = () => { QuestionRewardPopup._UpdateMoney = false; QuestionRewardPopup._UpdateAnswersVfx = false; };
					Dissolve();
				}
            }
            else
			{
				if (OnGameLost != null)
				{
					OnGameLost();
				}
			}

			won = false;
			MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByApplication);
			minigameUI.GetComponentInChildren<DevourerUIManager>(true).Clean();

			if (onGameFinished != null)
			{
				onGameFinished();
			}
		}

		/// <summary>
		/// Method to remove a devourer from the records
		/// </summary>
		/// <param name="devourer">Devourer to unregister</param>
		public void UnregisterDevourer(Devourer devourer, bool raiseEvents = true)
		{
			if (RegisteredDevourers[devourer.faction].Remove(devourer))
			{
				int num = 0;
				if (raiseEvents)
				{
					onDevourerRemoved?.Invoke(devourer);
				}
				else
				{
					return;
				}
				foreach (List<Devourer> value in RegisteredDevourers.Values)
				{
					num += value.Count();
				}
				if (num <= 0)
				{
					if (UnityEngine.Resources.Load<Configuration>("Configuration").Psave == Configuration.Save.web)
					{
						if (currentWave >= maxWaveCount && Player._CurrentHealth > 0)
						{
							if (wonCoroutine == null)
							{
								wonCoroutine = StartCoroutine(Win());
							}
						}
						else
						{
							StartCoroutine(ScheduleNewWave());
						}
					}
					else if (wonCoroutine == null)
					{
						wonCoroutine = StartCoroutine(Win());
					}
				}
			}
			else
			{
				Debug.Log("Not Removed");
			}
		}

		/// <summary>
		/// The coroutine that wait a certain amount of time and if it's not paused, execute the spawn method
		/// </summary>
		/// <returns></returns>
		private IEnumerator ScheduleNewWave()
		{
			if (isPaused)
			{
				yield return new WaitUntil(() => !isPaused);
			}

			Invoke("SpawnWave", newWaveDelay);
			onWaveEnded?.Invoke(newWaveDelay);
			schedulled = false;
		}

		/// <summary>
		/// Duplicate registrations are ignored. Any exception, such as a null devourer from the
		/// spawner, is swallowed, so that devourer is simply not recorded.
		/// </summary>
		public void RegisterDevourer(Devourer devourer)
        {
            try
            {
                var arr = RegisteredDevourers[devourer.faction];

                if (!arr.Contains(devourer))
                {
                    arr.Add(devourer);
                    onDevourerRegistered?.Invoke(devourer);
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// Unregister the devourer from its spawn pool and register it in another one
		/// </summary>
		/// <param name="devourer">Devourer to migrate</param>
		/// <param name="newFaction">Faction that it's going to join</param>
		public void MigrateDevourer(Devourer devourer, Figures newFaction)
		{
			if (RegisteredDevourers[devourer.faction].Contains(devourer))
			{
				if (RegisteredDevourers[devourer.faction].Remove(devourer))
				{
					RegisteredDevourers[newFaction].Add(devourer);
				}
				else
				{
					Debug.Log(string.Format("Couldnt remove devourer from {0} collection", devourer.faction));
				}
			}
		}

		/// <summary>
		/// Method to spawn the Devourers
		/// </summary>
		void SpawnWave()
		{
		    Debug.Log(currentWave);
			int num = enemiesPerRound + 4 * currentWave;

			for (int i = 0; i < num; i++) 
			{
				int pos = UnityEngine.Random.Range(0, 2);

				var ladoSpawn = new Vector3(pos == 0 ? UnityEngine.Random.Range(-1.5f, -1f) : UnityEngine.Random.Range(1f, 1.5f), 0, pos == 0 ? UnityEngine.Random.Range(1f, 2f) : UnityEngine.Random.Range(-2f, -1f));

				var pivotSpawn = Player.transform.position + ladoSpawn * (UnityEngine.Random.Range(radius, thickness) - 12.5f);

                System.Random seed = new System.Random(UnityEngine.Random.Range(int.MinValue, int.MaxValue));

                Devourer devourer = spawner.SpawnRandom<Devourer>(seed, pivotSpawn);

				RegisterDevourer(devourer);
			}

			FModHandler.Play("event:/MiniGameDevo/Devorador");
			// Raised after the loop, so onWaveStarted receives the number of the wave that was
			// just spawned.
			currentWave++;
			onWaveStarted?.Invoke(currentWave);
		}

	}
}
