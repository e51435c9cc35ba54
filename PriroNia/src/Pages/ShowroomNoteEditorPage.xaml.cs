/*
 * Code-behind for a page that, each time it appears, hands itself to its page model as the notes
 * editor and then moves keyboard focus into the editor control.
 */
using PriroNia.Controls;
using PriroNia.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowroomNoteEditorPage : BaseContentPage, INotesEditor
    {
        public ShowroomNoteEditorPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // With any other binding context, nothing is attached, but focus is still set below.
            if (BindingContext is ShowroomNoteEditorPageModel model)
                model.AttachToNotesEditor(this);
            
            SetFocusToEditor();
            
        }

        public void SetFocusToEditor()
        {
            NotesEditor.Focus();
        }
    }
}
