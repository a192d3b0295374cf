/*
 * Runs a squat exercise. Each fixed step derives star counts, spacing and speed from the shared
 * Variables settings, then spawns stars at a top or a bottom height, one phase at a time, with a
 * transition wait between phases. Update ends the session after SessionDuration seconds of
 * unpaused time. Public members let other code pause, restart a series, flash the target for a win
 * or a fail and play feedback sounds. UpdateColorTarget fades the target colour over fixed steps,
 * and SpawnStar groups stars into numbered squats recorded in DicSquats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr
{
	public class AppManager : MonoBehaviour
	{
		// The static Instance of AppManager, accessible from anywhere.
		private static AppManager instance;

		[Header("Prefabs")]
		[SerializeField]
		private GameObject starPrefab;
		[SerializeField]
		private Transform stars;

		[Header("World objects")]
		[SerializeField]
		private Transform cameraToFollow;
		[SerializeField]
		private GameObject target;

		[Header("Stars and feedback settings")]
		[SerializeField]
		private float distanceSpawn = 12;
		[SerializeField]
		private float distanceTarget = 3.5f;
		[SerializeField]
		private float distanceFadeAlpha = 3.5f; // Depuis quelle distance mettre le fade du alpha
		[SerializeField]
		private float distanceFadeAlphaEnd = 1.5f; // A quelle distance le fade du alpha doit être à 0
		[SerializeField]
		private bool starSizeFade = true;
		[SerializeField]
		private float starSizeFadeVal = 0.15f;
		[SerializeField]
		private float distanceFadeSize = 3.5f; // Depuis quelle distance mettre le fade du size
		[SerializeField]
		private float distanceFadeSizeEnd = 2f; // A quelle distance le fade du size doit être à 0
		[SerializeField]
		private float timeBetweenStars = 1;
		[SerializeField]
		private float timeBetweenSteps = 0.15f;
		[SerializeField]
		private Color targetNeutralColor = new Color(1, 1, 0.1f);
		[SerializeField]
		private Color targetWinColor = new Color(0, 0.7f, 0f);
		[SerializeField]
		private Color targetFailColor = new Color(0.7f, 0f, 0f);
		[SerializeField]
		private Color StarWinColor = new Color(0f, 1f, 0f);
		[SerializeField]
		private Color StarFailColor = new Color(1f, 0f, 0f);
		[SerializeField]
		private Color starTopColor = new Color(1f, 0.914f, 0f);
		[SerializeField]
		private Color starBottomColor = new Color(1f, 0.914f, 0f);
		[SerializeField]
		private float targetCoefSize = 0.35f;

		[Header("Audio")]
		[SerializeField]
		private AudioSource audio;
		[SerializeField]
		private AudioClip soundWin;
		[SerializeField]
		private AudioClip soundFail;
		[SerializeField]
		private AudioClip[] soundsWinRandom;
		[SerializeField]
		private AudioClip[] soundsFailRandom;
		[SerializeField]
		private AudioClip soundWinPitched;
		[SerializeField]
		private AudioClip soundFailPitched;
		[SerializeField]
		private AudioClip soundWinSquat;
		[SerializeField]
		private bool useRandomSounds = false;
		[SerializeField]
		private bool usePitchedSounds = false;
		[SerializeField]
		private bool playFailSounds = false;
		/// <summary>
		/// Indices of the last random win and fail clips, so the next random pick differs; -1 means
		/// none has played yet.
		/// </summary>
		private int lastWinSound = -1;
		private int lastFailSound = -1;

		[Header("Other")]
		[SerializeField]
		private bool isPaused = true;
		private float duration = 0;
		/// <summary>
		/// Seconds advanced by FixedUpdate only while running and not waiting for a transition;
		/// lastStarTime holds its value at the latest spawn.
		/// </summary>
		private float timer = 0;
		private float coefTimeBetweenStars = 1;
		private float lastStarTime = 0;
		/// <summary>
		/// Phase of the next star. Start and RestartSerie pick the first phase from the sign of
		/// SquatAmplitude, and SpawnStar flips it when a phase is full.
		/// </summary>
		private SquatStep step = SquatStep.StepTop;
		/// <summary>
		/// Stars spawned in the current phase; reset to 0 on each phase change and by RestartSerie.
		/// </summary>
		private int nbrStarsSpawned = 0;

		/// <summary>
		/// Keyed by zero-based squat index; SpawnStar writes true when a squat begins.
		/// </summary>
		private Dictionary<int, bool> dicSquats = new Dictionary<int, bool>();

		private Material targetMaterial;
		private bool targetAnimRunning;
		/// <summary>
		/// True while SpawnStar waits out a transition. While it is set, FixedUpdate neither spawns
		/// nor advances timer.
		/// </summary>
		private bool isWaitingForNextStep;
		private bool isLastStarOfSquat;
		private bool squatSuccess;

		public enum SquatStep
		{
			StepTop,
			StepBottom,
		}

		private enum TargetState
		{
			TargetNeutral,
			TargetWin,
			TargetFail,
		}
		private TargetState targetState = TargetState.TargetNeutral;
		private TargetState nextTargetState = TargetState.TargetNeutral;
		/// <summary>
		/// Fixed steps done in the current colour fade, from 0 to 25; setting it to 0 starts a new
		/// fade from the current colour.
		/// </summary>
		private int cptUpdateColorTarget = 0;
		private Color fromUpdateColorTarget;
		private Color toUpdateColorTarget;

		private int score = 0; // Session score ?
		private int failed = 0; // Session failed ?
		private int totalStars = 0; // Total star count of the session ?
		private int totalSquats = 0; // Total squat count of the session ?
		private int successfulSquats = 0;
		private int generatedSquats = 0;

		void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			// A target without a Renderer leaves targetMaterial null, which turns off the colour
			// fades and the SetTarget methods.
			Renderer targetRenderer = target.GetComponent<Renderer>();
			if(targetRenderer != null)
			{
				targetMaterial = targetRenderer.material;
			}

			//Step = SquatStep.StepTop stars en top positif 
			//Step = SquatStep.StepBottom star en bottom négatif

			//if Squat amplitude gt 0 --> premiere star top
			//if Squat amplitude lt 0 --> premiere star bottom
			if (Variables.Instance.SquatAmplitude >= 0)
			{
				// With a non-negative amplitude the top star sits at or above UserHeight, so the
				// squat opens with the lower star. A negative amplitude keeps the default StepTop.
				Step = SquatStep.StepBottom;

			}

		}

		private void OnDestroy()
		{
			Instance = null;
		}

		private void Update()
		{
			if(!IsPaused)
			{
				// Counts only unpaused time; a SessionDuration of 0 or less means there is no
				// limit.
				Duration += Time.deltaTime;
				if(Variables.Instance.SessionDuration > 0 && Duration >= Variables.Instance.SessionDuration)
				{
					// IsPaused is false here, so the toggle pauses.
					PauseApp();
					Debug.Log($"SESSION OVER");
					// Quit modules after a delay if flag is set
					if(QuitManager.Instance != null) {
						QuitManager.Instance.Quit();
					}
				}
			}
		}

		private void FixedUpdate()
		{
			// Runs before the pause check, so counts, speed and spacing follow changes to
			// Variables even while paused, and the target fade keeps animating.
			RecalcVariables();
			if(targetMaterial != null)
			{
				UpdateColorTarget();
			}

			if(IsPaused || isWaitingForNextStep)
			{
				return;
			}

			float dt = Time.fixedDeltaTime;

			// Spawns when the current phase is full (SpawnStar then handles the transition), when
			// TimeBetweenStars has passed since the last star, or on the first running step while
			// timer is still 0.
			if (
				(
					(Step == SquatStep.StepTop && nbrStarsSpawned >= Variables.Instance.NbrStarsTop) ||
					(Step == SquatStep.StepBottom && nbrStarsSpawned >= Variables.Instance.NbrStarsBottom)
				) ||
				(
					((timer - lastStarTime >= TimeBetweenStars || timer <= 0.0001f))
				) 
				)
			{
				// StartCoroutine runs SpawnStar up to its first yield at once. A phase change
				// therefore sets isWaitingForNextStep before the next fixed step, and only one
				// transition starts.
				StartCoroutine(SpawnStar());

			}

			timer += dt;
		}

		private void RecalcVariables()
		{
			// Holds between 0.1 and 1 second get two stars; otherwise the count is the whole
			// seconds plus one. For example, 0.5 gives 2, 2.5 gives 3 and 0.05 gives 1.
			if(Variables.Instance.TimeHoldUp > 0.1f && Variables.Instance.TimeHoldUp < 0.9999f)
			{
				Variables.Instance.NbrStarsTop = 2;
			}
			else
			{
				Variables.Instance.NbrStarsTop = (int)Variables.Instance.TimeHoldUp + 1;
			}
			
			if(Variables.Instance.TimeHoldDown > 0.1f && Variables.Instance.TimeHoldDown < 0.9999f)
			{
				Variables.Instance.NbrStarsBottom = 2;
			}
			else
			{
				Variables.Instance.NbrStarsBottom = (int)Variables.Instance.TimeHoldDown + 1;
			}

			//Speed calc
			float totalTime = Variables.Instance.TimeHoldUp + Variables.Instance.TimeHoldDown + Variables.Instance.TimeTransition;
			// This equals 1.2 / totalTime. Holds of 2 s each plus a 2 s transition give 0.2. A
			// total of 0 gives infinity, which the clamp turns into 1.2.
			float squatSpeed = 12.0f / totalTime * 0.1f;
			squatSpeed = Mathf.Clamp(squatSpeed, 0.01f, 1.2f);

			Variables.Instance.SquatSpeed = squatSpeed;

			if(Step == SquatStep.StepTop)
			{
				// Spaces the stars so the first and last are one hold time apart: 2.5 s with 3
				// stars gives 1.25 s, and a single star uses the whole hold time.
				TimeBetweenStars = Variables.Instance.TimeHoldUp / Mathf.Max(Variables.Instance.NbrStarsTop - 1, 1);
			}
			else
			{
				TimeBetweenStars = Variables.Instance.TimeHoldDown / Mathf.Max(Variables.Instance.NbrStarsBottom - 1, 1);
			}
		}

		private void DestroyStarsFartherThan(float dist)
		{
			foreach(Star star in Star.AllStars)
			{
				if (star.transform.position.z >= dist)
				{
					Destroy(star.gameObject);
				}
			}
		}

		public void PauseApp()
		{
			// Toggles rather than sets, so two calls cancel out.
			IsPaused = !IsPaused;
		}

		public void RestartSerie()
		{
			// Uses the same first-phase rule as Start; timer, the totals and DicSquats are kept.
			if(Variables.Instance.SquatAmplitude >= 0)
			{
				Step = SquatStep.StepBottom;
			}
			else
			{
				Step = SquatStep.StepTop;
			}

			nbrStarsSpawned = 0;

			Debug.Log($"RESTART SERIE");
		}

		public IEnumerator SpawnStar()
		{
			// A full phase flips to the other phase and waits TimeTransition seconds, then this
			// same call spawns the first star of the new phase.
			if(Step == SquatStep.StepTop && nbrStarsSpawned >= Variables.Instance.NbrStarsTop)
			{
				nbrStarsSpawned = 0;
				Step = SquatStep.StepBottom;
				isWaitingForNextStep = true;
				float transitionTime = Variables.Instance.TimeTransition;
				Debug.Log($"TRANSITION {transitionTime}");
				yield return new WaitForSeconds(transitionTime);
				isWaitingForNextStep = false;
			}
			else if(Step == SquatStep.StepBottom && nbrStarsSpawned >= Variables.Instance.NbrStarsBottom)
			{
				nbrStarsSpawned = 0;
				Step = SquatStep.StepTop;
				isWaitingForNextStep = true;
				float transitionTime = Variables.Instance.TimeTransition;
				Debug.Log($"TRANSITION {transitionTime}");
				yield return new WaitForSeconds(transitionTime);
				isWaitingForNextStep = false;
			}

			isLastStarOfSquat = false;
			if(nbrStarsSpawned == 0)
			{
				// A squat begins on the first star of its opening phase: bottom for a non-negative
				// amplitude, top for a negative one.
				if((Variables.Instance.SquatAmplitude < 0 && Step == SquatStep.StepTop) || (Variables.Instance.SquatAmplitude >= 0 && Step == SquatStep.StepBottom))
				{
					generatedSquats++;
					dicSquats[generatedSquats - 1] = true;
				}
			}

			// Flags the last star of the closing phase. With 3 top stars and a non-negative
			// amplitude, that is the star spawned when nbrStarsSpawned is 2.
			if ( (Variables.Instance.SquatAmplitude < 0 && Step == SquatStep.StepBottom && nbrStarsSpawned >= Variables.Instance.NbrStarsBottom - 1) ||
				 (Variables.Instance.SquatAmplitude >= 0 && Step == SquatStep.StepTop && nbrStarsSpawned >= Variables.Instance.NbrStarsTop - 1) )
			{
				isLastStarOfSquat = true;
			}

			// This section basically tells what height the top star and the bottom star need to be at
			float starHeight;
			if(Step == SquatStep.StepTop)
			{
				// With UserHeight 1.0 and amplitude 0.4, the top is 1.4 and the bottom 1.0; with
				// amplitude -0.4 they are 1.0 and 0.6.
				starHeight = Mathf.Max(Variables.Instance.UserHeight, Variables.Instance.UserHeight + Variables.Instance.SquatAmplitude);
			}
			else
			{
				starHeight = Mathf.Min(Variables.Instance.UserHeight, Variables.Instance.UserHeight + Variables.Instance.SquatAmplitude);
			}

			GameObject star = Instantiate(starPrefab);

			if(stars != null)
			{
				star.transform.SetParent(stars);
			}

			// Avoid spawning the star TOO close to the target
			float speedDistanceCalc = Mathf.Clamp(DistanceSpawn * 0.2f + (Variables.Instance.SquatSpeed / 1f) * (DistanceSpawn * 0.8f), DistanceSpawn * 0.25f, DistanceSpawn * 0.55f);
			float speedDistanceCalc2 = (Variables.Instance.TimeTransition / Time.fixedDeltaTime) * (Variables.Instance.SquatSpeed / 20f) + DistanceTarget+2.5f;

			// Take DistanceSpawn 12, DistanceTarget 3.5, SquatSpeed 0.2, TimeTransition 2 and a
			// 0.02 s fixed step. The first value is 2.4 + 1.92 = 4.32, inside its 3 to 6.6 clamp.
			// The second is 100 * 0.01 + 6 = 7, so the star spawns at z 7.
			float calculatedSpawnDistance = Mathf.Max(speedDistanceCalc, speedDistanceCalc2);
			DestroyStarsFartherThan(calculatedSpawnDistance);

			star.transform.position = new Vector3(0, starHeight, calculatedSpawnDistance);
			Star starScript = star.GetComponent<Star>();
			if (starScript != null)
			{
				// generatedSquats was already raised at the squat's first star, so this is one
				// more than the squat's DicSquats key.
				starScript.SquatNumber = generatedSquats;
				starScript.IsLastStarOfSquat = isLastStarOfSquat;
				starScript.IsTopStar = (Step == SquatStep.StepTop);
			}

			// Spawns after a transition also restart the spacing clock here.
			lastStarTime = timer;
			nbrStarsSpawned++;
			totalStars++;
		}
		
		public void SetTargetNeutral()
		{
			if(targetMaterial != null)
			{
				// Neutral is applied at once; the fade that follows runs from neutral to neutral.
				targetMaterial.color = targetNeutralColor;
				cptUpdateColorTarget = 0;
				nextTargetState = TargetState.TargetNeutral;
			}

		}

		/// <summary>
		/// Only schedules the change; UpdateColorTarget fades to the win colour and then back to
		/// neutral.
		/// </summary>
		public void SetTargetWin()
		{
			if(targetMaterial != null)
			{
				cptUpdateColorTarget = 0;
				nextTargetState = TargetState.TargetWin;
			}

		}
		public void SetTargetFail()
		{
			if(targetMaterial != null)
			{
				cptUpdateColorTarget = 0;
				nextTargetState = TargetState.TargetFail;
			}

		}

		/// <summary>
		/// Each call moves one step of a 25-step fade. The first step records the current and goal
		/// colours, and the lerp weight runs from 0 to 24/25. The call after the 25th step stores
		/// the state. A win or a fail then starts a fade back to neutral, so at 50 fixed steps per
		/// second a flash lasts about one second.
		/// </summary>
		private void UpdateColorTarget()
		{
			int nbIterations = 25;
			if(cptUpdateColorTarget < nbIterations)
			{
				if(cptUpdateColorTarget == 0)
				{
					fromUpdateColorTarget = targetMaterial.color;

					if(nextTargetState == TargetState.TargetNeutral)
					{
						toUpdateColorTarget = targetNeutralColor;
					}
					else if(nextTargetState == TargetState.TargetWin)
					{
						toUpdateColorTarget = targetWinColor;
					}
					else
					{
						toUpdateColorTarget = targetFailColor;
					}
				}

				targetMaterial.color = Color.Lerp(fromUpdateColorTarget, toUpdateColorTarget, cptUpdateColorTarget / (float)nbIterations);
				cptUpdateColorTarget++;
			}
			else
			{
				targetState = nextTargetState;
				if(nextTargetState != TargetState.TargetNeutral)
				{
					nextTargetState = TargetState.TargetNeutral;
					
					cptUpdateColorTarget = 0;
				}
			}
		}

		public void PlaySoundWin()
		{
			if(audio != null)
			{
				if(useRandomSounds)
				{
					// More than one clip is needed because the loop redraws until the index
					// differs from the last one; with zero or one clip nothing plays.
					if(soundsWinRandom.Length > 1)
					{
						int index = -1;
						do
						{
							index = UnityEngine.Random.Range(0, soundsWinRandom.Length);
						} while(index == lastWinSound);
						lastWinSound = index;
						audio.PlayOneShot(soundsWinRandom[index]);
					}
				}
				else
				{
					if(usePitchedSounds && soundWinPitched != null)
					{
						// The integer Random.Range excludes 4, so the exponent is 0 to 3 and the
						// pitch runs from 2.0 to about 2.19. The pitch stays on the shared source
						// for later clips.
						audio.pitch = 1 + Mathf.Pow(1.05946f, UnityEngine.Random.Range(0, 4));
						audio.PlayOneShot(soundWinPitched, 0.25f);
					}
					else if(soundWin != null)
					{
						audio.PlayOneShot(soundWin, 1.5f);
					}
				}
			}
		}

		public void PlaySoundFail()
		{
			// Plays only when playFailSounds is on; the clip choice follows the same rules as
			// PlaySoundWin.
			if (audio != null && playFailSounds)
			{
				if (useRandomSounds)
				{
					if (soundsFailRandom.Length > 1)
					{
						int index = -1;
						do
						{
							index = UnityEngine.Random.Range(0, soundsFailRandom.Length);
						} while (index == lastFailSound);
						lastFailSound = index;
						audio.PlayOneShot(soundsFailRandom[index]);
					}
				}
				else
				{
					if (usePitchedSounds && soundFailPitched != null)
					{
						audio.pitch = 1 + Mathf.Pow(1.05946f, UnityEngine.Random.Range(0, 4));
						audio.PlayOneShot(soundFailPitched);
					}
					else if (soundFail != null)
					{
						audio.PlayOneShot(soundFail);
					}
				}
			}
		}

		public void PlaySoundWinSquat()
		{
			if(audio != null && soundWinSquat != null)
			{
				// This fixes the sound being pitched by 4. Couldn't find why it was happening.
				audio.pitch = 1; 
				audio.PlayOneShot(soundWinSquat);
			}
		}

		#region Getters & Setters
		public static AppManager Instance
		{
			get
			{
				return instance;
			}

			set
			{
				instance = value;
			}
		}

		public int Score
		{
			get
			{
				return score;
			}

			set
			{
				score = value;
			}
		}

		public Transform CameraToFollow
		{
			get
			{
				return cameraToFollow;
			}

			set
			{
				cameraToFollow = value;
			}
		}

		public GameObject Target
		{
			get
			{
				return target;
			}

			set
			{
				target = value;
			}
		}

		public int TotalStars
		{
			get
			{
				return totalStars;
			}

			set
			{
				totalStars = value;
			}
		}

		public int Failed
		{
			get
			{
				return failed;
			}

			set
			{
				failed = value;
			}
		}

		public float DistanceSpawn
		{
			get
			{
				return distanceSpawn;
			}

			set
			{
				distanceSpawn = value;
			}
		}

		public float DistanceTarget
		{
			get
			{
				return distanceTarget;
			}

			set
			{
				distanceTarget = value;
			}
		}

		public float DistanceFadeAlpha
		{
			get
			{
				return distanceFadeAlpha;
			}

			set
			{
				distanceFadeAlpha = value;
			}
		}

		public float DistanceFadeAlphaEnd
		{
			get
			{
				return distanceFadeAlphaEnd;
			}

			set
			{
				distanceFadeAlphaEnd = value;
			}
		}

		public bool StarSizeFade
		{
			get
			{
				return starSizeFade;
			}

			set
			{
				starSizeFade = value;
			}
		}

		public float StarSizeFadeVal
		{
			get
			{
				return starSizeFadeVal;
			}

			set
			{
				starSizeFadeVal = value;
			}
		}

		public float DistanceFadeSize
		{
			get
			{
				return distanceFadeSize;
			}

			set
			{
				distanceFadeSize = value;
			}
		}

		public float DistanceFadeSizeEnd
		{
			get
			{
				return distanceFadeSizeEnd;
			}

			set
			{
				distanceFadeSizeEnd = value;
			}
		}

		public float TimeBetweenStars
		{
			get
			{
				return timeBetweenStars;
			}

			set
			{
				timeBetweenStars = value;
			}
		}

		public float TimeBetweenSteps
		{
			get
			{
				return timeBetweenSteps;
			}

			set
			{
				timeBetweenSteps = value;
			}
		}

		public Color TargetNeutralColor
		{
			get
			{
				return targetNeutralColor;
			}

			set
			{
				targetNeutralColor = value;
			}
		}

		/// <summary>
		/// Maps to the StarWinColor field; FailColor maps to StarFailColor in the same way.
		/// </summary>
		public Color WinColor
		{
			get
			{
				return StarWinColor;
			}

			set
			{
				StarWinColor = value;
			}
		}

		public Color FailColor
		{
			get
			{
				return StarFailColor;
			}

			set
			{
				StarFailColor = value;
			}
		}

		public float TargetCoefSize
		{
			get
			{
				return targetCoefSize;
			}

			set
			{
				targetCoefSize = value;
			}
		}

		/// <summary>
		/// Flipped by PauseApp or set directly; gates the session clock in Update and spawning in
		/// FixedUpdate.
		/// </summary>
		public bool IsPaused
		{
			get
			{
				return isPaused;
			}

			set
			{
				isPaused = value;
			}
		}

		public float Duration
		{
			get
			{
				return duration;
			}

			set
			{
				duration = value;
			}
		}

		public int TotalSquats
		{
			get
			{
				return totalSquats;
			}

			set
			{
				totalSquats = value;
			}
		}

		public int SuccessfulSquats
		{
			get
			{
				return successfulSquats;
			}

			set
			{
				successfulSquats = value;
			}
		}

		public Dictionary<int, bool> DicSquats
		{
			get
			{
				return dicSquats;
			}

			set
			{
				dicSquats = value;
			}
		}

		public SquatStep Step
		{
			get
			{
				return step;
			}

			set
			{
				step = value;
			}
		}

		public Color StarTopColor
		{
			get
			{
				return starTopColor;
			}

			set
			{
				starTopColor = value;
			}
		}

		public Color StarBottomColor
		{
			get
			{
				return starBottomColor;
			}

			set
			{
				starBottomColor = value;
			}
		}

		#endregion
	}
}
