/*
 * Image helpers built on System.Drawing that crop to a rectangle, scale an image to fit a target
 * size while keeping its aspect ratio, and save a bitmap as JPEG at a chosen quality. The methods
 * share no state and each returns a new bitmap, leaving its input untouched.
 */
namespace ImageFunction
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;

    public class ImageFn
    {
        public Image Crop(Image img, Rectangle cropArea)
        {
            // The source is copied into a Bitmap so Clone can cut out cropArea, which must lie
            // within the image bounds.
            Bitmap bmpImage = new Bitmap(img);
            Bitmap bmpCrop = bmpImage.Clone(cropArea, bmpImage.PixelFormat);

            return (bmpCrop);
        }

        public Image Resize(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            // Each factor is target over source, so 800x600 into 400x400 gives 0.5 and about
            // 0.667.
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            // The smaller factor wins so both sides fit; in the example 0.5 yields 400x300, with
            // the int casts truncating any fraction.
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }

        public Bitmap ResizeImage(Bitmap mg, int width, int height)
        {

            Size newsize = new Size(width, height);
            double ratio = 0;
            bool Xbool = false;
            bool Ybool = false;


            Bitmap backgroundImage = null;

            // The axis with the larger source-to-target ratio limits the fit: 800x600 into 400x400
            // compares 2 with 1.5, so width limits and the ratio is 2; equal ratios take the
            // height branch.
            if ((mg.Width / Convert.ToDouble(newsize.Width)) > (mg.Height / Convert.ToDouble(newsize.Height)))
            {
                ratio = Convert.ToDouble(mg.Width) / Convert.ToDouble(newsize.Width);
                Xbool = true;
            }
            else
            {
                ratio = Convert.ToDouble(mg.Height) / Convert.ToDouble(newsize.Height);
                Ybool = true;
            }



            // Ceiling rounds up, so the example gives 400x300.
            double newImageHeight = Math.Ceiling(mg.Height / ratio);
            double newImageWidth = Math.Ceiling(mg.Width / ratio);
            Size imgSize = new Size((int)newImageWidth, (int)newImageHeight);

            // The limiting axis takes the exact target size and the other the scaled size, so the
            // canvas is not padded out to the full target.
            if (Xbool == true)
            {
                backgroundImage = new Bitmap(newsize.Width, imgSize.Height);
            }
            if (Ybool == true)
            {
                backgroundImage = new Bitmap(imgSize.Width, newsize.Height);
            }

            Graphics graphicsHandle = Graphics.FromImage(backgroundImage);
            graphicsHandle.SmoothingMode = SmoothingMode.HighQuality;
            graphicsHandle.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphicsHandle.PixelOffsetMode = PixelOffsetMode.HighQuality;
            Rectangle rectangle = new Rectangle(0, 0, imgSize.Width, imgSize.Height);
            graphicsHandle.DrawImage(mg, rectangle, 0, 0, mg.Width, mg.Height, GraphicsUnit.Pixel);


            return backgroundImage;
        }

        /// <summary>
        /// If no JPEG encoder is found the method returns without writing anything.
        /// </summary>
        private void SaveJpeg(string path, Bitmap img, long quality)
        {
            // Encoder parameter for image quality
            EncoderParameter qualityParam = new EncoderParameter(Encoder.Quality, quality);

            // Jpeg image codec
            ImageCodecInfo jpegCodec = this.getEncoderInfo("image/jpeg");
            if (jpegCodec == null)
                return;

            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;

            img.Save(path, jpegCodec, encoderParams);
        }

        /// <summary>
        /// Returns the first installed encoder whose MIME type matches exactly, case included, or
        /// null when none does.
        /// </summary>
        private ImageCodecInfo getEncoderInfo(string mimeType)
        {
            // Get image codecs for all image formats
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            // Find the correct image codec
            for (int i = 0; i < codecs.Length; i++)
                if (codecs[i].MimeType == mimeType)
                    return codecs[i];
            return null;
        }

    }

}
