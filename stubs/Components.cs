// A plain stand-in for the Unity engine: the components that src/ reads and writes. They hold
// values only; nothing is simulated or drawn.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class WheelCollider : Component
    {
        public float steerAngle;
        public float motorTorque;

        /// <summary>
        /// The collider's world position, and its world rotation turned by steerAngle about its up
        /// axis.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetPositions(Vector3[] newPositions)
        {
            System.Array.Copy(newPositions, positions, System.Math.Min(newPositions.Length, positions.Length));
        }
    }

    public class Camera : Behaviour
    {
        public float depth;
    }

    public static class Time
    {
        /// <summary>
        /// Seconds of game time; the player loop advances it by fixedDeltaTime each physics step.
        /// </summary>
        public static float time;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Application
    {
        public static bool quitRequested;

        /// <summary>
        /// Asks the player loop to end after this step.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene that the player loop loads at the end of this step, or null.
        /// </summary>
        public static string sceneToLoad;

        public static Scene GetActiveScene()
        {
            return new Scene { name = "Main" };
        }

        public static void LoadScene(string sceneName)
        {
            sceneToLoad = sceneName;
        }
    }
}

namespace UnityEngine.UI
{
    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        private float fill = 1f;

        /// <summary>
        /// Kept within 0..1, as Unity does.
        /// </summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = System.Math.Clamp(value, 0f, 1f); }
        }
    }
}
