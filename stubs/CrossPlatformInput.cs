// Stand-in for Standard Assets' CrossPlatformInputManager: reads the same virtual axes as
// UnityEngine.Input; no on-screen sticks are drawn here.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => Input.GetAxis(name);
        public static bool GetButtonDown(string name) => Input.GetButtonDown(name);
    }
}
