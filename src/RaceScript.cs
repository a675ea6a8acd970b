using SWS;
using UnityEngine;

/// <summary>
/// Sits on a race's finish and counts the racers that reach it, so rank is the place the rider
/// takes on arrival.
/// </summary>
public class RaceScript : MonoBehaviour
{
    public int rank = 1;

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.GetComponent<splineMove>() != null)
        {
            rank++;
        }
    }
}
