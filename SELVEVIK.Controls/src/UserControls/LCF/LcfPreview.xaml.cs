/*
 * Shows a low-resolution RGB frame as a bitmap image. It can blur the frame with a separable
 * Gaussian kernel and mix in ambient and image brightness before drawing. Setting Resolution
 * rebuilds the bitmap, filled with the ambient level, and setting BlurRadius rebuilds the kernel.
 * SetByteData checks the data length, swaps each pixel into the bitmap's blue-green-red order,
 * blurs rows then columns, scales the brightness and writes the whole frame in one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AutoMapper;
using Color = System.Windows.Media.Color;
using SELVEVIK.Controllers;

namespace SELVEVIK.Controls.UserControls.LCF
{
    /// <summary>
    /// Interaction logic for LcfPreview.xaml
    /// </summary>
    public partial class LcfPreview : UserControl
    {
        #region private fields

        /// <summary>
        /// Width and height in pixels; any fractional part is truncated wherever it is used.
        /// </summary>
        private Size resolution;
        private WriteableBitmap writeableBitmap;
        /// <summary>
        /// Normalized weights, 2 * blurRadius + 1 of them, with the centre weight at index
        /// blurRadius.
        /// </summary>
        private double[] blurMatrix;
        private int blurRadius;
        /// <summary>
        /// Rectangle covering the whole bitmap, rebuilt together with it.
        /// </summary>
        private Int32Rect drawRect;

        #endregion

        #region public properties

        public double AmbientBrightness { get; set; }

        public double ImageBrightness { get; set; }

        public int BlurRadius 
        {
            get { return blurRadius; }
            set
            {
                blurRadius = value;
                CalculateKernelForBlurRadius();
            }
        }
        
        public Size Resolution
        {
            get { return resolution; }
            
            set
            {
                resolution = value;
                CreateNewGrid();
            }
        }

        private int PixelCount
        {
            // For example, 16x9 gives 144 pixels, so SetByteData expects 432 bytes.
            get { return (int)Resolution.Width * (int)Resolution.Height; }
        }

        #endregion

        #region constructor/destructor
        public LcfPreview()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Starts with a 1x1 bitmap and a radius-1 kernel, so SetByteData has a bitmap and a
            // kernel before any real resolution is set.
            Resolution = new Size(1, 1);
            BlurRadius = 1;
        }
        #endregion

        #region public methods

        public void SetByteData(byte[] imageData)
        {
            // The input must hold three bytes per pixel, row by row.
            if (imageData.Length != PixelCount * 3)
            {
                // if the data does not match the grid size, reset the grid and draw nothing.
                CreateNewGrid();
                return;
            }
            var image = ReverseRgbOrder(imageData);
            
            // A radius of 1 or less skips blurring, so the default radius draws frames unblurred.
            if (BlurRadius > 1)
            {
                var blurHorizontal = BlurHorizontal(image);
                image = BlurVertical(blurHorizontal);         
            }

            if (AmbientBrightness > 0 || ImageBrightness < 1)
            {
                for (int i = 0; i < image.Count; i++)
                {
                    // Each byte becomes v*(1-a)*b + 255*a, capped at 255. For example, v=200,
                    // a=0.1, b=0.5 gives 90 + 25.5 = 115.5, stored as 115. With both properties
                    // left at zero, every byte becomes 0.
                    image[i] = (byte)Math.Min(255, image[i] * (1 - AmbientBrightness) * ImageBrightness + 255 * AmbientBrightness);
                }
            }

            // The stride is width * 3 because each Bgr24 pixel takes three bytes.
            writeableBitmap.WritePixels(drawRect, image.ToArray(), (int)Resolution.Width * 3, 0);
        }

        #endregion

        #region private methods

        private List<byte> BlurHorizontal(List<byte> imageData)
        {
            var result = new List<byte>();
            int index = 0;
            for (int row = 0; row < (int)Resolution.Height; row++)
                for (int pixel = 0; pixel < (int)Resolution.Width; pixel++)
                    for (int val = 0; val < 3; val++)
                    {
                        // Horizontal neighbours are three bytes apart, so each colour channel is
                        // blurred only with the same channel.
                        byte blurredByte = CalculateDirectionalBlur(pixel, (int)Resolution.Width,
                            imageData, index, 3);

                        result.Add(blurredByte);
                        index++;
                    }
            return result;
        }

        private List<byte> BlurVertical(List<byte> imageData)
        {
            var result = new List<byte>();
            int index = 0;
            for (int row = 0; row < (int)Resolution.Height; row++)
                for (int pixel = 0; pixel < (int)Resolution.Width; pixel++)
                    for (int val = 0; val < 3; val++)
                    {
                        // Vertical neighbours are one row, 3 * width bytes, apart; the row index
                        // bounds the offsets.
                        byte blurredByte = CalculateDirectionalBlur(row, (int)Resolution.Height,
                            imageData, index, 3 * (int)Resolution.Width);

                        result.Add(blurredByte);
                        index++;
                    }
            return result;
        }

        private List<byte> ReverseRgbOrder(byte[] rgbData)
        {
            var returnData = new List<byte>();
            for (int i = 0; i < PixelCount; i++)
            {
                // Swaps the first and third byte of each pixel; for example, R,G,B of 10,20,30 is
                // stored as 30,20,10.
                returnData.Add(rgbData[3 * i + 2]);
                returnData.Add(rgbData[3 * i + 1]);
                returnData.Add(rgbData[3 * i]);
            }
            return returnData;
        }

        private byte CalculateDirectionalBlur(int position, int maxValue, List<byte> imageData, int pixel, int stepSize)
        {
            double newValue = 0;
            int index = 0;
            for (int offset = -blurRadius; offset <= blurRadius; offset++)
            {
                // Samples beyond the edge are skipped, not clamped, so edge pixels lose those
                // weights and come out darker. With radius 2, the first pixel keeps only the
                // weights for offsets 0 to 2.
                if (0 <= position + offset && position + offset < maxValue)
                {
                    newValue += imageData[pixel + offset * stepSize] * blurMatrix[index];
                }
                index++;
            }
            // The cast truncates toward zero, so 127.9 becomes 127.
            return (byte)(newValue);
        }

        private void CalculateKernelForBlurRadius()
        {
            blurMatrix = new double[blurRadius * 2 + 1];

            // Sigma is a third of the radius, so the kernel spans three sigma on each side; radius
            // 3 gives sigma 1 and s = 2.
            double sigma = blurRadius / 3d;
            double s = 2.0 * Math.Pow(sigma, 2);
            double oneOverSqrtSPi = 1.0 / Math.Sqrt(Math.PI * s);

            int index = 0;
            for (int x = -blurRadius; x <= blurRadius; x++)
            {
                double val1 = Math.Pow(x, 2);
                double val2 = -(val1 / s);
                double val3 = Math.Pow(Math.E, val2);
                double finalVal = oneOverSqrtSPi * val3;

                blurMatrix[index] = finalVal;
                index++;
            }

            // After normalizing, the weights sum to 1, so a flat area keeps its value apart from
            // truncation. This also cancels the constant factor above.
            NormalizeKernel();
        }

        private void NormalizeKernel()
        {
            double sum = 0.0;
            for (int i = 0; i < blurMatrix.Length; i++)
            {
                sum += blurMatrix[i];
            }

            for (int i = 0; i < blurMatrix.Length; i++)
            {
                blurMatrix[i] = blurMatrix[i] / sum;
            }
        }

        private void CreateNewGrid()
        {
            writeableBitmap = new WriteableBitmap((int)Resolution.Width,
                (int)Resolution.Height, 96, 96, PixelFormats.Bgr24, BitmapPalettes.Halftone256);

            var blackList = new List<byte>();
            for (int i = 0; i < ((int)Resolution.Width * (int)Resolution.Height * 3); i++)
            {
                // Fills the bitmap with the ambient level rather than black; for example, 0.2
                // gives byte 51 in every channel.
                blackList.Add((byte)(AmbientBrightness * 255));
            }
            drawRect = new Int32Rect(0, 0, (int)Resolution.Width, (int)Resolution.Height);

            writeableBitmap.WritePixels(drawRect, blackList.ToArray(), (int)Resolution.Width * 3, 0);

            // The Image element now shows this bitmap, and later frames are written into it in
            // place.
            image.Source = writeableBitmap;
        }

        #endregion
    }
}
