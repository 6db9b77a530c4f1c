/*
 * The camera that looks at the board: FitField frames a new board (hidden until shown), ShowField
 * reveals it once the level's intro is over; IsFieldShown tells the tutorials the board is up.
 * WorldToScreenPoint maps a world point through it.
 */
using UnityEngine;

namespace Match3Engine
{
    public class FieldCamera : MonoSingleton<FieldCamera>
    {
        public Camera camera;
        /// <summary>World units kept free around the board.</summary>
        public float margin = 1f;

        public bool IsFieldShown { get; private set; }

        protected override void Init()
        {
            base.Init();
            if (camera == null)
            {
                camera = GetComponent<Camera>();
            }
            if (camera == null)
            {
                camera = gameObject.AddComponent<Camera>();
            }
            camera.orthographic = true;
        }

        public void FitField(float width, float height)
        {
            IsFieldShown = false;
            float aspect = (float)Screen.width / Mathf.Max(1, Screen.height);
            camera.orthographicSize = Mathf.Max(height / 2f + margin, (width / 2f + margin) / Mathf.Max(0.01f, aspect));
            Vector3 centre = FieldAssistant.main != null ? FieldAssistant.main.transform.position : Vector3.zero;
            camera.transform.position = new Vector3(centre.x, centre.y, camera.transform.position.z);
        }

        /// <summary>A world point on the screen, through the field camera.</summary>
        public static Vector3 WorldToScreenPoint(Vector3 position)
        {
            return Instance.camera.WorldToScreenPoint(position);
        }

        public void ShowField()
        {
            IsFieldShown = true;
        }
    }
}
