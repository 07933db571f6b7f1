// Stands in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: an image of a barcode. It holds what to
// encode; the phone draws it with ZXing.Net's writer.
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null);

        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null,
                defaultValueCreator: _ => new EncodingOptions());

        public string BarcodeValue
        {
            get => (string)this.GetValue(BarcodeValueProperty);
            set => this.SetValue(BarcodeValueProperty, value);
        }

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)this.GetValue(BarcodeFormatProperty);
            set => this.SetValue(BarcodeFormatProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)this.GetValue(BarcodeOptionsProperty);
            set => this.SetValue(BarcodeOptionsProperty, value);
        }
    }
}
