using System.Collections.Generic;

namespace AweSyncLib
{
    /// <summary>
    /// Collects the step markers a method passes ("debug += "#1""), so the error log shows how far
    /// it got.
    /// </summary>
    public class AwesyncDebugger
    {
        private readonly SyncType.Types _type;
        private readonly string _name;
        private readonly List<string> _markers = new List<string>();

        public AwesyncDebugger(SyncType.Types type, string name)
        {
            _type = type;
            _name = name;
        }

        public static AwesyncDebugger operator +(AwesyncDebugger debugger, string marker)
        {
            debugger._markers.Add(marker);
            return debugger;
        }

        public override string ToString()
        {
            return _type + " " + _name + ": " + string.Join(" ", _markers);
        }
    }
}
