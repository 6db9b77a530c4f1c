/*
 * Scales the background with the camera's orthographic size, never below the size given by
 * minSize. For example, a size of 8 gives 8 * 0.2 = 1.6, and a size of 3 is raised to 5, giving
 * 1.0.
 */
using UnityEngine;

namespace Match3Engine
{
    public class BackgroundScaler : MonoBehaviour
    {
        public Camera targetCamera;
        public float minSize = 5f;
        public float multiplier = 0.2f;

        private void LateUpdate()
        {
            transform.localScale = Vector3.one * Mathf.Max(minSize, targetCamera.orthographicSize) * multiplier;
        }
    }
}
