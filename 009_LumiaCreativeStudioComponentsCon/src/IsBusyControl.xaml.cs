using System.Windows.Controls;
using Lumia.CreativeStudio.ViewModel;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class IsBusyControl
    {
        public IsBusyViewModel IsBusyViewModel { get; set; }

        public IsBusyControl()
        {
            InitializeComponent();

            // Takes the property's value at construction time, before any later assignment.
            DataContext = IsBusyViewModel;
        }
    }
}
