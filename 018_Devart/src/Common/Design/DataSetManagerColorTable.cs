using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design {
  // The flat colours of the DataSet Manager's and DataSet Editor's tool strips and menus.
  internal class DataSetManagerColorTable : ProfessionalColorTable {
    public override Color ToolStripGradientBegin { get { return SystemColors.Control; } }
    public override Color ToolStripGradientMiddle { get { return SystemColors.Control; } }
    public override Color ToolStripGradientEnd { get { return SystemColors.Control; } }
    public override Color ToolStripBorder { get { return SystemColors.Control; } }
    public override Color ImageMarginGradientBegin { get { return SystemColors.Control; } }
    public override Color ImageMarginGradientMiddle { get { return SystemColors.Control; } }
    public override Color ImageMarginGradientEnd { get { return SystemColors.Control; } }
  }
}
