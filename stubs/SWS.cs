// Stand-in for the Simple Waypoint System's splineMove, an asset-store package: with no designed
// path here, a started mover runs along its object's forward line.
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        public bool onStart;
        public float speed;

        public void ChangeSpeed(float value) => speed = value;

        void Update()
        {
            if (onStart)
            {
                transform.position += transform.forward * (speed * Time.deltaTime);
            }
        }
    }
}
