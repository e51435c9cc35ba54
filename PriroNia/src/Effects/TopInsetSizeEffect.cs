/*
 * Routing effect resolved by name to the platform effect PriroNiaGroup.TopInsetSizeEffect.
 */
using Xamarin.Forms;

namespace PriroNia.Effects
{
    public class TopInsetSizeEffect : RoutingEffect
    {
        public TopInsetSizeEffect()
                : base("PriroNiaGroup.TopInsetSizeEffect")
        {
        }
    }
}
