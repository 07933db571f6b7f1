// Stands in for FFImageLoading.Forms' CachedImage: an image that fades in once loaded. Here it is an Image
// that keeps the fade setting.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty FadeAnimationEnabledProperty =
            BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool), typeof(CachedImage), true);

        public bool FadeAnimationEnabled
        {
            get => (bool)this.GetValue(FadeAnimationEnabledProperty);
            set => this.SetValue(FadeAnimationEnabledProperty, value);
        }
    }
}
