/*
 * An Editor subtype that adds no members, so it behaves exactly like Editor.
 */
using Xamarin.Forms;

namespace DrareVia.Renderers
{
	public class BorderlessEditor : Editor
	{

		public BorderlessEditor()
		{
		}
	}
}
