/// <summary>
/// Provides a lazily created singleton with two independent byte transforms. The first is a
/// reversible per-byte shift. The second is an LZO1X-style LZ77 compressor and decompressor.
/// lzo_compress hands inputs over 13 bytes to _do_compress, which walks the input with a 16384-slot
/// hash table of recent positions and emits literal runs and back-references. It then appends the
/// uncoded tail as literals and ends the stream with 17, 0, 0. lzo_decompress reads that stream
/// back, using boolean flags to jump between its literal and match states. The hash table lives on
/// the instance and is shared by every compress call.
/// </summary>
class CTEncrypt
{
	private static CTEncrypt m_Instance;
	/// <summary>
	/// Maps a 14-bit hash of four input bytes to the last input position seen with that hash; -1
	/// marks an empty slot.
	/// </summary>
	private int[] dict = new int[16384];
	
	private CTEncrypt()
	{
		for (int i = 0; i < 16384; ++i)
		{
			dict[i]=  -1;
		}
	}
	
	public static CTEncrypt Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CTEncrypt();
			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Drops the singleton reference, so the next Instance access builds a fresh table filled with
	/// -1.
	/// </summary>
	public static void Destroy()
	{
		m_Instance = null;
	}
	
	~CTEncrypt()
	{
		dict = null;
	}
	
	/// <summary>
	/// Example: 0x00 becomes 0x01, then 0xFE. Decode_ShiftByte undoes the steps in reverse order,
	/// turning 0xFE into 0x01 and then 0x00. Byte arithmetic wraps, so 0xFF maps to 0x00 and back.
	/// </summary>
	public void Code_ShiftByte(ref byte[] in1, int nInLength)
	{
		for (int i = 0; i < nInLength; i++)
		{
			++in1[i];
			in1[i] ^= 0XFF;
		}
			
	}

	public void Decode_ShiftByte(ref byte[] in1, int nStart, int nInLength)
	{
		for (int i = nStart; i < nStart + nInLength; i++)
		{
			in1[i] ^= 0XFF;
			--in1[i];
		}
	}

	/// <summary>
	/// Needs nInLength above 13, since probing starts at ip 4, reads up to ip+3 and stops 13 bytes
	/// short of the end. out_len receives the bytes written. The return value counts the input
	/// bytes at the end still unwritten, which the caller must emit as literals.
	/// </summary>
	public int _do_compress(ref byte[] in1, int nInLength, ref byte[] out1, ref int out_len)
	{
		int ip;
		int op, ii;
		int lit;
		int in_end = nInLength;
		int ip_end = in_end - 13; // 13-20bit
		op = ii = 0;
		ip = 4;
		
		int idx, start;
		uint m_pos;
		
		while (true)
		{
			// Mixes the four bytes at ip and masks the result to 0x3FFF, giving a slot in dict.
			idx = (int)(((((uint)(in1[ip+3] << 6) ^ in1[ip+2]) << 5 ^ in1[ip+1]) << 5 ^ in1[ip]) * 33 >> 5 & 0x3FFF);

			start = dict[idx];
			m_pos = 0;
			bool bFound = false;

			if (start >= 0)
			{
				m_pos = (uint)(ip - start);
				if (m_pos > 0 && m_pos <= 0xbfff)
				{
					// A candidate more than 0x800 back must also match on its fourth byte; failing
					// that, a second slot derived from the first index is tried.
					if (m_pos <= 0x0800 || in1[start+3] == in1[ip+3])
					{
						bFound = true;
					}
					else
					{
						idx = (int)((idx & 0x7ff) ^ 0x201f);

						start = dict[idx];
						if (start >= 0)
						{
							m_pos = (uint)(ip - start);
							if (m_pos > 0 && m_pos <= 0xbfff
							    && (m_pos <= 0x0800 || in1[start+3] == in1[ip+3]))
							{
								bFound = true;
							}
						}
					}
				}
			}

			/* a match */
			if (!(bFound && in1[start] == in1[ip] && in1[start + 1] == in1[ip + 1]
			     && in1[start + 2] == in1[ip + 2]))
			{
				/* literal */
				dict[idx] = ip;
				// No three-byte match here, so the position is stored in the slot and the scan
				// moves on one byte. Bytes from ii stay pending until a match or the end.
				++ip;
				if (ip >= ip_end)
					break;
				continue;
			}

			dict[idx] = ip;
			
			/* literal bytes */
			lit = ip - ii;
			// Pending literals are written before the match. Up to 3 go into the low two bits of
			// the second-last output byte, the previous match's offset byte. Lengths 4..18 take
			// one byte, size - 3. Longer runs take a 0, one 0 per 255 of excess, then the
			// remainder: 300 gives left 282, so 0, 0, 27. The first run is at least 4 long because
			// ip starts at 4.
			if (lit > 0)
			{
				uint size;
				size = (uint)lit;
				if (size <= 3)
				{
					// 第一次可以写小于4的长度
					out1[op-2] |= (byte)size;
				}
				else if (size <= 18)
				{
					// 长度只能用3位表示，故相对第一次只需多压缩3个
					out1[op++] = (byte)(size - 3);
				}
				else
				{
					// 对于大于18个char的长度另外计算
					// 1）记录多出来的长度
					//  先除去最小的18长度
					uint left = size - 18;
					
					//  记录一个引入符
					out1[op++] = (byte)0;
					
					//  每次循环总是要判断left最后是否能用1个byte就可以完成计算
					//  如果可以的话，会把这个char直接置上，并退出循环
					//  否则由于往多里面积累了256，需要再多生出一个delimiter来表示长度
					//  以次类推直到能用一个byte记录完成left
					while (left > 255)
					{
						left -= 255;
						out1[op++] = (byte)0;
					}
					out1[op++] = (byte)left;
				}

				do out1[op++] = in1[ii++]; while (--size > 0);
			}
			
			/* Determine how long the match is, set variable first to
			 * the number of bytes after the minimum match length.
			 */
			ip += 3;
			bool bFlag = false;
			// Compares up to six bytes after the first three; a mismatch means a 3- to 8-byte
			// match, otherwise the match is extended below.
			for (int ix = 0;ix <= 5; ++ix)
			{
				if(in1[start+3+ix] != in1[ip++])
				{
					bFlag = true;
					break;
				}
			}
			
			if(bFlag)
			{
				ip--;
				lit = ip - ii;
				
				// Example: length 4 at distance 100 stores m_pos 99 as bytes 108 and 12. The
				// decoder's t >= 64 branch rebuilds distance 1 + 3 + 96 = 100 and copies 2 + 2
				// bytes.
				if (m_pos <= 0x0800)
				{
					/* m2 max offset = 0x0800 (11 bits) */
					m_pos--;
					out1[op++] = (byte)((((lit - 1) << 5) | ((m_pos & 7) << 2)));
					out1[op++] = (byte)((m_pos >> 3));
				}
				else if (m_pos <= 0x4000)
				{
					/* m3 max offset = 0x4000 (14 bits) */
					m_pos--;
					out1[op++] = (byte)(32 | (lit - 2));
					out1[op++] = (byte)((m_pos & 63) << 2);
					out1[op++] = (byte)((m_pos >> 6));
				}
				else
				{
					/* m4 max offset = 0xbfff (16 bits) */
					m_pos -= 0x4000;
					out1[op++] = (byte)(16 | ((m_pos & 0x4000) >> 11) | (lit - 2));
					out1[op++] = (byte)((m_pos & 63) << 2);
					out1[op++] = (byte)((m_pos >> 6));
				}
			}
			else
			{
				// Extends the match byte by byte, stopping at the end of input. A length beyond 33
				// (near) or 9 (far) uses the same zero-run length form as literals.
				for (int xxxx = in_end, xxxy = start + 9; ip < xxxx && in1[xxxy] == in1[ip]; ++xxxy, ++ip)
				{

				}

				lit = ip - ii;
				if (m_pos <= 0x4000)
				{
					/* 2 byte offset */
					m_pos--;
					if (lit <= 33)
					{
						out1[op++] = (byte)(32 | (lit - 2));
					}
					else
					{
						lit -= 33;
						out1[op++] = (byte)32;
						while (lit > 255)
						{
							lit -= 255;
							out1[op++] = (byte)0;
						}
						out1[op++] = (byte)lit;
					}
				}
				else
				{
					/* 3 byte offset */
					m_pos -= 0x4000;
					if (lit <= 9)
					{
						out1[op++] = (byte)(16 | ((m_pos & 0x4000) >> 11) | (lit - 2));
					}
					else
					{
						lit -= 9;
						out1[op++] = (byte)(16 | ((m_pos & 0x4000) >> 11));
						while (lit > 255)
						{
							lit -= 255;
							out1[op++] = (byte)0;
						}
						out1[op++] = (byte)lit;
					}
				}

				out1[op++] = (byte)((m_pos & 63) << 2);
				out1[op++] = (byte)(m_pos >> 6);
			}

			// ii moves past the match, so the next literal run starts here.
			ii = ip;
			if (ip >= ip_end)
				break;
		}
		
		out_len = op;
		return in_end - ii;
	}
	
	/// <summary>
	/// Writes the stream into out1, which the caller must size, and returns its length. Inputs of
	/// 13 bytes or fewer skip matching and become one literal run.
	/// </summary>
	public int lzo_compress(ref byte[] in1, int nInLength, ref byte[] out1)
	{
		/* 是lzo的长度 */
		int idx = 0;
		uint t = 0;
		int curLength = 0;
		int nEnd = nInLength;
		
		if (nEnd <= 13)
		{
			t = (uint)nEnd;
		}
		else
		{
			t = (uint)_do_compress(ref in1, nInLength, ref out1, ref curLength);
			idx += curLength;
		}
		
		if (t > 0)
		{
			int ii = nInLength - (int)t;
			
			// When nothing precedes the tail and it is at most 238 bytes, one byte 17 + t marks
			// it. Example: 5 bytes give 22, the 5 bytes, then 17, 0, 0. The decoder reads 22,
			// which is above 17, copies the 5 bytes and then meets 17.
			if (idx == 0 && t <= 238)
			{
				out1[idx++] = (byte)(17 + t);
			}
			else if (t <= 3)
			{
				out1[idx-2] |=  (byte)(t);
			}
			else if (t <= 18)
			{
				out1[idx++] = (byte)(t - 3);
			}
			else
			{
				/*  对上面的分析中我们可以得出，
				 *  1）一次最多压缩18个长度，实际上这是一个保守级压缩
				 *  2）对于大于18个长度，－>log2（x）－4/255 其实1个字节就可以完成这个任务了
				 */
				
				/* 记录多出来的长度 */
				uint left = t - 18;/* 先除去最小的18长度 */
				out1[idx++] = (byte)0;/* 记录一个引入符 */
				/* 每次循环总是要判断t最后是否能用1个byte就可以完成计算 */
				/* 如果可以的话，会把这个char直接置上，并退出循环 */
				/* 否则由于往多里面积累了256，需要再多生出一个delimiter来表示长度 */
				while (left > 255)
				{
					left -= 255;
					out1[idx++] = (byte)0;
				}
				out1[idx++] = (byte)left;
			}
			
			do out1[idx++] = in1[ii++]; while (--t > 0);
		}
		// End marker: the decoder reads 17 as a far-match opcode with a zero offset and returns.
		out1[idx++] = 17;
		out1[idx++] = 0;
		out1[idx++] = 0;
		return idx;
	}


	/// <summary>
	/// Decodes from nStartIndex in in1 into out1 starting at index 0 and returns the number of
	/// bytes produced; out1 must already be large enough.
	/// </summary>
	public int lzo_decompress(ref byte[] in1, int nStartIndex, ref byte[] out1)
	{
		int out_len = 0;
		int idx = 0;
		uint t = 0;
		int m_pos = 0;

		bool bSkip = false;
		bool bFlag = false;
		bool bSkip2 = false;
		bool bSkip3 = false;
		bool bSkip4 = false;
		
		// A first byte above 17 is a leading literal run of first - 17 bytes. A run under 4 jumps
		// straight to the literal copy at the end of the inner loop.
		if (in1[nStartIndex + idx] > 17)
		{
			t = (uint)(in1[nStartIndex + idx++] - 17);
			if (t < 4)
				bSkip = true;
			else
			{
				do out1[out_len++] = in1[nStartIndex + idx++]; while (--t > 0);
				bFlag = true;
			}
		}
		
		while (true)
		{
			if( !bSkip)
			{
				if( !bFlag )
				{
					t = (uint)(in1[nStartIndex + idx++]);
					if (t >= 16)
						bSkip2 = true;
					
					if( !bSkip2 )// 老版本
					{
						// An opcode below 16 here is a literal run of t + 3 bytes, and 0 starts a
						// zero-run length. Example: 0, 0, 27 gives t = 255 + 15 + 27 = 297, then 4
						// + 296 = 300 bytes are copied.
						if (t == 0)
						{
							while (in1[nStartIndex + idx] == 0)
							{
								t += 255;
								idx++;
							}
							t += (uint)(15 + in1[nStartIndex + idx++]);
						}
						out1[out_len++] = in1[nStartIndex + idx++];
						out1[out_len++] = in1[nStartIndex + idx++];
						out1[out_len++] = in1[nStartIndex + idx++];
						out1[out_len++] = in1[nStartIndex + idx++];
						if ((t = t - 1) > 0)
						{
							if (t >= 4)
							{
								do
								{
									out1[out_len++] = in1[nStartIndex + idx++];
									out1[out_len++] = in1[nStartIndex + idx++];
									out1[out_len++] = in1[nStartIndex + idx++];
									out1[out_len++] = in1[nStartIndex + idx++];
									t -= 4;
								}
								while (t >= 4);
								if (t > 0)
								{
									do out1[out_len++] = in1[nStartIndex + idx++]; while (--t > 0);
								}
							}
							else
							{
								do out1[out_len++] = in1[nStartIndex + idx++]; while (--t > 0);
							}
						}
					}
				}
				
				if( !bSkip2 )
				{
					bFlag = false;
					t = (uint)(in1[nStartIndex + idx++]);
					
					if (t >= 16)
						bSkip2 = true;
					
					if( !bSkip2 )
					{
						// Right after a literal run, an opcode below 16 is a 3-byte copy from at
						// least 0x801 back.
						m_pos = out_len - 0x801;
						m_pos -= (int)(t >> 2);
						m_pos -= in1[nStartIndex + idx++] << 2;
						out1[out_len++] = out1[m_pos++];
						out1[out_len++] = out1[m_pos++];
						out1[out_len++] = out1[m_pos];
						
						bSkip4 = true;
					}
				}
			}

			while( true )
			{
				if( !bSkip )
				{
					if( !bSkip4 )
					{
						bSkip2 = false;
						// t >= 64 is a short match of length (t >> 5) + 1, with its distance built
						// from three bits of t and the next byte. bSkip3 sends it down the
						// byte-by-byte copy.
						if (t >= 64)
						{
							m_pos = out_len - 1;
							m_pos -= ((int)(t >> 2) & 7);
							m_pos -= in1[nStartIndex + idx++] << 3;
							t = (uint)((t >> 5) - 1);

							bSkip3 = true;
						}
						else if (t >= 32)
						{
							t &= 31;
							if (t == 0)
							{
								while (in1[nStartIndex + idx] == 0)
								{
									t += 255;
									idx++;
								}
								t += (uint)(31 + in1[nStartIndex + idx++]);
							}
							
							m_pos = out_len - 1;
							m_pos -= 
								(in1[nStartIndex + idx++] | (in1[nStartIndex + idx++] << 8)) >> 2;
						}
						else if (t >= 16)
						{
							m_pos = out_len;
							m_pos -= ((int)(t & 8) << 11);
							t &= 7;
							if (t == 0)
							{
								while (in1[nStartIndex + idx] == 0)
								{
									t += 255;
									++idx;
								}
								t += (uint)(7 + in1[nStartIndex + idx++]);
							}
							
							m_pos -= (in1[nStartIndex + idx++] | (in1[nStartIndex + idx++] << 8)) >> 2;
							// A zero offset with bit 3 clear is the 17, 0, 0 end marker.
							if (m_pos == out_len)
								return out_len;
							m_pos -= 0x4000;
						}
						else
						{
							// After a match, an opcode below 16 is a 2-byte copy at a short
							// distance.
							m_pos = out_len - 1;
							m_pos -= (int)(t >> 2);
							m_pos -= in1[nStartIndex + idx++] << 2;
							out1[out_len++] = out1[m_pos++];
							out1[out_len++] = out1[m_pos];

							bSkip4 = true;
						}
						
						if( !bSkip4 )
						{
							// Copies four bytes per step when the length is at least 6 and the
							// source lies at least 4 bytes back. Both paths copy t + 2 bytes.
							if (t >= 6 && (out_len - m_pos) >= 4 && !bSkip3)
							{
								out1[out_len++] = out1[m_pos++];
								out1[out_len++] = out1[m_pos++];
								out1[out_len++] = out1[m_pos++];
								out1[out_len++] = out1[m_pos++];
								t -= 2;
								do
								{
									out1[out_len++] = out1[m_pos++];
									out1[out_len++] = out1[m_pos++];
									out1[out_len++] = out1[m_pos++];
									out1[out_len++] = out1[m_pos++];
									t -= 4;
								} while (t >= 4);
								if (t > 0)
								{
									do out1[out_len++] = out1[m_pos++]; while (--t > 0);
								}
							}
							else
							{
								bSkip3 = false;
								out1[out_len++] = out1[m_pos++];
								out1[out_len++] = out1[m_pos++];
								do out1[out_len++] = out1[m_pos++]; while (--t > 0);
							}
						}
					}
					bSkip4 = false;
					// The low two bits of the match's first offset byte hold 0 to 3 trailing
					// literals; 0 returns to the outer loop for a new opcode.
					t = (uint)(in1[nStartIndex + idx - 2] & 3);
					if (t == 0)
						break;
				}
				bSkip = false;
				// 新版本
				do out1[out_len++] = in1[nStartIndex + idx++]; while (--t > 0);
				// After the trailing literals, the next byte is read as a match opcode without
				// leaving the inner loop.
				t = in1[nStartIndex + idx++];
			}
		}
	}
}
