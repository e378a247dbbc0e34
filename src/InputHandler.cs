/*
 * Holds one frame of movement axes and aim and fire flags for a ship.
 */
using UnityEngine;

public class InputHandler
{
    public float vertical;
    public float horizontal;

    public bool aiming;
    public bool fire;
}
