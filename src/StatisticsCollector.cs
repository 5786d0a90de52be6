using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Counts gameplay events of a session; Save sends the counts as analytics events.
/// </summary>
public static class StatisticsCollector {

    static Dictionary<Statistics, int> counts = new Dictionary<Statistics, int>();

    public static void Collect(Statistics s) {
        int n;
        counts.TryGetValue(s, out n);
        counts[s] = n + 1;
    }

    public static void Clear() {
        counts.Clear();
    }

    public static void Save() {
        foreach (KeyValuePair<Statistics, int> c in counts) {
            GA.API.Design.NewEvent("Statistics:" + c.Key, c.Value, Vector3.zero);
        }
    }
}
