// Stand-in for UnityEngine.Camera: an orthographic camera the size of the Screen; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        private float UnitsPerPixel()
        {
            return Screen.height == 0 ? 0f : orthographicSize * 2f / Screen.height;
        }

        // Screen pixels (origin bottom-left) to the world, in the camera's plane at the given depth.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Always orthographic: fieldOfView is ignored, whereas Unity projects through the
            // frustum for a perspective camera, where z sets the distance.
            float k = UnitsPerPixel();
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * k, (position.y - Screen.height / 2f) * k, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float k = UnitsPerPixel();
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (k == 0f)
                return Vector3.zero;
            return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.forward);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }
    }
}
