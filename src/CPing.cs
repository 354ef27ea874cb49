/*
 * Measures ICMP round-trip latency to named hosts. CPing is a lazily created singleton that keeps
 * one PingInfo per address, keyed by the address string's hash code. Ping creates that PingInfo
 * and starts its first send. Each reply is handled by PingCompletedEventHandler, which records a
 * time or a loss and calls PingHost again until the run ends. Analysis then computes the
 * statistics, and bDone is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Net.NetworkInformation;

public class PingInfo
{
	public string address = string.Empty;
	public int timeOut = 10000;
	public int pingCount = 3;
	public bool bDone = false;
	public bool bEnabled = true;

	private int loss = 0; //数据包丢失个数
	private int lossRate = 0; //数据丢失率
	private int minTime = 0; //最短时间
	private int maxTime = 0; //最长时间
	private int average = 0; //平均值
	private int sendCount = 0; //发送数据包个数
	private List<int> RoundtripTime = new List<int>(); //往返时间

	public int Loss { get { return loss;} }
	public int LossRate { get { return lossRate; } }
	public int Average { get { return average; } }
	public int MinTime { get { return minTime;} }
	public int MaxTime { get { return maxTime;} }

	public PingInfo()
	{
		// Chained assignment: timeOut becomes 10000 and minTime copies it, so any reply under
		// 10000 ms replaces minTime on the first success.
		minTime = timeOut = 10000;
		pingCount = 3;
		maxTime = average = sendCount = lossRate = loss = 0;
		bDone = false;
		bEnabled = true;
		RoundtripTime.Clear();
	}

	public void PingHost()
	{
		// Only successful replies count toward pingCount, so a lost packet leads to another send
		// rather than ending the run, until pingCount packets have been lost.
		if(RoundtripTime.Count >= pingCount)
			return;
		bDone = false;
		Ping ping = new Ping();
		PingOptions pingOpt = new PingOptions();
		pingOpt.DontFragment = true;
		//发送事件
		ping.PingCompleted += new PingCompletedEventHandler(PingCompletedEventHandler);

		// A fixed 31-byte ASCII payload is sent with DontFragment, so each packet travels as a
		// single unfragmented datagram.
		byte[] buffer = Encoding.ASCII.GetBytes("abcdefghijklmnopqrstuvwxyz12345");
		// sendCount counts attempts, including lost ones; Analysis uses it as the loss-rate
		// denominator.
		sendCount ++;
		ping.SendAsync(address, timeOut, buffer, pingOpt, null);
	}

	private void PingCompletedEventHandler(object sender, System.Net.NetworkInformation.PingCompletedEventArgs e)
	{
		// A missing reply ends the run at once. If fewer than pingCount packets were sent,
		// Analysis clears bEnabled instead of producing statistics.
		if(e == null || e.Reply == null)
		{
			Debug.LogWarning("Local ICMP SocketException");
			Analysis(); //计算数据
			bDone = true;
			return;
		}

		IPStatus status = e.Reply.Status; //PING 返回状态 目标地址错误整理ICMP数据报发送失败等
		// These three statuses mean the target rejects ICMP, so the run stops instead of counting
		// a loss and retrying.
		if( status == IPStatus.DestinationProtocolUnreachable || status == IPStatus.DestinationProhibited || status == IPStatus.DestinationPortUnreachable)
		{
			Debug.LogWarning("Target Address[" + address + "] ICMP Invalid");
			Analysis(); //计算数据
			bDone = true;
			return;
		}

		if(status != IPStatus.Success)//如果返回状态不成功，则为丢包
		{
			loss ++;
			Debug.LogWarning("Target Address[" + address + "] Error ! Status:" + status);
		}
		else
		{
			int time = (int)e.Reply.RoundtripTime;
			//获取主机延迟时间
			if(time < minTime)
				minTime = time;//最小时间
			if(time > maxTime)
				maxTime = time; //最大时间
			RoundtripTime.Add(time); //添加往返时间
			Debug.Log("From " + e.Reply.Address + " Time=" + time + "ms");
		}

		// The run ends when pingCount replies or pingCount losses are reached. For example, with
		// pingCount 3, one loss and three replies means four sends.
		if(RoundtripTime.Count < pingCount && loss < pingCount)
			PingHost();
		else
		{
			Analysis(); //计算数据
			bDone = true;
		}
	}

	private void Analysis()
	{
		// For four sends with one loss, lossRate = 100/4 = 25. Replies of 10, 20 and 31 ms give an
		// average of 61/3 = 20 under integer division.
		if(sendCount >= pingCount) //如果数据包发送正确
		{
			int sum = 0;
			int count = RoundtripTime.Count;
			foreach(int time in RoundtripTime)
				sum += time;
			// If every packet was lost, count is 0, and this guard leaves average at 0 instead of
			// dividing by zero.
			average = count > 0 ? sum / count : 0; //计算平均时间
			//计算数据包丢失率
			lossRate = (loss * 100) / sendCount; //丢失个数*100/总发送数

			Debug.Log("[" + address + "]" + "Ping info\tPacket: Send = " + sendCount + ", Recv= " + count + ", Lose = " + loss + " (" + LossRate+"%Loss)," +
			                  "\nShortest = " + MinTime + "ms, Longest = " + MaxTime + "ms, Average = " + Average + "ms");
		}
		else //数据包发送错误
			bEnabled = false;

	}
}


public class CPing {

	/// <summary>
	/// Destroy nulls this field, so the next Instance access starts with an empty map.
	/// </summary>
	private static CPing m_Instance;
	private Dictionary<int, PingInfo> pingMgr = new Dictionary<int, PingInfo>();

	private CPing(){ }

	public static CPing Instance
	{
		get
		{
			if(m_Instance == null)	
				m_Instance = new CPing();
			return m_Instance;
		}
	}

	public static void Destroy()
	{
		m_Instance = null;
	}

	public void Ping(string tarAddr)
	{
		// Calling Ping again with an address already in the map sends nothing, and its finished
		// results stay as they were.
		int tarCount = tarAddr.GetHashCode();
		if(!pingMgr.ContainsKey(tarCount))
		{
			//==开始ping
			PingInfo pingInfo = new PingInfo();
			pingInfo.address = tarAddr; //保存目标IP地址
			pingMgr.Add(tarCount, pingInfo);
			pingInfo.PingHost();
		}
	}

	//外部通过IP串HashCode获取连接信息
	public void GetPingInfo(string addr)
	{
		int tarCount = addr.GetHashCode();
		PingInfo info = null;
		pingMgr.TryGetValue(tarCount, out info);
		if(info!=null && info.bDone)
		{
		}
			
	}
}
