/*
 * Toggles the Animator's IsSleeping flag on a random cycle: awake for 7 to 12 seconds, then asleep
 * for 7 to 12, repeating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr
{
    public class TurtleAI : MonoBehaviour
    {
        [SerializeField] private Animator anim;
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(TurtleCoroutine());
        }

        // Update is called once per frame
        void Update()
        {

        }

        IEnumerator TurtleCoroutine()
        {
            // Tested once per cycle, so the loop stops when the Animator reference is null, and
            // never runs if none is assigned.
            while (anim != null)
            {
                yield return new WaitForSeconds(7 + Random.value * 5);
                anim.SetBool("IsSleeping", true);
                yield return new WaitForSeconds(7 + Random.value * 5);
                anim.SetBool("IsSleeping", false);
            }
        }
    }
}
