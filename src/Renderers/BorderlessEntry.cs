/*
 * An Entry subtype that adds no members, so it behaves exactly like Entry.
 */
using Xamarin.Forms;

namespace DrareVia.Renderers
{
	public class BorderlessEntry : Entry
	{

		public BorderlessEntry()
		{
		}
	}
}
