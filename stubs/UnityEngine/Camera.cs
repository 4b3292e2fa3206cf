// Stand-in for Unity's engine (UnityEngine.Camera): an orthographic camera looking along +z over the
// Screen; Camera.main is the camera of the object tagged "MainCamera".
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                var go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        // The screen's height spans 2 * orthographicSize world units, centred on the camera.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Ray(new Vector3(c.x + (pos.x - Screen.width / 2f) * unit, c.y + (pos.y - Screen.height / 2f) * unit, c.z), new Vector3(0, 0, 1));
        }
    }
}
