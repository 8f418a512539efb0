// Stand-in for the offer wall service behind TapJoyManager (its plug-in is absent): showing the wall is
// recorded (EngineHost.Records); no offers are shown or paid.
using UnityEngine;

namespace OfferWall
{
    public static class OfferWallService
    {
        public static void Show(string placement, string userId)
        {
            EngineHost.Record("offerwall " + placement + " user " + userId);
        }
    }
}
