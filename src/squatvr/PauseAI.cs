/*
 * Toggles the Animator's IsPaused flag on a random cycle: 2 to 7 seconds running, then 4 to 8
 * seconds paused, repeating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace solvira.squatvr
{
    public class PauseAI : MonoBehaviour
    {
        [SerializeField] private Animator anim;

        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(AnimationCoroutine());
        }

        // Update is called once per frame
        void Update()
        {

        }

        IEnumerator AnimationCoroutine()
        {
            // Checked once per cycle, so the loop ends when the Animator reference is null.
            while (anim != null)
            {
                yield return new WaitForSeconds(2 + Random.value * 5);
                anim.SetBool("IsPaused", true);
                yield return new WaitForSeconds(4 + Random.value * 4);
                anim.SetBool("IsPaused", false);
            }
        }
    }
}
