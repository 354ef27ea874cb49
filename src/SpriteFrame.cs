using System;
using System.Collections.Generic;

// One animation of a SpriteAtlas: per frame the sprite index, its time and its event.
[Serializable]
public class SpriteFrame
{
    public List<int> mFrames = new List<int>();
    public List<float> mTimes = new List<float>();
    public List<FrameEvent> mEvents = new List<FrameEvent>();
}
