/*
 * Code-behind for a rounded panel control whose text, icon, text alignment and inner height are
 * bindable properties for its XAML to use. Each wrapper property reads and writes its
 * BindableProperty, and its setter returns early when the new value equals the current one.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShowroomButton : PancakeView
	{
		public static readonly BindableProperty TextVerticalOptionsProperty = BindableProperty.Create(nameof(TextVerticalOptions), typeof(LayoutOptions), typeof(ShowroomButton));

		/// <summary>
		/// No default value is given, so the getter returns 0 until a value is set.
		/// </summary>
		public static readonly BindableProperty InnerHeightRequestProperty = BindableProperty.Create(nameof(InnerHeightRequest), typeof(int), typeof(ShowroomButton));
		public static readonly BindableProperty IconFontImageSourceProperty =
			BindableProperty.Create(nameof(IconFontImageSource), typeof(FontImageSource), typeof(ShowroomButton));

		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ShowroomButton));

		public int InnerHeightRequest
		{
			get { return (int)GetValue(InnerHeightRequestProperty); }
			set
			{
				if (InnerHeightRequest == value)
					return;

				SetValue(InnerHeightRequestProperty, value);
				// With no argument, OnPropertyChanged takes the caller's name, InnerHeightRequest,
				// through CallerMemberName.
				OnPropertyChanged();
			}
		}
		public FontImageSource IconFontImageSource
		{
			get { return (FontImageSource)GetValue(IconFontImageSourceProperty); }
			set
			{
				if (Equals(IconFontImageSource, value))
					return;

				SetValue(IconFontImageSourceProperty, value);
				OnPropertyChanged();
			}
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set
			{
				// The comparison is ordinal, so text that differs only in letter case still counts
				// as a change and is stored.
				if (String.Equals(Text, value, StringComparison.Ordinal))
					return;

				SetValue(TextProperty, value);
				OnPropertyChanged();
			}
		}

		public LayoutOptions TextVerticalOptions
		{
			get { return (LayoutOptions)GetValue(TextVerticalOptionsProperty); }
			set
			{
				if (EqualityComparer<LayoutOptions>.Default.Equals(TextVerticalOptions, value))
					return;

				SetValue(TextVerticalOptionsProperty, value);
				OnPropertyChanged();
			}
		}
		public ShowroomButton()
		{
			// This builds the child views declared in the matching XAML file.
			InitializeComponent();
            
        }
    }
}
