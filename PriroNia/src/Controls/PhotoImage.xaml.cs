/*
 * A Grid control that exposes bindable properties for a photo, image sizing, margin, vertical
 * placement, label visibility and a busy flag, and turns a tap into a call on a bound command that
 * receives the current photo. Each setter returns early when the new value equals the current one,
 * and otherwise stores it and raises OnPropertyChanged. The constructor loads the XAML layout
 * first and then sets PhotoTappedCommand, the command the control itself offers, to run
 * OnPhotoTappedAsync. That method sets IsBusy around awaiting the externally supplied
 * TappedCommand, so a bound source can follow the busy state.
 */
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using PriroNia.Common.Models;

namespace PriroNia.Controls
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PhotoImage : Xamarin.Forms.Grid
    {
        /// <summary>
        /// TwoWay mode lets values set from inside the control flow back to the bound source as
        /// well as in from it.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty PhotoProperty = Xamarin.Forms.BindableProperty.Create(nameof(Photo), typeof(Photo), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);

        public Photo Photo
        {
            get => (Photo)GetValue(PhotoProperty);
            set
            {
                // The static Equals(object, object) accepts null on either side, so setting null
                // over an existing null returns here without notifying.
                if (Equals(Photo, value))
                {
                    return;
                }

                SetValue(PhotoProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly Xamarin.Forms.BindableProperty ImageHeightRequestProperty =
                    Xamarin.Forms.BindableProperty.Create(nameof(ImageHeightRequest), typeof(double), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);

		public double ImageHeightRequest
		{
			get => (double)GetValue(ImageHeightRequestProperty);
			set
			{
				// This is an exact double comparison, so only an identical value skips the update.
				if (this.ImageHeightRequest == value)
				{
					return;
				}

				SetValue(ImageHeightRequestProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly Xamarin.Forms.BindableProperty ImageWidthRequestProperty =
					Xamarin.Forms.BindableProperty.Create(nameof(ImageWidthRequest), typeof(double), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);
		public double ImageWidthRequest
		{
			get => (double)GetValue(ImageWidthRequestProperty);
			set
			{
				if (this.ImageWidthRequest == value)
				{
					return;
				}

				SetValue(ImageWidthRequestProperty, value);
				OnPropertyChanged();
			}
		}
        public static readonly Xamarin.Forms.BindableProperty ImageMarginProperty = Xamarin.Forms.BindableProperty.Create(nameof(ImageMargin), typeof(Xamarin.Forms.Thickness), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);
		public Xamarin.Forms.Thickness ImageMargin
		{
			get => (Xamarin.Forms.Thickness)GetValue(ImageMarginProperty);
			set
			{
				// Thickness is compared with its equality operator, so all four sides must match
				// for the update to be skipped.
				if (this.ImageMargin == value)
				{
					return;
				}

				SetValue(ImageMarginProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly Xamarin.Forms.BindableProperty IsImageLabelVisibleProperty = Xamarin.Forms.BindableProperty.Create(nameof(IsImageLabelVisible), typeof(bool), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);
		public bool IsImageLabelVisible
		{
			get => (bool)GetValue(IsImageLabelVisibleProperty);
			set
			{
				if (this.IsImageLabelVisible == value)
				{
					return;
				}

				SetValue(IsImageLabelVisibleProperty, value);
				OnPropertyChanged();
			}
		}
        public static readonly Xamarin.Forms.BindableProperty ImageVerticalOptionsProperty = Xamarin.Forms.BindableProperty.Create(nameof(ImageVerticalOptions), typeof(Xamarin.Forms.LayoutOptions), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);
		public Xamarin.Forms.LayoutOptions ImageVerticalOptions
		{
			get => (Xamarin.Forms.LayoutOptions)GetValue(ImageVerticalOptionsProperty);
			set
			{
				// LayoutOptions is a struct, and the default comparer compares it by value rather
				// than by reference.
				if (EqualityComparer<Xamarin.Forms.LayoutOptions>.Default.Equals(this.ImageVerticalOptions, value))
				{
					return;
				}

				SetValue(ImageVerticalOptionsProperty, value);
				OnPropertyChanged();
			}
		}
        /// <summary>
        /// This is the one registration here with an explicit default, so IsBusy reads false until
        /// it is set.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty IsBusyProperty = Xamarin.Forms.BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(PhotoImage), default(bool), Xamarin.Forms.BindingMode.TwoWay);
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set
            {
                if (IsBusy == value)
                {
                    return;
                }

                SetValue(IsBusyProperty, value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// A plain backing field rather than a bindable property, so this command cannot be the
        /// target of a binding, only read from.
        /// </summary>
        private ICommand photoTappedCommand;

        public ICommand PhotoTappedCommand
        {
            get => photoTappedCommand;
            set
            {
                if (Equals(photoTappedCommand, value))
                {
                    return;
                }

                photoTappedCommand = value;
                OnPropertyChanged();
            }
        }
        public PhotoImage()
        {
            // InitializeComponent runs first, so the layout defined in XAML exists before the
            // command is assigned.
            InitializeComponent();
            // AsyncCommand wraps the Task-returning method so it can be exposed as an ICommand.
            PhotoTappedCommand = new AsyncCommand(OnPhotoTappedAsync);
        }

        public static readonly Xamarin.Forms.BindableProperty TappedCommandProperty = Xamarin.Forms.BindableProperty.Create(
            nameof(TappedCommand), typeof(ICommand), typeof(PhotoImage), null, Xamarin.Forms.BindingMode.TwoWay);

        public AsyncCommand<Photo> TappedCommand
        {
            get => (AsyncCommand<Photo>)GetValue(TappedCommandProperty);
            set
            {
                if (Equals(TappedCommand, value))
                {
                    return;
                }

                SetValue(TappedCommandProperty, value);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// With no TappedCommand bound, a tap does nothing and IsBusy is left unchanged. When one
        /// is bound, IsBusy is set to true, the command is awaited, and IsBusy is set back to false
        /// once it completes.
        /// </summary>
        private async Task OnPhotoTappedAsync()
        {
            if (TappedCommand != null)
            {
                this.IsBusy = true;
                // The Photo value read when the tap runs is passed as the argument, and it may be
                // null if no photo was set.
                await TappedCommand.ExecuteAsync(Photo);
                this.IsBusy = false;
            }
        }
    }
}
