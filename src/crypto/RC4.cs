/*
 * Encrypts or decrypts with RC4: the key shuffles a 256-entry permutation, which then yields one
 * keystream byte XORed into each data byte.
 */
using System;

namespace marble.crypto
{
	public class RC4
	{
		public static byte[] XORKeyStream(byte[] pwd, byte[] data) 
		{
			int i, j, u, v, t;

			int[] s1 = new int[256];
			int[] s = new int[256];
			byte[] ret = new byte[data.Length];
		
			j = 0;
			for(;j < 256; j++)
			{
				// Key bytes repeat cyclically; an empty key throws at this modulo.
				s1[j] = pwd[j % pwd.Length];
				s[j] = j;
			}

			v = j = 0;
			for(; j < 256; j++)
			{
				v = (v + s[j] + s1[j]) % 256;
				t = s[j];
				s[j] = s[v];
				s[v] = t;
			}

			j = 0;
			i = j;
			v = j;
			for(; j < data.Length; j++)
			{
				i++;
				i %= 256;
				v += s[i];
				v %= 256;
				t = s[i];
				s[i] = s[v];
				s[v] = t;
				u = s[(s[i] + s[v]) % 256];
				ret[j] = (Byte)(data[j] ^ u);
			}

			return ret;
		}
	}
}
