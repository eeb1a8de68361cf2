public static class SHA
{
	public static string BytesToString (byte[] data)
	{
		string byteString = string.Empty;
		for(int i=0; i<data.Length; ++i)
		{
			if(data[i]!=10&&data[i]!=13)
				byteString+=(char)data[i];
		}
		return byteString;
	}
	
	public static string BytesToHexString (byte[] data)
	{
		string byteString = string.Empty;
		for(int i=0; i<data.Length; ++i)
			byteString+=data[i].ToString("x2");
		return byteString;
	}
	
	private static uint CycleShiftLeft(uint x, int n)
	{
		return (x<<n) | (x>>(32-n));
	}
	
	private static uint CycleShiftRight(uint x, int n)
	{
		return (x>>n) | (x<<(32-n));
	}
	
	private static uint UnsignedFromBytes(byte[] input, uint start)
	{
		uint output = 0;
		output |= (uint)input[start]<<24;
		output |= (uint)input[start+1]<<16;
		output |= (uint)input[start+2]<<8;
		output |= (uint)input[start+3];
		return output;
	}
	
	private static void BytesFromUnsigned(uint input, ref byte[] output, int start)
	{
		output[start] = (byte)((input & 0xFF000000) >> 24);
		output[start+1] = (byte)((input & 0x00FF0000) >> 16);
		output[start+2] = (byte)((input & 0x0000FF00) >> 8);
		output[start+3] = (byte)((input & 0x000000FF));
	}
	
	private static void GenerateSHA1(byte[] data, 
	                                 ref uint b0, ref uint b1, ref uint b2, ref uint b3, ref uint b4) 
	{
		uint a=0, b=0, c=0, d=0, e=0;
		uint i=0, j=0;
		uint temp=0;
		uint offset = 0;
		uint messageLength = (uint)data.Length;
		
		// length should be 56 bytes mod 64
		j=messageLength+1;
		while(j%64!=56)
			j+=1;
		
		// safe space for 64 bit length data
		uint loops = j+8;
		
		uint[] w = new uint[80];
		byte[] chunk = new byte[64];
		
		b0=0x67452301;
		b1=0xEFCDAB89;
		b2=0x98BADCFE;
		b3=0x10325476;
		b4=0xC3D2E1F0;
		
		// loop through all 512-bit chunks in the message
		while(offset<loops)
		{
			// get next chunk of message
			for(i=0; i<64; ++i)
			{
				uint pos = offset+i;
				if(pos<messageLength)
					chunk[i] = data[pos];
				else if(pos==messageLength)
					chunk[i] = 0x80;
				else chunk[i] = 0x00;
			}
			offset+=64;
			
			// store total message bit length in last 4 bytes of data set (32 bit int)
			if(offset==loops)
				BytesFromUnsigned(messageLength*8, ref chunk, chunk.Length-4);
			
			// break chunk into sixteen 32-bit words big-endian
			for(i=0; i<16; ++i)
				w[i] = UnsignedFromBytes(chunk, i*4);
			
			// extend the sixteen 32-bit worqds into eighty 32-bit words
			for(i=16; i<80; ++i)
				w[i] = CycleShiftLeft(w[i-3]^w[i-8]^w[i-14]^w[i-16],1);
			
			// init hash values for this chunk
			a=b0;
			b=b1;
			c=b2;
			d=b3;
			e=b4;
			
			for(i=0; i<80; ++i)
			{
				if(i<=19)
				{
					//f=(B and C) or ((not B) and D)
					//k=0x5A827999
					temp = CycleShiftLeft(a, 5) + ((b&c)|(~b&d)) + e + w[i] + 0x5A827999;
				}
				else if(i<=39)
				{
					//f=B xor C xor D
					//k=0x6ED9EBA1
					temp = CycleShiftLeft(a, 5) + (b ^ c ^ d) + e + w[i] + 0x6ED9EBA1;
				}
				else if(i<=59)
				{
					//f=(B and C) or (B and D) or (C and D)
					//k=0x8F1BBCDC
					temp = CycleShiftLeft(a, 5) + ((b&c)|(b&d)|(c&d)) + e + w[i] + 0x8F1BBCDC;
				}
				else
				{
					//f=B xor C xor D
					//k=0xCA62C1D6
					temp = CycleShiftLeft(a, 5) + (b ^ c ^ d) + e + w[i] + 0xCA62C1D6;
				}
				
				e = d;
				d = c;
				c = CycleShiftLeft(b, 30);
				b = a;
				a = temp;
			}
			// add hash values for this chunk to result so far
			b0 += a;
			b1 += b;
			b2 += c;
			b3 += d;
			b4 += e;
		}
	}
	
	public static byte[] SHA1Bytes (byte[] data)
	{
		uint b0=0, b1=0, b2=0, b3=0, b4=0;
		byte[] hashValue = new byte[20];
		
		GenerateSHA1(data, ref b0, ref b1, ref b2, ref b3, ref b4);
		
		BytesFromUnsigned(b0, ref hashValue, 0);
		BytesFromUnsigned(b1, ref hashValue, 4);
		BytesFromUnsigned(b2, ref hashValue, 8);
		BytesFromUnsigned(b3, ref hashValue, 12);
		BytesFromUnsigned(b4, ref hashValue, 16);
		
		return hashValue;
	}
	
	public static string SHA1HexString (byte[] data)
	{
		uint b0=0, b1=0, b2=0, b3=0, b4=0;
		
		GenerateSHA1(data, ref b0, ref b1, ref b2, ref b3, ref b4);
		
		return string.Format("{0:x08}{1:x08}{2:x08}{3:x08}{4:x08}",b0,b1,b2,b3,b4);
	}
}
