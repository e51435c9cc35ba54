// Stand-in for the YumCheckBox package (not served here). The app only imports the namespace
// (TabViews/MarketPlannerView.3.xaml.cs: "using YumCheckBox;") and uses none of its types, so this holds one
// marker type that makes the namespace exist.
namespace YumCheckBox
{
    public static class YumCheckBoxAssembly
    {
    }
}
