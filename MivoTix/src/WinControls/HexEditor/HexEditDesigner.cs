/*
 * Design-time support for the hex editor control that adds an About verb to the designer's verb
 * list; choosing that verb opens the About dialog modally.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace MivoTix.WinControls.HexEditor
{
    class HexEditDesigner : ControlDesigner
    {

		#region Constructor
        public HexEditDesigner()
        {

        }
        #endregion

        public override void Initialize(IComponent component)
		{
			// The base class must attach the component first; the verb is added to the collection
			// it then exposes.
			base.Initialize(component);
			
			DesignerVerbCollection verbs = this.Verbs;
            verbs.Add(new DesignerVerb("About", new EventHandler(this.OnShowAboutBox)));
		}

		
		private void OnShowAboutBox(Object sender, EventArgs e)
		{
			About abox = new About();
			// Shown modally, so the designer waits until the box is closed.
			abox.ShowDialog();
		}

	}
}
