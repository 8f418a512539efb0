// Stand-in for the NCMB push SDK's NCMB.NCMBManager: subscribing to onRegistration registers the device;
// the answer (no error) reaches that subscriber on the next frame, unless it has unsubscribed.
using UnityEngine;

namespace NCMB
{
    public class NCMBManager : MonoBehaviour
    {
        public delegate void OnRegistrationDelegate(string errorMessage);

        private static OnRegistrationDelegate handlers;

        public static event OnRegistrationDelegate onRegistration
        {
            add
            {
                handlers += value;
                StandInRunner.Later(() => { if (handlers != null && System.Array.IndexOf(handlers.GetInvocationList(), value) >= 0) value(null); });
            }
            remove { handlers -= value; }
        }
    }
}
