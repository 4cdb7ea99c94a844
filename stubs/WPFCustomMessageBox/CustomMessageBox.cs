// Stand-in for the WPFCustomMessageBox library: a message box whose buttons carry the texts the
// caller gives.
using System.Windows;
using System.Windows.Controls;

namespace WPFCustomMessageBox
{
    public static class CustomMessageBox
    {
        /// <summary>
        /// Yes, No and Cancel buttons labelled yesText, noText and cancelText; closing the window
        /// counts as Cancel. The icon is not drawn.
        /// </summary>
        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText,
            string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            MessageBoxResult result = MessageBoxResult.Cancel;
            Window window = new Window()
            {
                Title = caption,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var choice in new[] { new { Text = yesButtonText, Result = MessageBoxResult.Yes },
                                           new { Text = noButtonText, Result = MessageBoxResult.No },
                                           new { Text = cancelButtonText, Result = MessageBoxResult.Cancel } })
            {
                Button button = new Button() { Content = choice.Text, MinWidth = 75, Margin = new Thickness(4) };
                button.Click += (sender, e) => { result = choice.Result; window.Close(); };
                buttons.Children.Add(button);
            }

            StackPanel content = new StackPanel() { Margin = new Thickness(12) };
            content.Children.Add(new TextBlock() { Text = messageBoxText, Margin = new Thickness(4, 4, 4, 12) });
            content.Children.Add(buttons);
            window.Content = content;
            window.ShowDialog();
            return result;
        }
    }
}
