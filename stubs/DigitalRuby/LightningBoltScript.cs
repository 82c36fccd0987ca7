// Stand-in for the LightningBoltScript component of Digital Ruby's Lightning Bolt Effect asset: only the ManualMode switch src sets.
namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : UnityEngine.MonoBehaviour
    {
        // True: bolts are drawn only when triggered by code; false: the asset draws them on its own timer.
        public bool ManualMode;
    }
}
