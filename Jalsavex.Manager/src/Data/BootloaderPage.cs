/*
 * Holds one 256-byte firmware page with its start address, a clean flag and an XOR checksum.
 */
using System;
using System.Windows.Forms;

namespace Jalsavex.Manager.Data
{
	public class BootloaderPage
	{
		private uint pageSize = 256;
		private byte[] data = new byte[256];
		private bool clean = true;
		private uint startAddr = 0;
		private byte checksum = 0;

		public BootloaderPage(uint startAddr)
		{
			this.startAddr = startAddr;
		}
		
		public uint PageSize 
		{
			get { return pageSize; }
		}
		
		public byte[] Data {
			get { return data; }
			// Arrays not exactly 256 long are ignored; otherwise they are copied into the existing
			// buffer, which the getter exposes for in-place writes.
			set 
			{
				if(value.Length == 256)
				{
					value.CopyTo(data, 0);
				}
			}
		}
		
		public bool Clean 
		{
			get { return clean; }
			set { clean = value; }
		}
		
		public uint StartAddress 
		{
			get { return startAddr; }
			set { startAddr = value; }
		}

		public byte Checksum
		{
			get { return checksum; }
		}

		public void Reset()
		{
			clean = true;
			checksum = 0;
			Array.Clear(data, 0, data.Length);
		}

		public void CalcChecksum()
		{
			checksum = 0;

			// XOR of both start-address bytes and every data byte: start 0x0100 with all-zero data
			// gives 0x01.
			checksum ^= (byte) ((startAddr & 0xFF00) >> 8);
			checksum ^= (byte) (startAddr & 0x00FF);

			foreach(byte d in data)
			{
				checksum ^=  d;
			}
		}
	}
}
