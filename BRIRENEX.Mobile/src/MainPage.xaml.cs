/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace BRIRENEX.Mobile
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
        
    }
}
