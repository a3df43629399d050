/*
 * Holds a table from binding name to KeyCode, shared process-wide through a static property and
 * starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StrandedMod
{
    public class KeyBindings : MonoBehaviour
    {
        public static Dictionary<string, KeyCode> AssignedKeys { get; } = new Dictionary<string, KeyCode>();
    }
}
