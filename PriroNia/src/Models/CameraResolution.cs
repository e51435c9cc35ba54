/*
 * Describes one camera capture setting: a display name, a LEADTOOLS capture quality and, for
 * custom quality only, an explicit size. The constructor enforces that a size is given exactly
 * when quality is Custom. The subclasses are fixed presets for the named qualities plus a
 * size-based custom one. Values cannot change after construction, and equality compares name,
 * quality and size together.
 */
using System;
using Leadtools;
using Leadtools.Camera.Xamarin;

namespace PriroNia.Models
{
    public class CameraResolution
    {
        public static CameraResolution Default
        {
            get { return DefaultCameraResolution; }
        }

        /// <summary>
        /// Built once by the static initializer as a custom-size resolution, so Default returns the
        /// same instance every time.
        /// </summary>
        private static readonly CameraResolution DefaultCameraResolution =
            new CameraResolutionCustom(new LeadSize(960, 540));

        public CameraResolution(string name, CaptureQuality quality, LeadSize? size)
        {
            if (size != null && !quality.Equals(CaptureQuality.Custom))
            {
                throw new ArgumentException("Quality must be Custom if a Size is specified");
            }

            if (size == null && quality.Equals(CaptureQuality.Custom))
            {
                throw new ArgumentException("Size is required for Custom quality");
            }

            Name = name;
            Quality = quality;
            Size = size;
        }

        public string Name { get; private set; }

        public CaptureQuality Quality { get; private set; }

        public LeadSize? Size { get; private set; }

        /// <summary>
        /// Height is divided by width after a cast to float, so the fraction is kept. Preset
        /// qualities have no size and report 0 here, as they do for PixelCount.
        /// </summary>
        public float AspectRatio
        {
            get { return Size != null ? (float)Size.Value.Height/Size.Value.Width : 0; }
        }

        public int PixelCount
        {
            get { return Size != null ? Size.Value.Height*Size.Value.Width : 0; }
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var resolution = obj as CameraResolution;

            return (resolution != null) && resolution.Name == Name && resolution.Quality == Quality
                   && resolution.Size == Size;
        }

        /// <summary>
        /// Summing the three hashes keeps equal instances on equal hashes; a null Size contributes
        /// 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode() + Quality.GetHashCode() + Size.GetHashCode();
        }
    }

    public class CameraResolutionCustom : CameraResolution
    {
        /// <summary>
        /// The generated name puts the height first, then the width, joined by "x".
        /// </summary>
        public CameraResolutionCustom(LeadSize size)
            : base(string.Format("{0}x{1}", size.Height, size.Width), CaptureQuality.Custom, size)
        {
        }
    }

    public class CameraResolutionLow : CameraResolution
    {
        public CameraResolutionLow() : base("Low", CaptureQuality.Low, null)
        {
        }
    }

    public class CameraResolutionMedium : CameraResolution
    {
        public CameraResolutionMedium() : base("Medium", CaptureQuality.Medium, null)
        {
        }
    }

    public class CameraResolutionHigh : CameraResolution
    {
        public CameraResolutionHigh() : base("High", CaptureQuality.High, null)
        {
        }
    }
}
