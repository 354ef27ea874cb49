// Stands in for the FingerGestures pinch gesture, received through the OnGesturePinch message.
public class PinchGesture : ContinuousGesture
{
    public float Delta;
}
