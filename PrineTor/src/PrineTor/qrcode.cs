using System.Threading.Tasks;
using ZXing.Mobile;

namespace PrineTor
{
    /// <summary>
    /// Lector de codigos QR (el de otro dispositivo, o el de la web).
    /// </summary>
    class qrcode
    {
        /// <summary>El texto del codigo leido; null si no se leyo ninguno.</summary>
        public async Task<string> scanQR()
        {
            ZXing.Result resultado = await new MobileBarcodeScanner().Scan();
            return resultado?.Text;
        }
    }
}
