using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Xamarin.Forms;

namespace PriroNia.Behaviors
{
	/// <summary>
	/// Attaches to a View to prevent registering multiple Taps from a user, useful for Buttons with heavy Commands.
	/// The <see cref="CommandThrottleMilliseconds"/> is used to determine how long to block further commands for
	/// when the <see cref="Command"/> is not a reactive command.
	/// </summary>
	public class PreventMultipleTapsBehavior : Behavior<View>
	{
		/// <summary>
		/// The command invoked when the attached view is tapped.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(
			propertyName: nameof(Command),
			returnType: typeof(System.Windows.Input.ICommand),
			declaringType: typeof(PreventMultipleTapsBehavior),
			defaultValue: default(System.Windows.Input.ICommand),
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// The parameter passed to the command and the <see cref="Tapped"/> event.
		/// </summary>
		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
				propertyName: nameof(CommandParameter),
				returnType: typeof(object),
				declaringType: typeof(PreventMultipleTapsBehavior),
				defaultValue: default(object),
				defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// How long taps stay blocked after a non-reactive command runs. Reactive commands ignore
		/// this; their IsExecuting clears the block instead.
		/// </summary>
		public static readonly BindableProperty CommandThrottleMillisecondsProperty = BindableProperty.Create(
				propertyName: nameof(CommandThrottleMilliseconds),
				returnType: typeof(int),
				declaringType: typeof(PreventMultipleTapsBehavior),
				defaultValue: DefaultCommandThrottleMilliseconds,
				defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// One second: a second tap within 1000 ms of a non-reactive command is dropped.
		/// </summary>
		private const int DefaultCommandThrottleMilliseconds = 1000;

		private IDisposable _reactiveCommandSubscription;

		/// <summary>
		/// True while taps are blocked. It is cleared by a reactive command's IsExecuting, by the
		/// throttle delay, or at once when the command cannot run.
		/// </summary>
		private bool _isExecutingTappedCommand;

		private readonly object _commandLock = new object();

		/// <summary>
		/// Occurs when the attached view is tapped, before the <see cref="Command"/> is executed.
		/// </summary>
		public event EventHandler<EventArgs> Tapped;

		/// <summary>
		/// Gets or sets a command that will be invoked if the attached element is tapped, or if a gesture is recognized.
		/// </summary>
		public System.Windows.Input.ICommand Command
		{
			get => (System.Windows.Input.ICommand)GetValue(CommandProperty);

			set
			{
				if (Equals(Command, value))
				{
					return;
				}

				SetValue(CommandProperty, value);
				// IsReactiveCommand is derived from Command, so both changes are raised together.
				// WhenAny in SubscribeToReactiveCommandChanges relies on the Command change to
				// switch streams.
				OnPropertyChanged(propertyName: nameof(IsReactiveCommand));
				OnPropertyChanged(propertyName: nameof(Command));
			}
		}

		/// <summary>
		/// Gets or sets the object that represents the parameter of the Command.
		/// </summary>
		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);

			set
			{
				if (Equals(CommandParameter, value))
				{
					return;
				}

				SetValue(CommandParameterProperty, value);
				OnPropertyChanged(propertyName: nameof(CommandParameter));
			}
		}

		public int CommandThrottleMilliseconds
		{
			get => (int)GetValue(CommandThrottleMillisecondsProperty);

			set
			{
				if (CommandThrottleMilliseconds == value)
				{
					return;
				}

				SetValue(CommandThrottleMillisecondsProperty, value);
				OnPropertyChanged(propertyName: nameof(CommandThrottleMilliseconds));
			}
		}

		/// <inheritdoc />
		protected override void OnAttachedTo(View bindable)
		{
			base.OnAttachedTo(bindable);

			// The gesture is added before subscribing. Both read Command as it stands at attach
			// time.
			TryGenerateGesture(bindable);
			SubscribeToReactiveCommandChanges();
		}

		/// <inheritdoc />
		protected override void OnDetachingFrom(View bindable)
		{
			base.OnDetachingFrom(bindable);

			_reactiveCommandSubscription?.Dispose();
		}

		private void TryGenerateGesture(View bindable)
		{
			// Skips adding a second recognizer when a tap recognizer already holds the same
			// Command. This also matches when both are null.
			if (bindable.GestureRecognizers
						.OfType<TapGestureRecognizer>()
						.Any(recognizer => recognizer.Command == Command))
			{
				return;
			}

			// The recognizer calls ExecutePreventMultipleTaps, never Command directly, so every
			// tap passes through the guard.
			var tapGestureRecognizer = new TapGestureRecognizer
			{
				Command = ReactiveCommand.Create(execute: ExecutePreventMultipleTaps)
			};

			bindable.GestureRecognizers.Add(tapGestureRecognizer);
		}

		private void SubscribeToReactiveCommandChanges()
		{
			// Switch follows only the current command's IsExecuting. A null or non-reactive
			// command gives an empty stream and leaves the flag alone. The subscription is
			// disposed in OnDetachingFrom.
			_reactiveCommandSubscription =
			this.WhenAny(behavior => behavior.Command, change =>
						(change.Value as IReactiveCommand)?.IsExecuting ?? Observable.Empty<bool>())
				.Switch()
				.Subscribe(isExecuting => { _isExecutingTappedCommand = isExecuting; });
		}

		private void ExecutePreventMultipleTaps()
		{
			// Quick check without the lock. It is repeated inside the lock so two racing taps
			// cannot both get through.
			if (_isExecutingTappedCommand)
			{
				return;
			}

			lock (_commandLock)
			{
				if (_isExecutingTappedCommand)
				{
					return;
				}

				// Set before Tapped and Command run, so a tap raised during either is rejected.
				_isExecutingTappedCommand = true;

				InvokeTappedEvent();

				ExecuteTappedCommand();
			}
		}

		private void InvokeTappedEvent()
		{
			Tapped?.Invoke(this, new TappedEventArgs(CommandParameter));
		}

		private void ExecuteTappedCommand()
		{
			// A null command or a false CanExecute releases the block at once. Tapped has already
			// fired by this point.
			if (Command?.CanExecute(CommandParameter) != true)
			{
				_isExecutingTappedCommand = false;
				return;
			}

			Command.Execute(CommandParameter);

			// For reactive commands the IsExecuting subscription clears the flag when execution
			// ends.
			if (IsReactiveCommand)
			{
				return;
			}

			DelayUpdatingIsExecuting(CommandThrottleMilliseconds);
		}

		private bool IsReactiveCommand => Command is IReactiveCommand;

		/// <summary>
		/// Runs outside the lock, after Execute returns. With the default of 1000 ms, taps stay
		/// blocked for one second after that.
		/// </summary>
		private void DelayUpdatingIsExecuting(int milliseconds)
		{
			Observable.StartAsync(async () =>
			{
				await Task.Delay(milliseconds);

				_isExecutingTappedCommand = false;
			});
		}
	}
}
