// Stand-in for the ZXing.Net.Mobile and ZXing.Net.Mobile.Forms packages: the scanner asks the host for the text the code would hold; ZXing.Net encodes the codes shown.
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public async Task<Result> Scan()
        {
            var text = await Application.Current.MainPage.DisplayPromptAsync("scan", "Texto del código");
            return text == null ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>Shows BarcodeValue as a code; the host shows the value.</summary>
    public class ZXingBarcodeImageView : Image
    {
        public string BarcodeValue { get => Get<string>(); set { Set(value); Source = value == null ? null : "qr:" + value; } }
        public BarcodeFormat BarcodeFormat { get; set; }
        public ZXing.Common.EncodingOptions BarcodeOptions { get; set; }
    }
}
