/*
 * Row template for the CustomScrollView menu. It is a single-row grid with white text bound to
 * MenuText on the left and an image bound to ImageName on the right, both read from the row's
 * MenuViewModel.
 */
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
	public class MenuViewCell : ViewCell
	{
		public MenuViewCell()
		{
			// Construct the visual tree for the cell   
			Grid grid = new Grid();
			RowDefinition rd1 = new RowDefinition();
			grid.RowDefinitions.Add(rd1);

			// The header and detail text for the cell  
			Label textLabel = new Label { TextColor = Color.White };
			textLabel.SetBinding(Label.TextProperty, "MenuText");
			Grid.SetRow(textLabel, 0);
			textLabel.HorizontalOptions = LayoutOptions.Start;
			textLabel.VerticalOptions = LayoutOptions.Center;
			// Eight units of horizontal padding keep the text and the icon off the row edges.
			grid.Padding = new Thickness(8, 0, 8, 0);

			Image imageLabel = new Image { HorizontalOptions = LayoutOptions.End };
			imageLabel.SetBinding(Image.SourceProperty, "ImageName");

			grid.Children.Add(textLabel);
			grid.Children.Add(imageLabel);


			View = grid;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
	}
}
