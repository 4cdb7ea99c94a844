using System.Windows;
using System.Windows.Controls;

namespace EEHx.Views
{
    /// <summary>
    /// Interaction logic for SecondView.xaml
    /// </summary>
    public partial class SecondView : EplusE.UI.MVVM.UserControlBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SecondView class.
        /// </summary>
        public SecondView()
        {
            // Only builds the empty grid declared in the XAML; this view holds no logic of its
            // own.
            InitializeComponent();
        }

        #endregion //Constructors
    }
}
