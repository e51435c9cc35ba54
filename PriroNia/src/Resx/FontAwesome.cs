namespace PriroNia.Resx
{
    /// <summary>
    /// Font Awesome glyphs the XAML names (x:Static resx:FontAwesome+Icons.Filter).
    /// </summary>
    public static class FontAwesome
    {
        public static class Icons
        {
            public const string Filter = "\uf0b0";
            public const string Handshake = "\uf2b5";
        }
    }
}
