// Stand-in for the QRCoder.Xaml package (not served here): draws the modules of QRCoder's QRCodeData as a WPF DrawingImage.
using System.Windows;
using System.Windows.Media;

namespace QRCoder.Xaml
{
    public class XamlQRCode
    {
        private readonly QRCodeData _data;

        public XamlQRCode(QRCodeData data)
        {
            _data = data;
        }

        public DrawingImage GetGraphic(int pixelsPerModule, string darkColorHex, string lightColorHex, bool drawQuietZones)
        {
            var quietZone = drawQuietZones ? 0 : 4;
            var size = _data.ModuleMatrix.Count - quietZone * 2;
            var modules = new GeometryGroup();
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    if (_data.ModuleMatrix[y + quietZone][x + quietZone])
                    {
                        modules.Children.Add(new RectangleGeometry(new Rect(x * pixelsPerModule, y * pixelsPerModule, pixelsPerModule, pixelsPerModule)));
                    }
                }
            }

            var converter = new BrushConverter();
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing((Brush)converter.ConvertFromString(lightColorHex), null,
                new RectangleGeometry(new Rect(0, 0, size * pixelsPerModule, size * pixelsPerModule))));
            drawing.Children.Add(new GeometryDrawing((Brush)converter.ConvertFromString(darkColorHex), null, modules));
            return new DrawingImage(drawing);
        }
    }
}
