namespace PriroNia.Pages
{
    /// <summary>
    /// A page holding a notes editor that its page model can focus.
    /// </summary>
    public interface INotesEditor
    {
        void SetFocusToEditor();
    }
}
