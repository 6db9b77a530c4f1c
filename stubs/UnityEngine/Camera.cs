// Stand-in for Unity's Camera: it keeps its settings, and maps points with a plain orthographic
// projection over the screen (Screen.width x Screen.height), centred on the camera's position
// (rotation ignored). Nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>The first enabled camera in the loaded scenes tagged "MainCamera", else any.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled)
                    {
                        continue;
                    }
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                    any = any ?? c;
                }
                return any;
            }
        }

        private float HalfWidth
        {
            get { return orthographicSize * pixelWidth / pixelHeight; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = position - transform.position;
            return new Vector3((p.x / HalfWidth + 1f) * 0.5f * pixelWidth, (p.y / orthographicSize + 1f) * 0.5f * pixelHeight, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x * 2f - 1f) * HalfWidth, c.y + (position.y * 2f - 1f) * orthographicSize, c.z + position.z);
        }
    }
}
