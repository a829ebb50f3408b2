using System;
using System.Text;
using System.Windows.Forms;

namespace IDBlueDemo
{
	/// <summary>
	/// This class encapsulates all the information written to a tag and provides a object that 
	/// makes data manipulation easy.
	/// </summary>
	internal class TagData
	{

        /// <summary>
        /// This is the number of blocks that gets read from the tag and parsed unto the TagData class
        /// </summary>
		internal const int BlocksToRead = 4;
		/// <summary>
		/// This is the number of blocks that gets written to the tag from the TagData class
		/// </summary>
		internal static int BlocksToWrite
		{
			get{ return BlocksToRead; } //we are reading and writing the same amount of data
		}

		/// <summary>
		/// Layout is 4 blocks of 4 bytes: byte 0 checksum, byte 1 lookup value, bytes 2-11 text,
		/// bytes 12-15 image name.
		/// </summary>
		internal const int BlockSize = 4;
		internal const int FreeFormTextSize = 10;
		internal const int FileNameSize = 4;
		/// <summary>
		/// Byte 0 must equal this for ParseBytes to accept the data; writers must set CheckSum to
		/// 21.
		/// </summary>
		internal const int ValidCheckSum = 21;
		
		//member properties that make the information
		//written to the tag easily accesable
		public int CheckSum;
		public int LookupVal;
		public string FreeFormText;
		public string ImageFileName;
		
		//  Hex String of the Tag UID
		public String TagID;

		public TagData()
		{
			// -1 marks an unset value; passing it to GetBytes fails Convert.ToByte, so callers
			// must assign 0-255 first.
			CheckSum = -1;
			LookupVal = -1;
			FreeFormText = "";
			ImageFileName = "";
			TagID = "";
		}

		/// <summary>
		/// This method returns a byte array representation of this Tag Data object
		/// </summary>
		/// <param name="td">The TagData used to build the byte array</param>
		/// <returns>the byte array representation of the data passed in</returns>
		public static byte[] GetBytes(TagData td)
		{
			//the TagData class defines the layout of our data on the I*CODE Standard Tag
			//The layout should be read as the following:
			//4 blocks of 4 byetes has 3 Custom Properties that the data will
			//be written to.
			
			//the following is the type and size of the fields
			//CheckSum = 1 (byte)
			//LookupVal = 1 (byte)
			//FreeFormText 10 (bytes)
			//ImageFileName 4 (bytes)

			//thus any Tag used to store this information must have 16 bytes.  Most I*CODE
			//Compatible Tags have this amount of storage.

			//our object to return
			byte[] retBytes = null;

			// Any failure shows a message and returns null, so callers must check for null before
			// writing.
			try
			{
				//16 bytes to store our values and zero to remaining bytes of it is initialized
				retBytes = new byte[BlocksToWrite*BlockSize];
				System.Array.Clear(retBytes,0,retBytes.Length);

				//first add the checksum and our lookup value to the start of our byte array
				retBytes[0] = Convert.ToByte(td.CheckSum);
				// Values outside 0-255 throw OverflowException here, which the catch turns into a
				// null result.
				retBytes[1] = Convert.ToByte(td.LookupVal);

				//used to convert the type specific to stream data
				ASCIIEncoding ae = new ASCIIEncoding();

				byte[] ffBytes =  ae.GetBytes(td.FreeFormText);
				// Text longer than 10 bytes is cut off silently; shorter text leaves zero padding
				// that ParseBytes trims.
				int val = Math.Min(ffBytes.Length,FreeFormTextSize);

				//copy the data in after the first two bytes
				//as far as the data the convert class is concerned the size of each cell is
				//the same as that of a byte so we can treat all the data as bytes
				System.Array.Copy(ffBytes,0,retBytes,2,val);

				byte[] fnBytes =  ae.GetBytes(td.ImageFileName);
				// Only the first 4 bytes of the image name are kept, e.g. "logo.bmp" becomes
				// "logo".
				val = Math.Min(fnBytes.Length,FileNameSize);

				// Offset 12 = 2 header bytes + 10 text bytes.
				System.Array.Copy(fnBytes,0,retBytes,2+FreeFormTextSize,val);

			}
			catch(Exception)
			{
				MessageBox.Show("Could not get bytes from data");
				retBytes = null;
			}
			return retBytes;
		}

		/// <summary>
		/// This method takes an array of bytes that are read off the tag and converts it to 
		/// a TagData class.  It also does validation to ensure the data is correct.
		/// </summary>
		/// <param name="data">the bytes returned from the tag we are using</param>
		/// <returns>the parsed TagData object or null if the layout is invalid</returns>
		public static TagData ParseBytes(byte[] data)
		{
			// Returns null on a wrong length, a checksum mismatch or a parse error; a null data
			// array throws before any check.
			TagData ret = null;
			
            //To validate that we are not accessing just any bytes on the tag we
            //need to confirm that the length is what we expect based on our 
            //TagData layout.

			if(data.Length == (BlocksToRead*BlockSize))
			{
                //we also do a checksum to confirm the first byte that we read is 
                //what we expected based on the TagData layout.
				
                try
				{
                    ret = new TagData();

					ret.CheckSum =  Convert.ToInt32(data[0]);
					ret.LookupVal = Convert.ToInt32(data[1]);

					// Only a matching checksum byte marks the tag as holding this layout; anything
					// else is treated as foreign data.
					if(ret.CheckSum == ValidCheckSum)
					{
                        //We first gradually build our TagData by stripping off each other field
                        
                        //we must use an ascii encoder because that is how we stored the data
			            ASCIIEncoding ae = new ASCIIEncoding();

                        // Trailing zero padding from GetBytes is removed so short text compares
                        // equal to what was written.
                        ret.FreeFormText =
                            (ae.GetString(data, 2, FreeFormTextSize)).Trim('\0');

                        ret.ImageFileName =
                            (ae.GetString(data, 2 + FreeFormTextSize, FileNameSize)).Trim('\0');
					}
					else
					{
						// No message here, unlike the length check, so an unformatted tag is
						// reported silently.
						return null;
					}

				}
				catch
				{
					MessageBox.Show("Parse failed");
				}
			}
			else
			{
				MessageBox.Show("Wrong Number of Bytes");
			}		

			return ret;
		}


	}
}
