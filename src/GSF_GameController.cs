using System;
using UnityEngine;

/// <summary>
/// Holds the rules of every level; the scene fills Levels, and the rider reads the entry of the
/// level being played.
/// </summary>
public class GSF_GameController : MonoBehaviour
{
    public Level[] Levels;

    [Serializable]
    public class Level
    {
        public bool isScoreBased, isRace, isTimeBased;
        public int TotalScore, TotalRacers;
        public GameObject FinishPoint;
    }
}
