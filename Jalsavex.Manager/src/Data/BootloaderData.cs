/*
 * Reads a firmware description from XML, then decodes its Intel HEX text into 256 pages of 256
 * bytes, which cover a 16-bit address space, and computes each page's checksum. LoadFromFile must
 * run first, because LoadPages reads Firmware.HexData and DecodeLine writes into the pages it has
 * just reset. Progress, State, Filename and Pages are written under a lock on the instance. The
 * Progress and Filename setters raise their change events after releasing that lock.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Jalsavex.Manager.Data
{
	public class BootloaderData
	{
		public event EventHandler ProgressChanged;
		public event EventHandler FilenameChanged;

		private const int PAGE_SIZE = 256;
		
		private int progress = 0;
		private string filename = string.Empty;
		public string DevHwId = string.Empty;

		private BootloaderState state = BootloaderState.Idle;
		private BootloaderPage[] pages = new BootloaderPage[256];

		public FirmwareData Firmware = null;
        


        public void LoadFromFile(string filename)
		{
			//used to take a xml firmware file as input
			if(File.Exists(filename))
			{
				XmlSerializer s = new XmlSerializer(typeof(FirmwareData));
				FileStream fs = new FileStream(filename, FileMode.Open);

				XmlReaderSettings settings = new XmlReaderSettings();
				// DTD processing is refused and no resolver is set, so parsing fetches no external
				// documents.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				XmlReader reader = XmlReader.Create(fs, settings);

				Firmware = (FirmwareData)s.Deserialize(reader);

				fs.Close();
			}
			else
			{
				// A missing file throws before LoadPages runs, so the pages are left as they were.
				throw new Exception("No such file " + filename);
			}

			LoadPages();
		}
	
		protected void LoadPages()
		{
			// Page c starts at c * 256, so page 3 starts at 0x300, and each page is zeroed and
			// marked clean.
			for(uint c = 0; c < pages.Length; c++)
			{
				uint a = c * PAGE_SIZE;

				pages[c] = new BootloaderPage(a);
				pages[c].Reset();
			}

			StringReader hex = new StringReader(Firmware.HexData);

			while(hex.Peek() > -1)
			{
				DecodeLine(hex.ReadLine());
			}

			//calc all page checksums
			for(int c = 0; c < pages.Length; c++)
			{
				pages[c].CalcChecksum();
			}

			hex.Close();
		}

		private void DecodeLine(string line)
		{
			bool end1 = false, end2 = false;

			int len = line.Length;

			// The standard end-of-file record stops decoding before the loop starts.
			if(line == ":00000001FF")
			{
				end2 = true;
			}

			for(int c = 0; (c < len) && (!end1 && !end2); c++)
			{
				if(line[c] == ':')
				{
					c++;

					string str = line[c] + "" + line[c + 1];
					int size = Convert.ToInt32(str, 16);

					//used to advance str everytime c advances
					c += 2;

					if(size != 0)
					{
						str = line[c] + "" + line[c + 1] + "" + line[c + 2] + "" + line[c + 3];
						int addr = Convert.ToInt32(str, 16);
						
						//used to advance str everytime c advances
						c += 4;
						
						str = line[c] + "" + line[c + 1];
						int dataenda = Convert.ToInt32(str, 16);

						c += 2;		//skip data type

						for(int d = 0; d < size; d++)
						{
							// Each data byte is placed by its absolute address: a 4-byte record at
							// 0x01FE fills page 1 offsets 254 and 255, then page 2 offsets 0 and
							// 1.
							int page = (addr + d) / PAGE_SIZE;
							int offset = (addr + d) % PAGE_SIZE;

							str = line[c] + "" + line[c+1];

							//advance c appropriately to advance str
							c += 2;

							// Only type-00 data records are stored; bytes beyond the last page are
							// skipped but their characters are still consumed.
							if(dataenda == 0 && page < pages.Length && offset < pages[page].PageSize)
							{
								byte data = Convert.ToByte(str, 16);

								pages[page].Data[offset] = data;
								pages[page].Clean = false;
							}
						}

						//record checksum
						str = line[c] + "" + line[c + 1];
						c += 2;
					}
					else
					{
						end2 = true;
					}
				}
				else
				{
					end1 = true;
				}
			}
		}
		
		public int Progress 
		{
			get 
			{ 
				lock(this) 
				{ 
					return progress; 
				} 
			}
			set 
			{ 
				lock(this) 
				{ 
					progress = value;
				} 

				if(ProgressChanged != null)
				{
					ProgressChanged(this, new EventArgs());
				}
			}
		}
		
		public BootloaderState State 
		{
			get 
			{
				return state; 
			}
			set 
			{ 
				lock(this) 
				{
					state = value; 
				}
			}
		}

		public string Filename 
		{
			get 
			{ 
				lock(this) 
				{ 
					return filename; 
				}
			}
			set 
			{ 
				lock(this) 
				{
					filename = value; 
				}

				if(FilenameChanged != null)
				{
					FilenameChanged(this, new EventArgs());
				}
			}
		}

		public BootloaderPage[] Pages
		{
			get { lock(this) { return pages; } }
			set { lock(this) { pages = value; } }
		}
	}
}
