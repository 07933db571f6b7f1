// Stands in for FFImageLoading.Forms' ImageSourceConverter: turns a web address into a UriImageSource and
// anything else into a FileImageSource.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
            {
                return null;
            }

            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https")
                ? ImageSource.FromUri(uri)
                : ImageSource.FromFile(value);
        }
    }
}
