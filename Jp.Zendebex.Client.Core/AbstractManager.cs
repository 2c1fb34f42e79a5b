/*
 * Base for managers that keep the shared InstanceManager and a logger taken from it; both stay
 * null until Initialize is called with the core.
 */
using Jp.Zendebex.Client.Core;
using At.Pkgs.Logging;

namespace Jp.Zendebex.Client.Core
{
    public class AbstractManager
    {
        private InstanceManager _core;
        private Log _log;

        public InstanceManager Core {
            get { return _core; }
        }

        public Log Log {
            get { return _log; }
        }

        public virtual void Initialize(InstanceManager core)
        {
            _core = core;
            _log = _core.LogFor(this);
        }
    }
}
