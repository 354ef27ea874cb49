/*
 * Stores a frame animation as two parallel Unity-serializable lists: sprites and per-frame
 * durations. The constructors, Add, Insert and SetData keep count equal to the sprite count. The
 * indexed getters and setters ignore out-of-range indexes, and durations default to 0.2 per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class FrameData
{
	[SerializeField]
	public List<Sprite> Frames = new List<Sprite>();
	[SerializeField]
	public List<float> Times = new List<float>();

	public int count;

	public FrameData()
	{
		count = 0;
	}

	/// <summary>
	/// Every sprite gets the default 0.2 duration, so three sprites give Times of 0.2, 0.2, 0.2 and
	/// a count of 3.
	/// </summary>
	public FrameData(Sprite[] sprite)
	{
		Frames.Clear();
		Frames.AddRange(sprite);
		foreach (Sprite s in sprite)
		{
			Times.Add(0.2f);
		}
		count = sprite.Length;
	}


	/// <summary>
	/// Both arrays are copied in as given, and count follows the sprite array's length.
	/// </summary>
	public FrameData(Sprite[] sprite, float[] time)
	{
		Frames.Clear();
		Frames.AddRange(sprite);
		Times.Clear();
		Times.AddRange(time);

		count = sprite.Length;
	}

	~FrameData()
	{

		for (int i = 0; i < Frames.Count; i++)
		{
			Frames[i] = null;
		}
		Frames.Clear();
		Frames = null;
		Times.Clear();
		Times = null;
	}

	/// <summary> 
	/// 通过Index获取Frames 
	/// </summary>  
	public Sprite GetSpriteByIndex(int index)
	{
		// An out-of-range index returns null rather than throwing.
		if (index >= 0 && index < Frames.Count)
		{
			return Frames[index];
		}
		return null;
	}
	/// <summary> 
	/// 通过Index设置Frames 
	/// </summary>  
	public void SetSpriteByIndex(int index, Sprite sprite)
	{
		if (index >= 0 && index < Frames.Count)
		{
			Frames[index] = sprite;
		}
	}
	/// <summary> 
	/// 通过Index获取Times 
	/// </summary>  
	public float GetTimeByIndex(int index)
	{
		if (index >= 0 && index < Frames.Count)
		{
			return Times[index];
		}
		return 0;
	}
	/// <summary> 
	/// 通过Index设置Times 
	/// </summary>  
	public void SetTimeByIndex(int index, float time)
	{
		if (index >= 0 && index < Times.Count)
		{
			Times[index] = time;
		}
	}
	/// <summary> 
	/// 添加帧数据 
	/// </summary>   
	public void Add(Sprite sprite, float time = 0.2f)
	{
		Frames.Add(sprite);
		Times.Add(time);
		count = Frames.Count;
	}
	/// <summary> 
	/// 插入帧数据 
	/// </summary>   
	public void Insert(int index, Sprite sprite, float time = 0.2f)
	{
		// List.Insert throws ArgumentOutOfRangeException when index is negative or greater than
		// the current count; an index equal to count appends.
		Frames.Insert(index, sprite);
		Times.Insert(index, time);
		count = Frames.Count;
	}
	/// <summary> 
	/// 设置帧数据Sprite 
	/// </summary>   
	public void SetSprite(int index, Sprite sprite)
	{
		if (index >= 0 && index < Frames.Count)
		{
			Frames[index] = sprite;
		}
	}
	/// <summary> 
	/// 设置帧数据Time 
	/// </summary>   
	public void SetTime(int index, float time)
	{
		if (index >= 0 && index < Times.Count)
		{
			Times[index] = time;
		}
	}
	/// <summary> 
	/// 设置帧数据 
	/// </summary>   
	public void SetData(Sprite[] sprite, float[] time)
	{
		Frames.Clear();
		Frames.AddRange(sprite);
		Times.Clear();
		Times.AddRange(time);

		count = sprite.Length;
	}
	/// <summary> 
	/// 获取帧时间 
	/// </summary>   
	public float[] GetTime()
	{
		// ToArray returns a new array, so changing it leaves Times untouched.
		return Times.ToArray();
	}
	/// <summary> 
	/// 获取帧动画 
	/// </summary>   
	public Sprite[] GetSprite()
	{
		return Frames.ToArray();
	}
}
