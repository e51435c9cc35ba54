/*
 * A platform-neutral map view. Bindable properties push state into it: a map action and location,
 * floor, floor map and room identifiers. User interactions come back through the public On
 * methods. Each of these sets ShowingAnnotation or IsNavigating, raises its event and, except for
 * cancel, runs its bound command when one is set. That way both event subscribers and page models
 * learn of the same interaction. Every setter returns early when the value is unchanged, so no
 * redundant change notice is raised.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using PriroNia.Interfaces;
using PriroNia.Models;
using PriroNia.PageModels;

namespace PriroNia.Controls.MapView
{
    public class MapControl : View
    {
        public event EventHandler<PlacemarkClickEventArgs> PlacemarkClicked;
        public event EventHandler RequestDirections;
        public event EventHandler CancelDirections;
        public event EventHandler<EventArgs> ShowMapPicker;

       
        

        public MapRequestAction MapAction
        {
            get => (MapRequestAction)GetValue(MapActionProperty);
            set
            {
                // The guard and OnPropertyChanged call run only when code assigns through this
                // property. Bindings write through SetValue directly and skip this setter.
                if (MapAction == value)
                {
                    return;
                }

                SetValue(MapActionProperty, value);
                // OnPropertyChanged takes the caller's member name, so it announces MapAction
                // without naming it.
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// OneWay: values flow from the binding source into the control, and writes made inside the
        /// control are not pushed back to the source.
        /// </summary>
        public static readonly BindableProperty MapActionProperty = BindableProperty.Create(
            nameof(MapAction), typeof(MapRequestAction), typeof(MapControl), null, BindingMode.OneWay);


        public string MeridianLocationID
        {
            get => (string)GetValue(MeridianLocationIDProperty);
            set
            {
                // Ordinal comparison is case-sensitive and counts two nulls as equal. For example,
                // "a" then "A" stores and notifies, while null then null returns early.
                if (String.Equals(MeridianLocationID,value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(MeridianLocationIDProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty MeridianLocationIDProperty = BindableProperty.Create(
            nameof(MeridianLocationID), typeof(string), typeof(MapControl), null, BindingMode.OneWay);


        public string MeridianFloorID
        {
            get => (string)GetValue(MeridianFloorIDProperty);
            set
            {
                if (String.Equals(MeridianFloorID,value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(MeridianFloorIDProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty MeridianFloorIDProperty = BindableProperty.Create(
            nameof(MeridianFloorID), typeof(string), typeof(MapControl), null, BindingMode.OneWay);

        public string MeridianFloorMapID
        {
            get => (string)GetValue(MeridianFloorMapIDProperty);
            set
            {
                if (String.Equals(MeridianFloorMapID,value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(MeridianFloorMapIDProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty MeridianFloorMapIDProperty = BindableProperty.Create(
            nameof(MeridianFloorMapID), typeof(string), typeof(MapControl), null, BindingMode.OneWay);


        public string MeridianShowRoom
        {
            get => (string)GetValue(MeridianShowRoomProperty);
            set
            {
                if (String.Equals(MeridianShowRoom,value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(MeridianShowRoomProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty MeridianShowRoomProperty = BindableProperty.Create(
            nameof(MeridianShowRoom), typeof(string), typeof(MapControl), null, BindingMode.OneWay);

        /// <summary>
        /// Declare CommandProperty to get the command behind the button
        /// </summary>
        public static readonly BindableProperty PlacemarkClickedCommandProperty =
            BindableProperty.Create(nameof(PlacemarkClickedCommand), typeof(ICommand),
                typeof(MapControl), null, BindingMode.OneWay);

        /// <summary>
        /// Declare CommandProperty to get the command behind the button
        /// </summary>
        public static readonly BindableProperty DirectionsClickedCommandProperty =
            BindableProperty.Create(nameof(DirectionsClickedCommand), typeof(ICommand),
                typeof(MapControl), null, BindingMode.OneWay);

        /// <summary>
        /// Declare CommandProperty to get the command behind the button
        /// </summary>
        public static readonly BindableProperty MapPickerClickedCommandProperty =
            BindableProperty.Create(nameof(MapPickerClickedCommand), typeof(ICommand),
                typeof(MapControl), null, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the command to be called when the button is tapped
        /// </summary>
        public ICommand PlacemarkClickedCommand
        {
            get => (ICommand)GetValue(PlacemarkClickedCommandProperty);
            set
            {
                // Static object.Equals is true for two nulls or the same instance. Otherwise it
                // uses the command's own Equals, which is reference equality unless overridden.
                if (Equals(PlacemarkClickedCommand, value))
                {
                    return;
                }

                SetValue(PlacemarkClickedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the command to be called when the button is tapped
        /// </summary>
        public ICommand DirectionsClickedCommand
        {
            get => (ICommand)GetValue(DirectionsClickedCommandProperty);
            set
            {
                if (Equals(DirectionsClickedCommand, value))
                {
                    return;
                }

                SetValue(DirectionsClickedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the command to be called when the button is tapped
        /// </summary>
        public ICommand MapPickerClickedCommand
        {
            get => (ICommand)GetValue(MapPickerClickedCommandProperty);
            set
            {
                if (Equals(MapPickerClickedCommand, value))
                {
                    return;
                }

                SetValue(MapPickerClickedCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public void OnPlacemarkClicked(PlacemarkClickEventArgs args)
        {
            // The flag is set before the event and command run, so their handlers already see the
            // annotation as shown.
            ShowingAnnotation = true;
            PlacemarkClicked?.Invoke(this, args);
            // The command receives the same args object as its parameter, so a page model can read
            // Uid and Title from it.
            PlacemarkClickedCommand?.Execute(args);
        }

        public void OnRequestDirections(EventArgs args)
        {
            // Starting directions turns navigation on and hides the annotation before listeners
            // are told.
            IsNavigating = true;
            ShowingAnnotation = false;
            RequestDirections?.Invoke(this, args);
            DirectionsClickedCommand?.Execute(args);
        }

        public void OnCancelDirections(EventArgs args)
        {
            // Cancel has no command property, so only PlacemarkClicked-style event subscribers to
            // CancelDirections hear of it.
            IsNavigating = false;
            ShowingAnnotation = false;
            CancelDirections?.Invoke(this, args);
        }

        public void OnMapPickerClicked()
        {
            IsNavigating = false;
            ShowingAnnotation = false;
            // Both the event and the command receive null rather than an EventArgs instance.
            ShowMapPicker?.Invoke(this, null);
            MapPickerClickedCommand?.Execute(null);
        }

        /// <summary>
        /// A plain field rather than a bindable property: this value cannot be the target of a
        /// binding, but OnPropertyChanged still notifies observers.
        /// </summary>
        bool showingAnnotation;

        public bool ShowingAnnotation
        {
            get => showingAnnotation;
            set
            {
                if (showingAnnotation == value)
                {
                    return;
                }

                showingAnnotation = value;
                OnPropertyChanged();
            }
        }

        bool isNavigating;
        /// <summary>
        /// True from OnRequestDirections until OnCancelDirections or OnMapPickerClicked sets it
        /// back to false.
        /// </summary>
        public bool IsNavigating
        {
            get => isNavigating;
            set
            {
                if (isNavigating == value)
                {
                    return;
                }
                isNavigating = value;
                OnPropertyChanged();
            }
        }


    }
}
