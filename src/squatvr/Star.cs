/*
 * Drives one star that flies along negative z toward the camera on each physics step. When it
 * reaches the target's plane, its x-y distance to the target scores it as a hit or a miss. The
 * result updates the score, the sounds, the target color and the per-squat success table in
 * AppManager. Near the spawn point the star fades in; near the camera it fades out, may grow and
 * drift, and is destroyed, and at that point the last star of a squat adds to the squat totals.
 * Each star stays in the static AllStars list from Start until OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr
{
    public class Star : MonoBehaviour
    {
        /// <summary>
        /// SquatNumber counts from 1: it indexes DicSquats as SquatNumber - 1.
        /// </summary>
        public int SquatNumber { get => squatNumber; set => squatNumber = value; }
        public bool IsLastStarOfSquat { get => isLastStarOfSquat; set => isLastStarOfSquat = value; }
        /// <summary>
        /// Read in Start to pick the color, so it has to be set before the star's first frame.
        /// </summary>
        public bool IsTopStar { get => isTopStar; set => isTopStar = value; }

        private int squatNumber;
        private bool isLastStarOfSquat;
        private bool isTopStar;

        private Renderer rend;
        private Material mat;
        private Color initialColor;

        private bool hasWon;
        private bool hasFailed;
        private bool isDestroyed;

        private Vector3 initialScale;

        private static List<Star> allStars = new List<Star>();
        public static List<Star> AllStars { get => allStars; set => allStars = value; }

        // Start is called before the first frame update
        void Start()
        {
            rend = GetComponent<Renderer>();
            if (rend != null && rend.material != null)
            {
                // A per-star copy, so the color changes below leave the shared material alone.
                mat = new Material(rend.material);
                if (mat != null)
                {
                    if (isTopStar)
                        mat.color = AppManager.Instance.StarTopColor;
                    else
                        mat.color = AppManager.Instance.StarBottomColor;

                    rend.material = mat;
                    initialColor = mat.color;
                }
            }

            initialScale = transform.localScale;
            AllStars.Add(this);
        }

        private void OnDestroy()
        {
            if (AllStars.Contains(this))
                AllStars.Remove(this);
        }

        // Update is called once per frame
        void Update()
        {
            if (AppManager.Instance.IsPaused)
                return;
        }

        private void FixedUpdate()
        {
            if (AppManager.Instance.IsPaused)
                return;

            float dist = transform.position.z - AppManager.Instance.CameraToFollow.transform.position.z;
            float targetDist = transform.position.z - AppManager.Instance.Target.transform.position.z;
            float szp = transform.position.z;

            // Scale follows TargetSize until the star is scored; after that only the size fade
            // below changes it.
            if (!hasWon && !hasFailed)
                transform.localScale = initialScale * Variables.Instance.TargetSize;


            // Speed depends on targetDist in three zones. Farther than 2, it is SquatSpeed/20 per
            // step. More than 1 past the target, it is SquatSpeed/30 * (1/SquatSpeed), which is
            // 1/30. In between, it is a lerp with t = (2 - targetDist)/3. E.g. SquatSpeed 1.15 at
            // targetDist 0.5 gives t = 0.5, halfway between 0.0575 and 0.0333, about 0.0454.
            if (targetDist > 2)
                transform.position += new Vector3(0, 0, -Variables.Instance.SquatSpeed / 20);
            else if (targetDist < -1)
                transform.position += new Vector3(0, 0, -Variables.Instance.SquatSpeed / 30 * (1f / Variables.Instance.SquatSpeed));
            else
            {
                var v1 = Variables.Instance.SquatSpeed / 20;
                var v2 = Variables.Instance.SquatSpeed / 30 * (1f / Variables.Instance.SquatSpeed);
                var vv = Mathf.Lerp(v1, v2, (-targetDist + 2) / 3);
                transform.position += new Vector3(0, 0, -vv);
            }


            // The hit test runs from 0.125 on and the miss test below only from 0.1. This leaves a
            // few steps in which a star that moves into range still counts as a hit. The hit
            // radius is the target's x scale divided by 2.85.
            if (targetDist <= 0.125f && !hasFailed && !hasWon)
            {
                Vector2 targPos = new Vector2(AppManager.Instance.Target.transform.position.x, AppManager.Instance.Target.transform.position.y);
                Vector2 starPos = new Vector2(transform.position.x, transform.position.y);

                var distance = Vector2.Distance(targPos, starPos);
                if (distance < AppManager.Instance.Target.transform.localScale.x / 2.85f)
                {
                    hasWon = true;

                    StartCoroutine(SetColorRoutine(AppManager.Instance.WinColor));

                    // The squat sound plays only for the squat's last star, and only if no star of
                    // that squat was missed.
                    if (IsLastStarOfSquat && AppManager.Instance.DicSquats[SquatNumber - 1])
                    {
                        AppManager.Instance.PlaySoundWinSquat();
                        AppManager.Instance.SetTargetWin();
                    }
                    else
                    {
                        AppManager.Instance.PlaySoundWin();
                        AppManager.Instance.SetTargetWin();
                    }

                    AppManager.Instance.Score++;
                }
            }

            if (targetDist <= 0.1f && !hasWon && !hasFailed)
            {
                StartCoroutine(SetColorRoutine(AppManager.Instance.FailColor));
                hasFailed = true;

                AppManager.Instance.PlaySoundFail();
                AppManager.Instance.Failed++;

                AppManager.Instance.SetTargetFail();

                // Marks the whole squat as failed, which later blocks the squat sound and the
                // successful-squat count.
                AppManager.Instance.DicSquats[SquatNumber - 1] = false;
            }

            // Fades in over the first 1.5 units after spawn with alpha = (DistanceSpawn - z)/1.5,
            // e.g. 0.75 units in gives 0.5.
            if(szp > AppManager.Instance.DistanceSpawn - 1.5f)
            {
                float dd = (AppManager.Instance.DistanceSpawn - szp) / 1.5f;
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, dd);
            }
            else if(mat.color.a < 0.999f)
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 1);

            if (dist < AppManager.Instance.DistanceFadeAlpha)
            {
                // d runs from 0 at DistanceFadeAlpha to 1 at DistanceFadeAlphaEnd, e.g. 3 and 1
                // with dist 2 give d = 0.5 and alpha 0.5; this overrides the spawn fade.
                var d = 1 - (dist - AppManager.Instance.DistanceFadeAlphaEnd) / (AppManager.Instance.DistanceFadeAlpha - AppManager.Instance.DistanceFadeAlphaEnd);
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 1 - d);
            }

            if (dist < AppManager.Instance.DistanceFadeSize && AppManager.Instance.StarSizeFade)
            {
                var d = 1 - (dist - AppManager.Instance.DistanceFadeSizeEnd) / (AppManager.Instance.DistanceFadeSize - AppManager.Instance.DistanceFadeSizeEnd);
                // Overrides the scale set above while the size fade is on.
                var s = Mathf.Lerp(initialScale.x, AppManager.Instance.StarSizeFadeVal * initialScale.x, d) * Variables.Instance.TargetSize;
                transform.localScale = new Vector3(s, s, s);
                // The offset grows exponentially, from about 0.004 per step at d = 0 to about
                // 0.030 at d = 1, and adds up over the steps; x drifts right for hits and left
                // otherwise.
                var y = (Mathf.Exp((d * 2) + 2) * 0.00055f);
                transform.position = new Vector3(transform.position.x + ((y / 1.5f) * (hasWon ? 1 : -1)), transform.position.y + y, transform.position.z);
            }

            if (dist < AppManager.Instance.DistanceFadeAlphaEnd && dist < AppManager.Instance.DistanceFadeSizeEnd && !isDestroyed)
            {
                // Destroy takes effect only after the current frame, and FixedUpdate can run more
                // than once per frame, so the flag keeps the squat counts from being added twice.
                isDestroyed = true;
                Destroy(gameObject);
                if (IsLastStarOfSquat)
                {
                    AppManager.Instance.TotalSquats++;
                    if (AppManager.Instance.DicSquats[SquatNumber - 1]) AppManager.Instance.SuccessfulSquats++;
                }
            }
        }

        IEnumerator SetColorRoutine(Color toColor)
        {
            var fromColor = mat.color;
            // 40 steps of 0.0125 s, with t going from 0 to 0.975; alpha is read from the material
            // on every step, so the distance fades keep working meanwhile.
            for (int i = 0; i < 40; i++)
            {
                mat.color = Color.Lerp(new Color(fromColor.r, fromColor.g, fromColor.b, mat.color.a),
                    new Color(toColor.r, toColor.g, toColor.b, mat.color.a), 0.025f * i);
                yield return new WaitForSeconds(0.0125f);
            }
        }
    }
}
