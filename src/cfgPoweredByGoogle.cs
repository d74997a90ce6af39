/*
 * Settings page that only shows the powered-by-Google image and a disclaimer about Google's
 * results.
 */
using System.Windows.Forms;

namespace addinNationalDirectories
{
    public partial class cfgPoweredByGoogle : UserControl
    {
        public cfgPoweredByGoogle()
        {
            InitializeComponent();
        }
    }
}
