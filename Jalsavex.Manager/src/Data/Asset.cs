/*
 * Pairs an identifier string with an image; two assets compare equal when both are exactly Asset
 * and their ID strings match.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Jalsavex.Manager.Data
{
	public class Asset
	{
		public string ID;
		public Image Image;

		public Asset()
		{
		}

		public Asset(string id, Image img)
		{
			ID = id;
			Image = img;
		}
	
		public override bool Equals(object obj)
		{
			return (obj != null) && (obj.GetType() == typeof(Asset)) && (ID == ((Asset)obj).ID);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
