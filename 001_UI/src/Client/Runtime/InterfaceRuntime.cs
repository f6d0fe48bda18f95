/*
 * Monitored runtime-tree node holding interface flags for destroying and for building rails,
 * bridges and tunnels.
 */
using Replicator.Implementation.View;
using Replicator.Interface.View;

namespace Client.Runtime
{
	public class InterfaceRuntime : AbstractMonitoredTree
	{
		public InterfaceRuntime(IMonitoredTree parentRuntime) :
			base(parentRuntime)
		{
			
		}
		
        public bool IsDestroying;
		public bool IsBuildingRails;
		public bool IsBuildingBridge;
        public bool IsBuildingTunnel;
	}
}
