/*
 * Plain data holders for a developer console: a command pairs a description with a
 * string-to-string callback plus optional parameter text, help text and a hidden flag, and a log
 * entry pairs a message with a trace.
 */
using System;
using Prinelix.Developer.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Prinelix.Developer {
    public class DeveloperConsoleCommand {
        public string Parameters = null;
        public string Description;
        public string Help = null;
        public bool Hidden = false;
        public Func<string, string> Callback;

        /// <summary>
        /// Only the description and callback are required; the optional arguments default to null,
        /// null and false, the same values the field initializers give.
        /// </summary>
        public DeveloperConsoleCommand(string description,
                                       Func<string, string> callback,
                                       string parameters = null,
                                       string help = null,
                                       bool hidden = false) {
            Description = description;
            Parameters = parameters;
            Help = help;
            Hidden = hidden;
            Callback = callback;
        }
    }

    public class DeveloperConsoleLog {
        public string Message;
        public string Trace;
    }
}
