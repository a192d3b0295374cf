/*
 * Keeps the target at a fixed depth while it follows the camera in x and y and scales with the
 * target size setting. It uses its own copy of the material and sets the neutral color once.
 */
using UnityEngine;

namespace solvira.squatvr
{
    public class TargetController : MonoBehaviour
    {
        private bool targetColorIsSet;

        private void Awake()
        {
            var rend = GetComponent<Renderer>();
            if (rend != null && rend.material != null)
            {
                rend.material = new Material(rend.material);
            }
        }

        void Start()
        {
            // The depth is set only here; FixedUpdate changes only x and y.
            transform.position = new Vector3(0, 0, AppManager.Instance.DistanceTarget);
        }

        // Update is called once per frame
        void Update()
        {
            if (!targetColorIsSet)
            {
                AppManager.Instance.SetTargetNeutral();
                targetColorIsSet = true;
            }
        }

        private void FixedUpdate()
        {
            // Width and height are TargetSize * TargetCoefSize; Star divides this x scale by 2.85
            // to get its hit radius.
            transform.localScale = new Vector3(Variables.Instance.TargetSize * AppManager.Instance.TargetCoefSize, Variables.Instance.TargetSize * AppManager.Instance.TargetCoefSize, 1);

            transform.position = new Vector3(AppManager.Instance.CameraToFollow.position.x, AppManager.Instance.CameraToFollow.position.y, transform.position.z);
        }
    }
}
