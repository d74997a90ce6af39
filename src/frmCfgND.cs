/*
 * Fixed OK/Cancel dialog around one cfgND page; Config passes through, so reading it returns that
 * page's edited copy.
 */
using System.Windows.Forms;
using UCClient;

namespace addinNationalDirectories
{
    public partial class frmCfgND : Form
    {
        public frmCfgND()
        {
            InitializeComponent();
        }

        public dbPacket Config
        {
            get { return pageND.Config; }
            set { pageND.Config = value; }
        }
    }
}
