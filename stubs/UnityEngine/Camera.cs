// Stand-in for Unity's Camera: an orthographic view placed by its transform, mapping world points to the 1280x720 screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth,
                (local.y / orthographicSize + 1f) * 0.5f * pixelHeight,
                local.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect,
                (position.y / pixelHeight * 2f - 1f) * orthographicSize,
                position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
