/*
 * Moves the object through the waypoints in points in a loop, pausing at each stop for an entry of
 * timeBetweenPoints. One coroutine, started from Start, does all the work on physics steps. It
 * snaps the object onto a reached waypoint, waits, then flies toward the next with a speed that
 * rises and falls along the leg. The Animator's IsPaused flag is set during waypoint waits and, if
 * enabled, during random gliding spells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr
{
    public class FlyingAI : MonoBehaviour
    {
        [SerializeField] private Animator anim;
        [SerializeField] private Transform[] points;
        [SerializeField] private float[] timeBetweenPoints;
        [SerializeField] private float speed = 1;
        [SerializeField] private bool rotateTowardsPoints = true;
        [SerializeField] private bool planeRandomly = false;
        [SerializeField] private int planeFrequency; /// /1000

        float timer;
        Vector3 dir;
        float sp;

        // Start is called before the first frame update
        void Start()
        {
            // Both arrays are read with the same index, so the coroutine starts only when they are
            // the same length; otherwise the object never moves.
            if (points.Length > 0 && timeBetweenPoints.Length == points.Length)
                StartCoroutine(FlyingCoroutine());
        }

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;
        }

        void FixedUpdate()
        {

        }

        IEnumerator FlyingCoroutine()
        {
            int cptFrame = 0;
            int cptPoints = 0;
            int cptPlaning = 0;

            // Starting at the current position makes the first arrival check pass at once, so the
            // first leg heads for points[0] after waiting timeBetweenPoints[0].
            var nextPoint = transform.position;
            float initialDist = 0;

            while (true)
            {
                // Si la distance entre la position actuelle du personnage et le point est inférieur à "Vitesse actuelle * 2" (il va dépasser)
                if (Vector3.Distance(transform.position, nextPoint) < speed * 0.01f * 2)
                {
                    ///On set la position sur le point actuel
                    var _cpt = cptPoints % points.Length;
                    transform.position = nextPoint;

                    ///Calculer la nouvelle direction ici
                    nextPoint = points[_cpt].position;

                    ///On met le personnage en pause quelques secondes
                    anim.SetBool("IsPaused", true);
                    // The wait is taken from the waypoint about to be flown to, not the one just
                    // reached.
                    yield return new WaitForSeconds(timeBetweenPoints[_cpt]);
                    anim.SetBool("IsPaused", false);

                    initialDist = Vector3.Distance(transform.position, nextPoint);
                    // Keeps the division below from being by zero when two consecutive waypoints
                    // coincide.
                    if (Mathf.Abs(initialDist) < 0.01f)
                        initialDist = 1;

                    cptPoints++;
                }

                // Direction and speed are refreshed only every 50 physics steps, starting with the
                // first step.
                if (cptFrame % 50 == 0)
                {
                    dir = (nextPoint - transform.position).normalized;
                    var cdist = Vector3.Distance(transform.position, nextPoint);
                    // x goes from -0.5 at departure to 0.5 on arrival, so sp = speed*exp(-6x²) is
                    // full speed at mid-leg and about 0.22*speed at each end; e.g. speed 1 gives
                    // about 0.0022 units per step at departure.
                    var x = ((initialDist - cdist) / initialDist) - .5f; /// Entre -.5 et .5
                    sp = speed * Mathf.Exp(-(x * 3 * (x * 2)));
                }

                // Each step moves at most speed*0.01, which is half the distance the arrival check
                // uses.
                transform.Translate(dir * sp * 0.01f, Space.World);

                if (rotateTowardsPoints)
                    transform.rotation = Quaternion.LookRotation(nextPoint - transform.position);

                if(planeRandomly)
                {
                    if(cptPlaning == 0)
                    {
                        anim.SetBool("IsPaused", false);
                        // Random.Range with ints never returns 1001, so a glide starts with
                        // probability planeFrequency/1001 per step; it lasts 50 to 174 steps.
                        if (Random.Range(0, 1001) < planeFrequency)
                        {
                            cptPlaning = Random.Range(50, 175);
                            anim.SetBool("IsPaused", true);
                        }
                    }
                    else
                        cptPlaning--;
                }

                cptFrame++;
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
