// Stands in for the FingerGestures drag gesture, received through the OnGestureDrag message.
public class DragGesture : ContinuousGesture
{
}
