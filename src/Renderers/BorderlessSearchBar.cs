/*
 * A SearchBar subtype that adds no members, so it behaves exactly like SearchBar.
 */
using Xamarin.Forms;

namespace DrareVia.Renderers
{
	public class BorderlessSearchBar : SearchBar
	{
		public BorderlessSearchBar()
		{
		}
	}
}
