/*
 * Property-grid editor for Font values that opens a font dialog. When a design context is present
 * it reports a modal edit style; EditValue then seeds a FontDialog with the current font, shows it
 * and returns the dialog's font. A value that is not a Font, or a provider with no Windows Forms
 * editor service, comes back unchanged.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

namespace MivoTix.WinControls.HexEditor
{
    class HexFontEditor : UITypeEditor
    {
        public HexFontEditor()
        {

        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without a context the base UITypeEditor decides, and it reports no edit style.
            if (context != null)
            {
                return UITypeEditorEditStyle.Modal;
            }

            return base.GetEditStyle(context);
        } //end GetEditStyle

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            Font f = value as Font;
            if (null == f)
            {
                return value;
            }

            // The service only serves as a check for a design-time host; the dialog is shown
            // directly rather than through it.
            IWindowsFormsEditorService service =
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (service != null)
            {
                FontDialog d = new FontDialog();
                d.Font = f;
                d.FixedPitchOnly = false;
                d.AllowScriptChange = true;
                d.AllowVerticalFonts = false;

                // The dialog result is not inspected; whatever the dialog's Font holds afterwards
                // is returned.
                d.ShowDialog();


                return d.Font;
            }

            return value;
        }
    }
}
