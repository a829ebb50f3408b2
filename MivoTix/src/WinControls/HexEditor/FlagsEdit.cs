/*
 * Lets a property grid edit a [Flags] enum through a drop-down of checkboxes. FlagsEditor opens a
 * FlagsEdit holding the current value. FlagsEdit lists every member of the enum type and checks
 * those that share a bit with the value. When the drop-down closes, the checked members are OR-ed
 * back into a value of the same enum type.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MivoTix.WinControls.HexEditor
{
	/// <summary>
	/// Summary description for FlagsEdit.
	/// </summary>
	internal class FlagsEdit : System.Windows.Forms.UserControl
	{
		private System.Enum value;
		private System.Windows.Forms.CheckedListBox chklsFlags;
		#region Public Properties

		/// <summary>
		/// This is recomputed from the checkboxes on every read, and each read also overwrites the
		/// stored value.
		/// </summary>
		public System.Enum Value
		{
			get
			{
				return GetFlags();
			}
		}

		#endregion
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FlagsEdit(System.Enum value)
		{
		    this.value = value;		
			InitializeComponent();
			PopulateValues();
		}

		private void PopulateValues()
		{
			Array ary = System.Enum.GetValues(this.value.GetType());
			IEnumerator enu = ary.GetEnumerator();
			while(enu.MoveNext())
			{
				// A member is checked when its bits overlap the value. For example, with Read=1,
				// Write=2, Exec=4 and a value of 5, Read and Exec are checked. A zero member is
				// never checked.
				chklsFlags.Items.Add(enu.Current, ((System.Convert.ToUInt64(enu.Current) & System.Convert.ToUInt64(this.value)) != 0));
			}
		}
		private System.Enum GetFlags()
		{
			ulong value = 0;
			foreach(int ndx in this.chklsFlags.CheckedIndices)
			{
				value |= System.Convert.ToUInt64(this.chklsFlags.Items[ndx]);
			}
			// Parsing the numeric string turns the combined bits back into the enum type; for
			// example, Read and Write checked give "3".
			this.value = (System.Enum)System.Enum.Parse(this.value.GetType(), value.ToString());
			return this.value;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Designer Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chklsFlags = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// chklsFlags
			// 
			this.chklsFlags.CheckOnClick = true;
			this.chklsFlags.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chklsFlags.IntegralHeight = false;
			this.chklsFlags.Location = new System.Drawing.Point(0, 0);
			this.chklsFlags.Name = "chklsFlags";
			this.chklsFlags.Size = new System.Drawing.Size(168, 96);
			this.chklsFlags.TabIndex = 0;
			// 
			// FlagsEdit
			// 
			this.Controls.Add(this.chklsFlags);
			this.Name = "FlagsEdit";
			this.Size = new System.Drawing.Size(168, 96);
			this.ResumeLayout(false);

		}
		#endregion
	}

	internal class FlagsEditor : System.Drawing.Design.UITypeEditor
	{
		public  FlagsEditor()
		{
			
		}
	
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object value)
		{
			
			Type t = value.GetType();
			if (!t.IsEnum || t.GetCustomAttributes(typeof(FlagsAttribute), false).Length ==0)
			{
				return value;
			}
			IWindowsFormsEditorService svc =
				(IWindowsFormsEditorService)provider.GetService(
				typeof(IWindowsFormsEditorService));

			if (svc != null)
			{
				FlagsEdit editor = new FlagsEdit((System.Enum)value);

				// This blocks until the drop-down closes, so Value then reflects the user's final
				// checks.
				svc.DropDownControl(editor);
				return editor.Value;
				
			}
			return value;
		}

	}
}
