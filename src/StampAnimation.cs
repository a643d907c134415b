/*
 * Four named animation states for a stamp, starting from IDLE.
 */
using UnityEngine;

public enum StampAnimation
{
        IDLE,
        OUT,
        PLACED,
        MAIN
}
