/*
 * A Picker subtype that adds no members, so it behaves exactly like Picker.
 */
using Xamarin.Forms;

namespace DrareVia.Renderers
{
	public class BorderlessPicker : Picker
	{

		public BorderlessPicker()
		{
		}
	}
}
