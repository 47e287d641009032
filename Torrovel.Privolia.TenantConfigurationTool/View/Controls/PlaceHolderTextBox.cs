using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Torrovel.Privolia.TenantConfigurationTool.View.Controls
{
	/// <summary>
	/// Shows the placeholder by writing it into Text in PlaceHolderColour, so while the box is
	/// empty Text equals PlaceHolderText and readers must treat that value as empty.
	/// </summary>
	public class PlaceHolderTextBox : TextBox
	{
		public PlaceHolderTextBox()
		{
			PlaceHolderColour = Brushes.Silver;

			this.GotKeyboardFocus += GotKeyboardFocused;
			this.GotMouseCapture += GotMousFocused;
			this.PreviewKeyDown += KeyPressed;
			this.PreviewKeyUp += KeyUpPressed;
			this.LostFocus += TextBoxLeave;
			this.TextChanged += TextHasChanged;
		}

		/// <summary>
		/// Backfeld für den Placeholder Text
		/// </summary>
		private string _placeHolderText = string.Empty;

		/// <summary>
		/// Schriftfarbe des eingegebenen Textes
		/// </summary>
		private System.Windows.Media.Brush MainTextColour { get; set; } = null;

		/// <summary>
		/// Schriftfarbe des Placeholders
		/// </summary>
		public System.Windows.Media.Brush PlaceHolderColour { get; set; }

		/// <summary>
		/// Placeholder Text
		/// </summary>
		public string PlaceHolderText
		{
			get { return _placeHolderText; }
			set
			{
				string oldPlaceholderText = _placeHolderText;

				_placeHolderText = value;
				// The current Foreground becomes the typing colour, unless it is the placeholder
				// colour of a placeholder already shown.
				if (MainTextColour == null || this.Foreground != PlaceHolderColour)
				{
					MainTextColour = this.Foreground;
				}
				SetPlaceHolderText(PlaceHolderText, oldPlaceholderText);
			}
		}

		/// <summary>
		/// Methode zum setzen des standard Placeholder-Textes
		/// </summary>
		/// <param name="placeHolderText"></param>
		private void SetPlaceHolderText(string placeHolderText, string oldText)
		{
			// Replaces only text still equal to the old placeholder, or empty on the first set, so
			// typed text survives a new placeholder.
			if (this.Text == oldText)
			{
				this.Text = placeHolderText;
				this.Foreground = PlaceHolderColour;
			}
		}

		/// <summary>
		/// Setzt den Cursor an den Anfang, wenn die Maus den Fokus holt und der Placeholder angezeigt wird
		/// </summary>
		/// <param name="sender">object Sender</param>
		/// <param name="e">MouseEventArgs Args</param>
		private void GotMousFocused(object sender, MouseEventArgs e)
		{
			if (this.Text == PlaceHolderText)
			{
				this.CaretIndex = 0;
			}
		}

		/// <summary>
		/// Setzt den Cursor an den Anfang, wenn die Tastatur den Fokus holt und der Placeholder angezeigt wird
		/// </summary>
		/// <param name="sender">object Sender</param>
		/// <param name="e">KeyboardFocusChangedEventArgs Args</param>
		private void GotKeyboardFocused(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (this.Text == PlaceHolderText)
			{
				this.CaretIndex = 0;
			}
		}

		/// <summary>
		/// Registrierung des KeyEvents
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void KeyPressed(object sender, KeyEventArgs e)
		{
			// Runs on PreviewKeyDown, before the key is inserted, so the colour is restored and
			// the placeholder cleared ahead of the typed character.
			if (this.Foreground != MainTextColour)
			{
				this.Foreground = MainTextColour;
			}

			if (this.Text == PlaceHolderText)
			{
				this.Text = string.Empty;
			}
		}

		/// <summary>
		/// Key UP-Event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void KeyUpPressed(object sender, KeyEventArgs e)
		{
			// Restores the placeholder once the box is emptied, for example by Backspace.
			if (this.Text == string.Empty)
			{
				this.SetPlaceHolderText(PlaceHolderText, string.Empty);
			}
		}

		/// <summary>
		/// Setzt den Placeholder wenn leer
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBoxLeave(object sender, RoutedEventArgs e)
		{
			if (this.Text == string.Empty)
			{
				this.SetPlaceHolderText(PlaceHolderText, string.Empty);
			}
		}

		/// <summary>
		/// Überprüft ob eine Textänderung vorliegt
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">TextChangedEventArgs</param>
		private void TextHasChanged(object sender, TextChangedEventArgs e)
		{
			// MainTextColour stays null until PlaceHolderText is set, so no colour is forced
			// before then.
			if (MainTextColour != null && this.Text != PlaceHolderText && this.Foreground != MainTextColour)
			{
				this.Foreground = MainTextColour;
			}
		}
	}
}
