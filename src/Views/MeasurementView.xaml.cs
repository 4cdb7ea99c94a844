using System.Windows;
using System.Windows.Controls;
using EEHx;
using EplusE.UI.WPFHelpers;

namespace EEHx.Views
{
    /// <summary>
    /// Interaction logic for MeasurementView.xaml
    /// </summary>
    public partial class MeasurementView : EplusE.UI.MVVM.UserControlBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MeasurementView class.
        /// </summary>
        public MeasurementView()
        {
            // InitializeComponent must run before any plot field is used, since it creates
            // plotHumidity and plotTemp from the XAML.
            InitializeComponent();
        }

        #endregion //Constructors

        #region public methods

        /// <summary>
        /// resets the temperature and humidity plots
        /// </summary>
        public void ResetPlots()
        {
            // Resetting the axes alone leaves the old view drawn; InvalidatePlot(false) redraws
            // with the new ranges without refreshing series data.
            plotHumidity.ResetAllAxes();
            plotHumidity.InvalidatePlot(false);
            plotTemp.ResetAllAxes();
            plotTemp.InvalidatePlot(false);
        }

        #endregion //public methods
    }
}
