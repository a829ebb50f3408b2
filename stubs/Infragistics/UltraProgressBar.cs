// Stand-in for Infragistics' UltraProgressBar and Appearance, holding only the members 009's
// Controls/FirmwareControl.cs uses, over WinForms' ProgressBar: the bar takes its background
// colour from Appearance and its fill colour from FillAppearance.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public class Appearance
    {
        public Color BackColor, BackColor2, BackColorDisabled, BackColorDisabled2, BorderColor, ForeColor, ForeColorDisabled;
    }
}

namespace Infragistics.Win.UltraWinProgressBar
{
    public class UltraProgressBar : ProgressBar
    {
        Appearance appearance, fillAppearance;

        /// <summary>Themes are WinForms' own drawing here.</summary>
        public bool SupportThemes { get; set; }

        public Appearance Appearance
        {
            get { return appearance; }
            set { appearance = value; BackColor = value.BackColor; }
        }

        public Appearance FillAppearance
        {
            get { return fillAppearance; }
            set { fillAppearance = value; ForeColor = value.BackColor; }
        }
    }
}
