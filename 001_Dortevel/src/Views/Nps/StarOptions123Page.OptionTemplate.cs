/*
 * Builds in code the visual tree for one option item on StarOptions123Page. The tree is a tappable
 * grid holding a selection frame with a check image, a name label, and a text editor with an
 * underline placed in column 1. Triggers on the item's IsOther and Selected properties decide what
 * shows: an ordinary option shows its label and hides the editor area, while an "other" option
 * swaps its label for the editor once selected. root must be set before LoadDataTemplate runs,
 * because the tap command's source and the editor's change handler both come from it.
 */
using System;
using Dortevel.ViewModels.Nps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dortevel.Views.Nps
{
    public partial class StarOptions123Page : ContentPage
    {
    private sealed partial class ItemTemplates
    {
    		internal sealed partial class OptionTemplate
    		{
    			/// <summary>
    			/// Must be assigned before LoadDataTemplate is called, since the tap binding and
    			/// the editor handler both dereference it.
    			/// </summary>
    			internal StarOptions123Page root;

    			/// <summary>
    			/// Each call builds a fresh tree, so every item gets its own controls and trigger
    			/// instances.
    			/// </summary>
    			internal object LoadDataTemplate()
    			{
    				var optionGrid = new Grid();
    				optionGrid.SetDynamicResource(VisualElement.StyleProperty, "OptionItemNpsGrid");

    				var optionTap = new TapGestureRecognizer();
    				// The item's own binding context is the option, so the command is read from
    				// the page (thisPage) and receives the tapped option's Id as its parameter.
    				optionTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnOptionCommand", source: root.thisPage));
    				// Unlike the command, "Id" has no source, so it resolves against the item's
    				// own binding context.
    				optionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));
    				optionGrid.GestureRecognizers.Add(optionTap);

    				var selectionFrame = new Frame();
    				selectionFrame.SetDynamicResource(VisualElement.StyleProperty, "OptionItemNpsFrame");
    				// Selected is compared with the string "True"; while it matches, the border
    				// turns transparent, otherwise the style's border applies.
    				var selectedFrameTrigger = new DataTrigger(typeof(Frame)) { Binding = new Binding("Selected"), Value = "True" };
    				selectedFrameTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.Transparent });
    				selectionFrame.Triggers.Add(selectedFrameTrigger);

    				var selectedImage = new Image();
    				selectedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
    				selectedImage.SetDynamicResource(VisualElement.StyleProperty, "SelectedOptionItemNpsImage");
    				selectionFrame.Content = selectedImage;
    				optionGrid.Children.Add(selectionFrame);

    				var nameLabel = new Label();
    				nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
    				nameLabel.SetDynamicResource(VisualElement.StyleProperty, "OptionItemNpsLabel");
    				// Net effect on the label: hidden only when IsOther and Selected are both
    				// true, visible in every other case.
    				nameLabel.Triggers.Add(CreateOtherTrigger(typeof(Label), "True", false));
    				nameLabel.Triggers.Add(CreateOtherTrigger(typeof(Label), "False", true));
    				nameLabel.Triggers.Add(CreateNotOtherTrigger(typeof(Label), true));
    				optionGrid.Children.Add(nameLabel);

    				var otherGrid = new Grid
    				{
    					Padding = new Thickness(5d, 5d),
    					BackgroundColor = Color.White,
    					HorizontalOptions = LayoutOptions.FillAndExpand,
    					VerticalOptions = LayoutOptions.StartAndExpand
    				};
    				Grid.SetColumn(otherGrid, 1);
    				// The grid gets the inverse rules, so it is visible only for a selected
    				// "other" option; IsOther true with Selected false hides it.
    				otherGrid.Triggers.Add(CreateOtherTrigger(typeof(Grid), "True", true));
    				otherGrid.Triggers.Add(CreateOtherTrigger(typeof(Grid), "False", false));
    				otherGrid.Triggers.Add(CreateNotOtherTrigger(typeof(Grid), false));

    				var otherEditor = new Editor();
    				// The page's handler receives every property change on this editor, including
    				// the text changes the binding below sends to Otro.
    				otherEditor.PropertyChanged += root.Entry_PropertyChanged;
    				otherEditor.SetBinding(Editor.TextProperty, new Binding("Otro", BindingMode.TwoWay));
    				otherEditor.BackgroundColor = Color.Transparent;
    				otherEditor.SetDynamicResource(VisualElement.StyleProperty, "OptionItemNpsEditor");
    				otherEditor.Triggers.Add(CreateOtherTrigger(typeof(Editor), "True", true));
    				otherEditor.Triggers.Add(CreateOtherTrigger(typeof(Editor), "False", false));
    				otherEditor.Triggers.Add(CreateNotOtherTrigger(typeof(Editor), false));
    				otherGrid.Children.Add(otherEditor);

    				var underline = new BoxView
    				{
    					HeightRequest = 2d,
    					BackgroundColor = new Color(0.11372549086809158, 0.21176470816135406, 0.3960784375667572, 1d),
    					HorizontalOptions = LayoutOptions.Fill,
    					VerticalOptions = LayoutOptions.End
    				};
    				otherGrid.Children.Add(underline);

    				optionGrid.Children.Add(otherGrid);
    				return optionGrid;
    			}

    			/// <summary>
    			/// Both conditions must hold, IsOther equal to "True" and Selected equal to the
    			/// given string; when either stops matching, IsVisible reverts to its untriggered
    			/// value.
    			/// </summary>
    			private static MultiTrigger CreateOtherTrigger(Type targetType, string selected, bool visible)
    			{
    				var trigger = new MultiTrigger(targetType);
    				trigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsOther"), Value = "True" });
    				trigger.Conditions.Add(new BindingCondition { Binding = new Binding("Selected"), Value = selected });
    				trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = visible });
    				return trigger;
    			}

    			/// <summary>
    			/// Covers the remaining case, options whose IsOther is false, regardless of
    			/// Selected.
    			/// </summary>
    			private static DataTrigger CreateNotOtherTrigger(Type targetType, bool visible)
    			{
    				var trigger = new DataTrigger(targetType) { Binding = new Binding("IsOther"), Value = "False" };
    				trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = visible });
    				return trigger;
    			}
    		}
    	}
    }
}
