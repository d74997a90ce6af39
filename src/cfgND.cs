using System.Windows.Forms;
using UCClient;

namespace addinNationalDirectories
{
    public partial class cfgND : UserControl
    {
        dbPacket m_config = new dbPacket("Configuration");

        public cfgND()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set fills the boxes from "Locale" and "APIKey"; get writes the boxes back into a copy
        /// of that packet, so the packet that was set stays as it was.
        /// </summary>
        public dbPacket Config
        {
            get
            {
                dbPacket config = new dbPacket(XmlHelper.StringToElement(m_config.ToString()));
                config.set_Value("Locale", null, cboLocale.Text);
                config.set_Value("APIKey", null, txtAPIKey.Text);
                return config;
            }
            set
            {
                m_config = value;
                cboLocale.Text = m_config.get_Value("Locale", "").ToString();
                txtAPIKey.Text = m_config.get_Value("APIKey", "").ToString();
            }
        }
    }
}
