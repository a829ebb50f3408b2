/*
 * Holds the demo's title and two field labels, serialised under the DemoData XML root, and raises
 * a matching change event from each property setter.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalsavex.Manager.Data
{
	[XmlRoot("DemoData", Namespace="", IsNullable=false)]
	public class DemoSettings
	{
		public event EventHandler DemoTitleChanged;
		public event EventHandler FirstFieldNameChanged;
		public event EventHandler SecondFieldNameChanged;

		private string m_title = "IDBlue Demo";
		private string m_firstfield = "Name";
		private string m_secondfield = "Description";


		/// <summary>
		/// The title is stored in an element named Device, not DemoTitle.
		/// </summary>
		[XmlElement("Device")]
		public string DemoTitle 
		{
			get { return m_title; }
			// The event fires on every assignment, including during XML deserialisation and for
			// unchanged values; the defaults above remain when an element is absent.
			set
			{
				m_title = value;

				if(DemoTitleChanged != null)
				{
					DemoTitleChanged(this, new EventArgs());
				}
			}
		}

		[XmlElement("FirstFieldName")]
		public string FirstFieldName
		{
			get { return m_firstfield; }
			set
			{
				m_firstfield = value;

				if(FirstFieldNameChanged != null)
				{
					FirstFieldNameChanged(this, new EventArgs());
				}
			}
		}

		[ XmlElement ("SecondFieldName")]
		public string SecondFieldName
		{
			get { return m_secondfield; }
			set
			{
				m_secondfield = value;

				if(SecondFieldNameChanged != null)
				{
					SecondFieldNameChanged(this, new EventArgs());
				}
			}
		}
	}
}
