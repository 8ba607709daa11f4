/*
 * Adds nothing to Joystick; it is the base behaviour under its own component type.
 */
using UnityEngine;

public class FixedJoystick : Joystick
{
    
}
