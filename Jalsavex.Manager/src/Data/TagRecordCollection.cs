/*
 * XML-serializable container for tag records: a TagRecords root holding repeated Record elements,
 * each with a timestamp, tag identifier and data string.
 */
using System;
using System.Xml.Serialization;

using Jalsavex.IDBlue;

namespace Jalsavex.Manager.Data
{
    [XmlRootAttribute("TagRecords")]
	[Serializable]
	public class TagRecordCollection
	{
		[XmlElementAttribute("Record")]
		public TagRecord[] records;
	}

	[Serializable]
	public class TagRecord
	{
		[XmlElementAttribute("Timestamp")]
		public DateTime ts;

		[XmlElementAttribute("TagID")]
		public string tagId;

		[XmlElementAttribute("Data")]
		public string data;
	}
}
