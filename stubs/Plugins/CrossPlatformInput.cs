// Stand-in for the Standard Assets cross-platform input (UnityStandardAssets.CrossPlatformInput): reads the engine's Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        // The host sets the engine's Input; on-screen controls are not modelled, so these read it directly.
        public static float GetAxis(string name)
        {
            return Input.GetAxis(name);
        }

        public static bool GetButton(string name)
        {
            return Input.GetButton(name);
        }

        public static bool GetButtonDown(string name)
        {
            return Input.GetButtonDown(name);
        }
    }

    // The on-screen drag pad; only its sensitivities are used.
    public class TouchPad : MonoBehaviour
    {
        public float Xsensitivity = 1f;
        public float Ysensitivity = 1f;
    }
}
