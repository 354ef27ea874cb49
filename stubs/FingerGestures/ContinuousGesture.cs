// Stands in for the FingerGestures gesture base: phase, position and the fingers of a gesture.
using UnityEngine;

public class ContinuousGesture
{
    public ContinuousGesturePhase Phase;
    public Vector2 Position;
    public FingerGestures.Finger[] Fingers = new FingerGestures.Finger[0];
}
