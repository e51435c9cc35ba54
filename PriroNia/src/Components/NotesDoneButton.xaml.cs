/*
 * Exposes a command and a notes-changed flag as bindable properties on a XAML-compiled component,
 * so a page can bind them; each setter writes only when the value differs, then raises a change
 * notice.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesDoneButton
    {
        public static readonly BindableProperty EditNotesDoneCommandProperty =
            BindableProperty.Create(nameof(EditNotesDoneCommand), typeof(ICommand), typeof(AppActionButton));

        public static readonly BindableProperty HaveNotesChangedProperty =
            BindableProperty.Create(nameof(HaveNotesChanged), typeof(bool), typeof(NotesDoneButton), false);

        public NotesDoneButton() => InitializeComponent();
        
        public ICommand EditNotesDoneCommand
        {
            get => (ICommand) GetValue(EditNotesDoneCommandProperty);
            set
            {
                // Assigning the same command again returns early, so no change notice is raised.
                if (Equals(EditNotesDoneCommand, value))
                    return;
                SetValue(EditNotesDoneCommandProperty, value);
                // With no argument, the caller's member name is passed as the property name.
                OnPropertyChanged();
            }
        }


        public bool HaveNotesChanged
        {
            get => (bool) GetValue(HaveNotesChangedProperty);
            set
            {
                if (HaveNotesChanged != value)
                {
                    SetValue(HaveNotesChangedProperty, value);
                    OnPropertyChanged();
                }
            }
        }
    }
}
