/*
 * Draws an overlay that marks every active touch. Each entry in the shared Blob touch lists is
 * converted from screen to canvas coordinates and shown in one of two ways: as a colored ellipse
 * sized to the blob, or, once ImagePath has been set, as a fixed-size square image centered on the
 * touch. The single instance is reached through Instance, and the overlay ignores hit testing so
 * touches pass through to the controls beneath it. Setting ImagePath decodes the image once, and
 * OnRender reads Blob.touchIDs and Blob.currTouchBlobs on every render pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RALNOLIO.Multitouch.Controls
{
    public class TouchViewer : Canvas, ITouchable
    {
        /// <summary>
        /// Brushes are picked by a touch's position in Blob.touchIDs, not by its ID. The table
        /// holds 33 entries: the first 20 are distinct colors and the remaining 13 are all gray.
        /// </summary>
        static SolidColorBrush[] ColorTable = {
                                                  new SolidColorBrush(Colors.Red),
                                                  new SolidColorBrush(Colors.Green),
                                                  new SolidColorBrush(Colors.Blue),
                                                  new SolidColorBrush(Colors.Yellow),
                                                  new SolidColorBrush(Colors.White),
                                                  new SolidColorBrush(Colors.Cyan),
                                                  new SolidColorBrush(Colors.Magenta),
                                                  new SolidColorBrush(Colors.Purple),
                                                  new SolidColorBrush(Colors.Indigo),
                                                  new SolidColorBrush(Colors.Pink),
                                                  new SolidColorBrush(Colors.RoyalBlue),
                                                  new SolidColorBrush(Colors.AliceBlue),
                                                  new SolidColorBrush(Colors.DeepSkyBlue),
                                                  new SolidColorBrush(Colors.CadetBlue),
                                                  new SolidColorBrush(Colors.DarkSlateGray),
                                                  new SolidColorBrush(Colors.Aquamarine),
                                                  new SolidColorBrush(Colors.SeaGreen),
                                                  new SolidColorBrush(Colors.LimeGreen),
                                                  new SolidColorBrush(Colors.GreenYellow),
                                                  new SolidColorBrush(Colors.DarkOrange),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray),
                                                  new SolidColorBrush(Colors.Gray)
                                              };

        internal static TouchViewer instance;
        private BitmapImage BitmapImage;

        /// <summary>
        /// Edge length in pixels, used both for decoding and for drawing the image. A change
        /// reaches decoding only on the next ImagePath change, while OnRender uses the new value at
        /// once.
        /// </summary>
        public static int BitmapImageSize = 32;
        public bool IsTouchChildren { get; set; }

        /// <summary>
        /// Creates the overlay lazily on first access; because the constructor is private, this is
        /// the only way to obtain it.
        /// </summary>
        public static TouchViewer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TouchViewer();
                }

                return instance;
            }
        }

        private TouchViewer()
        {
            // Keeps the overlay from catching mouse and touch hit tests, so input reaches the
            // elements underneath.
            this.IsHitTestVisible = false;
        }

        private string _ImagePath;

        public string ImagePath
        {
            get { return _ImagePath; }
            set
            {
                // Assigning the same path again skips the reload. A new path is decoded at
                // BitmapImageSize square rather than at the file's own size, and Uri(string) needs
                // an absolute path or URI, throwing otherwise.
                if (_ImagePath != value)
                {
                    _ImagePath = value;
                    BitmapImage = new BitmapImage();
                    BitmapImage.BeginInit();
                    BitmapImage.DecodePixelWidth = BitmapImageSize;
                    BitmapImage.DecodePixelHeight = BitmapImageSize;
                    BitmapImage.UriSource = new Uri(_ImagePath);
                    BitmapImage.EndInit();
                    // Freezing makes the bitmap immutable, so it can be drawn repeatedly without
                    // change tracking and shared across threads.
                    BitmapImage.Freeze();
                }
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The loop index i selects both the ID from touchIDs and the brush from ColorTable, so
            // a finger can change color when touches listed before it lift. Null entries in
            // currTouchBlobs are skipped.
            int count = Blob.touchIDs.Count;

            if (BitmapImage == null)
            {
                for (int i = 0; i < count; i++)
                {
                    Blob blob = Blob.currTouchBlobs[Blob.touchIDs[i]];
                    if (blob != null)
                    {
                        // Blob centers are in screen coordinates; PointFromScreen maps them into
                        // this canvas, which requires the canvas to be attached to a presentation
                        // source.
                        Point p = this.PointFromScreen(blob.Center);
                        dc.DrawEllipse(ColorTable[i], null, p, blob.Width / 2, blob.Height / 2);
                    }
                }
            }
            else
            {
                Rect rect = new Rect();
                for (int i = 0; i < count; i++)
                {
                    Blob blob = Blob.currTouchBlobs[Blob.touchIDs[i]];
                    if (blob != null)
                    {
                        Point p = this.PointFromScreen(blob.Center);

                        // BitmapImageSize / 2 is integer division: with 32 the square spans p-16
                        // to p+16, and an odd size such as 33 still offsets by 16.
                        rect.X = p.X - BitmapImageSize / 2;
                        rect.Y = p.Y - BitmapImageSize / 2;
                        rect.Width = BitmapImageSize;
                        rect.Height = BitmapImageSize;
                        dc.DrawImage(BitmapImage, rect);
                    }
                }
            }
        }
    }
}
