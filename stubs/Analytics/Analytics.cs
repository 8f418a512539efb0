// Stand-in for the analytics services behind AnalyticsManager (their plug-ins are absent): events and sales
// are recorded (EngineHost.Records), not sent.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Analytics
{
    public static class EventLog
    {
        // destination: which of the services the event goes to (the game's own choice, e.g. "ALL").
        public static void Send(string destination, string eventName, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var sb = new StringBuilder("analytics " + destination + " " + eventName);
            foreach (var p in parameters) sb.Append(" " + p.Key + "=" + p.Value);
            EngineHost.Record(sb.ToString());
        }

        public static void SendPurchase(string productId, decimal price, string currencyCode, string receipt, string signature)
        {
            EngineHost.Record("analytics IAP " + productId + " " + price + " " + currencyCode);
        }
    }
}
