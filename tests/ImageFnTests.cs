/*
 * Checks the sizes ImageFn gives back when cropping and when fitting images into a 240 by 245 box.
 */
namespace ProdListMaker.Tests
{
    using System.Drawing;
    using ImageFunction;
    using Xunit;

    public class ImageFnTests
    {
        private readonly ImageFn fn = new ImageFn();

        [Fact]
        public void CropReturnsTheCropArea()
        {
            Assert.Equal(new Size(30, 20), fn.Crop(new Bitmap(100, 80), new Rectangle(10, 10, 30, 20)).Size);
        }

        [Fact]
        public void ResizeKeepsTheAspectRatioInsideTheBox()
        {
            Assert.Equal(new Size(240, 160), fn.Resize(new Bitmap(600, 400), new Size(240, 245)).Size);
            // Width is the limit for 600x400, giving a scale of 0.4 and 240x160; height is the
            // limit for 200x400, giving 0.6125, and 122.5 is expected as 122.
            Assert.Equal(new Size(122, 245), fn.Resize(new Bitmap(200, 400), new Size(240, 245)).Size);
        }

        [Fact]
        public void ResizeImageFitsTheLongerSideToTheBox()
        {
            Assert.Equal(new Size(240, 160), fn.ResizeImage(new Bitmap(600, 400), 240, 245).Size);
            // 100x400 scaled by 245/400 gives a width of 61.25, which is expected as 62 here,
            // while Resize turns 122.5 into 122.
            Assert.Equal(new Size(62, 245), fn.ResizeImage(new Bitmap(100, 400), 240, 245).Size);
        }
    }
}
