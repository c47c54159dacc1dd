using System.Windows;
using System.Windows.Controls;

namespace AlriRia.Form
{
    public partial class KRGPage : KRPage
    {
        public KRGPage()
        {
            // Loads the KRG layout, which InitView needs before it can read the named elements.
            InitializeComponent();
        }
    }
}
