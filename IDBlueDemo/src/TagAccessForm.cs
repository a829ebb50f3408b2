/*
 * Shows a borderless form with no control box, reading "Accessing Tag ..." beside an image loaded
 * from the form's resources.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IDBlueDemo
{
	public class TagAccessForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage1;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Four thin Highlight-coloured panels draw a frame, and panel2 and panel3 keep the default
		/// origin to form the top and left edges.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;

		public TagAccessForm()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
	
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TagAccessForm));
			this.lblMessage1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			// 
			// lblMessage1
			// 
			this.lblMessage1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.lblMessage1.Location = new System.Drawing.Point(16, 24);
			this.lblMessage1.Size = new System.Drawing.Size(136, 20);
			this.lblMessage1.Text = "Accessing Tag ...";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(160, 16);
			this.pictureBox1.Size = new System.Drawing.Size(40, 50);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Highlight;
			this.panel1.Location = new System.Drawing.Point(0, 84);
			this.panel1.Size = new System.Drawing.Size(235, 4);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Highlight;
			this.panel2.Size = new System.Drawing.Size(232, 4);
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.Highlight;
			this.panel3.Size = new System.Drawing.Size(4, 88);
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Highlight;
			this.panel4.Location = new System.Drawing.Point(226, 0);
			this.panel4.Size = new System.Drawing.Size(4, 88);
			// 
			// TagAccessForm
			// 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ClientSize = new System.Drawing.Size(230, 88);
			this.ControlBox = false;
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.lblMessage1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "TagAccesForm";
			this.Load += new System.EventHandler(this.TagAccessForm_Load);
		}

		private void TagAccessForm_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
