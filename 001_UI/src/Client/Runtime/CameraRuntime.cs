/*
 * Monitored runtime-tree node that holds the camera's position and rotation.
 */
using UnityEngine;
using Replicator.Implementation.View;
using Replicator.Interface.View;
using System;

namespace Client.Runtime
{
	[Serializable]
	public sealed class CameraRuntime : AbstractMonitoredTree
	{
		public CameraRuntime(IMonitoredTree parentRuntime) :
			base(parentRuntime)
		{
			
		}
		
		public Vector3 Position = new Vector3(40, 50, -8);
		/// <summary>
		/// Pitches 60° about the right axis first, then yaws -45° about world up, because the
		/// right-hand factor of a quaternion product applies first.
		/// </summary>
		public Quaternion Rotation = Quaternion.AngleAxis(-45.0f, Vector3.up) * Quaternion.AngleAxis(60.0f, Vector3.right);
	}
}
