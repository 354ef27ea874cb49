// Stands in for the FingerGestures library: only the finger type that gestures carry.
public class FingerGestures
{
    public class Finger
    {
        public int Index;

        public Finger(int nIndex)
        {
            Index = nIndex;
        }
    }
}
