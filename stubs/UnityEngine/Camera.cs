// Stand-in for Unity's Camera: its view settings; Camera.main is the first live camera tagged MainCamera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;

        public static Camera main
        {
            get
            {
                foreach (Component component in PlayerLoop.components)
                {
                    if (component is Camera camera && camera.live && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }
    }
}
