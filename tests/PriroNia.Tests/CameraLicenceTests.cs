/*
 * Checks that adding a FrameReceived handler to a freshly built CameraView throws a
 * RasterException whose code is NotInitialized.
 */
using Leadtools;
using Leadtools.Camera.Xamarin;
using Xunit;

namespace PriroNia.Tests
{
    public class CameraLicenceTests
    {
        [Fact]
        public void CameraView_RefusesFrameHandlersWhileFormsSupportIsLocked()
        {
            var view = new CameraView();
            var error = Assert.Throws<RasterException>(() => view.FrameReceived += e => { });
            Assert.Equal(RasterExceptionCode.NotInitialized, error.Code);
        }
    }
}
