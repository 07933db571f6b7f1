/*
 * Lazily builds and then reuses two Frame styles for indicator items. The selected style fills the
 * frame with white whose alpha is multiplied by 0.8, from 1 to 0.8. The unselected style is
 * transparent with a border in that same translucent white. Each style is created on its first
 * get, and every later get returns that same instance.
 */
using Xamarin.Forms;

namespace DrareVia.Styles
{
	public static class DefaultIndicatorItemStyles
	{
		static Style _defaultSelectedIndicatorItemStyle;
		static Style _defaultUnselectedIndicatorItemStyle;

		public static Style DefaultSelectedIndicatorItemStyle
		{
			get
			{
				if (_defaultSelectedIndicatorItemStyle == null)
				{
					_defaultSelectedIndicatorItemStyle = new Style(typeof(Frame))
					{
						Setters = {
							new Setter{ Property = Frame.BackgroundColorProperty, Value = Color.White.MultiplyAlpha(0.8) }
						}
					};
				}
				return _defaultSelectedIndicatorItemStyle;
			}
		}

		public static Style DefaultUnselectedIndicatorItemStyle
		{
			get
			{
				if (_defaultUnselectedIndicatorItemStyle == null)
				{
					_defaultUnselectedIndicatorItemStyle = new Style(typeof(Frame))
					{
						Setters = {
							new Setter{ Property = Frame.BackgroundColorProperty, Value = Color.Transparent },
							new Setter{ Property = Frame.BorderColorProperty, Value = Color.White.MultiplyAlpha(0.8) }
						}
					};
				}
				return _defaultUnselectedIndicatorItemStyle;
			}
		}

	}
}
