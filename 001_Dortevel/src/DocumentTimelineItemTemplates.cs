/*
 * Builds the history timeline rows in code. Both templates call one shared builder and differ only
 * in the side of the centre line that holds the text and in the way that text aligns. The labels
 * bind to Fecha, Descripcion and Referencia on the row's BindingContext.
 */
using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// Timeline entry drawn on the right of the line (HistoryPage, IsInbound entries): date,
    /// description and store.
    /// </summary>
    public class DocumentTimelineRightItemTemplate : ContentView
    {
        public DocumentTimelineRightItemTemplate()
        {
            Content = DocumentTimelineItem.Build(rightSide: true);
        }
    }

    /// <summary>
    /// Timeline entry drawn on the left of the line (HistoryPage, other entries).
    /// </summary>
    public class DocumentTimelineLeftItemTemplate : ContentView
    {
        public DocumentTimelineLeftItemTemplate()
        {
            Content = DocumentTimelineItem.Build(rightSide: false);
        }
    }

    static class DocumentTimelineItem
    {
        /// <summary>
        /// Three columns: entry, line with its dot, entry; the entry takes one side and the other
        /// stays empty.
        /// </summary>
        public static View Build(bool rightSide)
        {
            var date = new Label { FontSize = 12, TextColor = Color.Gray };
            // Binding paths are plain strings, so a property missing from the row's model leaves
            // the label empty and raises no error.
            date.SetBinding(Label.TextProperty, "Fecha");

            var description = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#0F71A4") };
            description.SetBinding(Label.TextProperty, "Descripcion");

            var reference = new Label { FontSize = 13, TextColor = Color.FromHex("#FEC561") };
            reference.SetBinding(Label.TextProperty, "Referencia");

            var entry = new StackLayout
            {
                Spacing = 2,
                Padding = new Thickness(8, 10),
                Children = { date, description, reference }
            };
            // Text leans toward the line: a right-side entry aligns Start and a left-side entry
            // aligns End. For example, rightSide false puts the entry in column 0 with its text
            // pushed against the centre column.
            foreach (var label in new[] { date, description, reference })
            {
                label.HorizontalTextAlignment = rightSide ? TextAlignment.Start : TextAlignment.End;
            }

            var line = new BoxView { Color = Color.FromHex("#FEC561"), WidthRequest = 2, HorizontalOptions = LayoutOptions.Center };
            var dot = new BoxView
            {
                Color = Color.FromHex("#FEC561"),
                WidthRequest = 12,
                HeightRequest = 12,
                CornerRadius = 6,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Two equal star columns around a fixed 24-unit middle keep the line at the row's
            // centre, whatever the length of the text.
            var grid = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(24) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The line and the dot share cell (1,0), and the dot, added second, draws over the
            // line; the line has no height request, so it stretches over the row's height.
            grid.Children.Add(line, 1, 0);
            grid.Children.Add(dot, 1, 0);
            // Only one side column gets content; the other stays empty but keeps its star width,
            // so the text never crosses into it.
            grid.Children.Add(entry, rightSide ? 2 : 0, 0);
            return grid;
        }
    }
}
