// Stands in for the ad and promotion server behind DraperManager and Promotion: it answers a placement
// with nothing unless the host has supplied that placement's payload (a JSON object).
using System.Collections.Generic;
using UnityEngine;

namespace Draper
{
    public static class DraperServer
    {
        private static readonly Dictionary<string, string> payloads = new Dictionary<string, string>();

        static DraperServer()
        {
            EngineLoop.Resetting += () => payloads.Clear();
        }

        /// <summary>For the host: the payload the server answers for the placement from now on.</summary>
        internal static void Supply(string placement, string payloadJson)
        {
            payloads[placement] = payloadJson;
        }

        /// <summary>The placement's payload as JSON text, or null when there is none.</summary>
        public static string Fetch(string placement)
        {
            string payload;
            return payloads.TryGetValue(placement, out payload) ? payload : null;
        }
    }
}
