/*
 * MvvmCross Forms page typed to ReservationsViewModel, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lordalor.Domain.Locations;

namespace Lordalor.Pages.Reservations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationsPage : MvvmCross.Forms.Views.MvxContentPage<ReservationsViewModel>
    {
        public ReservationsPage()
        {
            // Builds the controls declared in XAML; they stay null until this call runs.
            InitializeComponent();
        }
    }
}
