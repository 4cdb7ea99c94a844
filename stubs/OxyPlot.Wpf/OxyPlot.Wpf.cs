// Stand-in for the OxyPlot.Wpf renderer. It draws nothing: it holds the plot, series and axis
// elements that EEHx's views declare, with the properties their bindings set. The model classes
// (PlotModel, OxyPlot.Series, OxyPlot.Axes) come from the OxyPlot.Core package.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using OxyPlot.Axes;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// A plot declared in XAML. Its series and axes become its logical children, so their
    /// bindings see the plot's DataContext.
    /// </summary>
    public class Plot : Control
    {
        public ObservableCollection<LineSeries> Series { get; } = new ObservableCollection<LineSeries>();
        public ObservableCollection<LinearAxis> Axes { get; } = new ObservableCollection<LinearAxis>();

        public Plot()
        {
            Series.CollectionChanged += AddChildren;
            Axes.CollectionChanged += AddChildren;
        }

        private void AddChildren(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (object child in e.NewItems ?? new object[0]) AddLogicalChild(child);
        }

        /// <summary>
        /// Returns the axes to their bound ranges; nothing is drawn here.
        /// </summary>
        public void ResetAllAxes()
        {
        }

        /// <summary>
        /// Asks for a redraw; nothing is drawn here.
        /// </summary>
        public void InvalidatePlot(bool updateData)
        {
        }
    }

    /// <summary>
    /// A line through the items of ItemsSource, X and Y read from the named properties.
    /// </summary>
    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LineSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DataFieldX { get; set; }
        public string DataFieldY { get; set; }
    }

    public class LinearAxis : FrameworkElement
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(LinearAxis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(LinearAxis), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(LinearAxis));

        public AxisPosition Position { get; set; }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    /// <summary>
    /// Shows a PlotModel built in code.
    /// </summary>
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
    }
}
