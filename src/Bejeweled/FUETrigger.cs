using System;
using UnityEngine;

namespace Bejeweled
{
    /// <summary>
    /// One first-use tutorial step on a button: its name and the highlight that shows it.
    /// </summary>
    [Serializable]
    public class FUETrigger
    {
        public string step;
        public GameObject highlight;
    }
}
