// Stand-in for SignaturePad.Forms (SignaturePadView, SignaturePadCanvasView, SignatureImageFormat): only the members
// this app calls. There is no drawing surface on the headless phone, so the pad holds no strokes unless the host
// adds some (AddStroke); with no strokes GetImageStreamAsync returns null, as the real pad does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Jpeg,
        Png,
    }

    /// <summary>The drawing area: keeps the strokes drawn on it.</summary>
    public class SignaturePadCanvasView : View
    {
        private readonly List<Point[]> _strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;

        public event EventHandler Cleared;

        public bool IsBlank => _strokes.Count == 0;

        public IReadOnlyList<Point[]> Strokes => _strokes;

        /// <summary>What a finger lifting off the pad does: records the stroke and raises StrokeCompleted.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            var stroke = points?.ToArray() ?? throw new ArgumentNullException(nameof(points));
            if (stroke.Length == 0)
            {
                return;
            }
            _strokes.Add(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            _strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }
    }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty SignatureLineColorProperty =
            BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Gray);

        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "clear");

        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), "sign above the line");

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "X");

        public SignaturePadView()
        {
            SignaturePadCanvas = new SignaturePadCanvasView();
            Children.Add(SignaturePadCanvas);
        }

        public SignaturePadCanvasView SignaturePadCanvas { get; }

        public bool IsBlank => SignaturePadCanvas.IsBlank;

        public Color SignatureLineColor
        {
            get => (Color)GetValue(SignatureLineColorProperty);
            set => SetValue(SignatureLineColorProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public string ClearText
        {
            get => (string)GetValue(ClearTextProperty);
            set => SetValue(ClearTextProperty, value);
        }

        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }

        public string PromptText
        {
            get => (string)GetValue(PromptTextProperty);
            set => SetValue(PromptTextProperty, value);
        }

        public void Clear() => SignaturePadCanvas.Clear();

        /// <summary>
        /// The signature as an image. No strokes: null. Otherwise this stand-in has no rasteriser and writes the
        /// strokes as text (one line per stroke of "x,y" points, then the format and colours) so the bytes depend
        /// on what was drawn.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (SignaturePadCanvas.IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }
            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 1024, leaveOpen: true))
            {
                writer.WriteLine($"signature {format} stroke={strokeColor.ToHex()} fill={fillColor.ToHex()} crop={shouldCrop} aspect={keepAspectRatio}");
                foreach (var stroke in SignaturePadCanvas.Strokes)
                {
                    writer.WriteLine(string.Join(" ", stroke.Select(p => FormattableString.Invariant($"{p.X},{p.Y}"))));
                }
            }
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }
    }
}
