/*
 * A serializable bundle of interface and effect sound clips. It is filled in through the Inspector
 * as a nested field of some component, and each clip is exposed through a read-only property of
 * the same name. Nothing is loaded or checked here, so a clip left unassigned in the Inspector is
 * returned as null by its property.
 */
using System;
using UnityEngine;
namespace Prefabs
{
	[Serializable]
	public class SoundPrefabs
	{
		/// <summary>
		/// Header only groups the following fields under an Inspector caption; it doesn't change
		/// serialization or access.
		/// </summary>
		[Header("Interface")]
		[SerializeField]
		private AudioClip _trainIn;

		[SerializeField]
		private AudioClip _trainOut;

		[SerializeField]
		private AudioClip _moneyAdd;

		[SerializeField]
		private AudioClip _moneyReduce;

		[SerializeField]
		private AudioClip _moneyNotEnough;

		[SerializeField]
		private AudioClip _click;

		[SerializeField]
		private AudioClip _popup;

		[SerializeField]
		private AudioClip _junctionSwitch;

		[SerializeField]
		private AudioClip _rails;

		[SerializeField]
		private AudioClip _challengePass;

		[SerializeField]
		private AudioClip _challengeFail;

		[SerializeField]
		private AudioClip _explosion;

		[SerializeField]
		private AudioClip _volcanoExplosion;

		[SerializeField]
		private AudioClip _rocketLaunch;

		[SerializeField]
		private AudioClip _trainScheduled;

		[SerializeField]
		private AudioClip _trainEmergency;

		[SerializeField]
		private AudioClip _artificialIsland;

		[SerializeField]
		private AudioClip _drawBridge;

		[SerializeField]
		private AudioClip _meteorite;

		[SerializeField]
		private AudioClip _countedDrivethroughOn;

		[SerializeField]
		private AudioClip _countedDrivethroughOff;

		[SerializeField]
		private AudioClip _freezeIn;

		[SerializeField]
		private AudioClip _freezeOut;

		/// <summary>
		/// Only the train break clip sits under the Effects caption; the properties below don't
		/// follow the field order, and that ordering has no effect.
		/// </summary>
		[Header("Effects")]
		[SerializeField]
		private AudioClip _trainBreak;

		/// <summary>
		/// Getters only, so callers can read the clips but can't replace them at runtime.
		/// </summary>
		public AudioClip TrainIn => _trainIn;

		public AudioClip TrainOut => _trainOut;

		public AudioClip MoneyAdd => _moneyAdd;

		public AudioClip MoneyReduce => _moneyReduce;

		public AudioClip MoneyNotEnough => _moneyNotEnough;

		public AudioClip Click => _click;

		public AudioClip Popup => _popup;

		public AudioClip JunctionSwitch => _junctionSwitch;

		public AudioClip Rails => _rails;

		public AudioClip ChallengePass => _challengePass;

		public AudioClip ChallengeFail => _challengeFail;

		public AudioClip TrainBreak => _trainBreak;

		public AudioClip Explosion => _explosion;

		public AudioClip VolcanoExplosion => _volcanoExplosion;

		public AudioClip RocketLaunch => _rocketLaunch;

		public AudioClip TrainScheduled => _trainScheduled;

		public AudioClip TrainEmergency => _trainEmergency;

		public AudioClip ArtificialIsland => _artificialIsland;

		public AudioClip DrawBridge => _drawBridge;

		public AudioClip Meteorite => _meteorite;

		public AudioClip CountedDrivethroughOn => _countedDrivethroughOn;

		public AudioClip CountedDrivethroughOff => _countedDrivethroughOff;

		public AudioClip FreezeIn => _freezeIn;

		public AudioClip FreezeOut => _freezeOut;
	}
}
