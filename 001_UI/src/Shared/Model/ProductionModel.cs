/*
 * Describes a production building in two forms: ProductionObjectParameters is the serializable set
 * of values edited in Unity, and ProductionModel is the runtime state built from it. The
 * constructor reads only RequiredResources from the parameters and gives every other property a
 * fixed start value or none. Set copies all nineteen properties from another ProductionModel,
 * scalars by assignment and lists element by element through TVModel.SetList, so each property
 * object here is kept and only its contents change.
 */
using System;
using System.IO;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
	[Serializable]
	public class ProductionObjectParameters
	{
		/// <summary>
		/// Range only limits what the Unity inspector offers, so ExitOffset 0 to 3 and ExitLength 1
		/// to 5 are editor bounds; code that assigns these fields is not held to them.
		/// </summary>
		[Range(0, 3)]
		public int ExitOffset;
		[Range(1, 5)]
		public int ExitLength;
		[SerializeField]
		public ResourceType[] RequiredResources;
		[SerializeField]
		public ResourceType ProducingResource;
		[SerializeField]
		public bool AcceptsCityGoods;
		[SerializeField]
		public bool AllowChangeProducingResources;
		[SerializeField]
		public bool TimeBasedProduction;
		[SerializeField]
		public bool Once = false;
		[SerializeField]
		public ProductionObjectSpecialMechanics SpecialMechanics;
	}

	public sealed class ProductionModel : ComplexModelProperty
	{
		public readonly ModelProperty<float> ProductionTime;
		public readonly ModelProperty<bool> IsProducing;
		public readonly ModelProperty<bool> WasProducing;
		public readonly ModelProperty<int> ProducedResources;
		public readonly ListModelProperty<ResourceType> StoredProducedResources;
		public readonly ListModelProperty<ResourceType> StoredResources;
		public readonly ModelProperty<int> TimeToProduce;
		public readonly ModelProperty<bool> Incomplete;
		public readonly ModelProperty<int> BuildPrice;
        public readonly ModelProperty<bool> Blocked;
        public readonly ModelProperty<int> StoreSize;
		public readonly ModelProperty<ResourceType> ProducingResource;
		public readonly ListModelProperty<ResourceType> ProducingResources;
		public readonly ModelProperty<bool> CustomResouceProduced;
		public readonly ModelProperty<bool> IsEnergized;
		public readonly ListModelProperty<ResourceType> RequiredResources;
		public readonly ModelProperty<bool> Boostable;
		public readonly ModelProperty<int> BoostValue;
		public readonly ModelProperty<float> Radius;

		/// <summary>
		/// parameters must not be null, because its RequiredResources is read at once.
		/// TimeToProduce and StoreSize start at 10 and Radius at 20, and the rest are built with no
		/// initial value.
		/// </summary>
		public ProductionModel(ProductionObjectParameters parameters)
		{
			ProductionTime = new ModelProperty<float>();
			IsProducing = new ModelProperty<bool>();
			WasProducing = new ModelProperty<bool>();
			ProducedResources = new ModelProperty<int>();
			StoredProducedResources = new ListModelProperty<ResourceType>();
			StoredResources = new ListModelProperty<ResourceType>();
			TimeToProduce = new ModelProperty<int>(10);
			Incomplete = new ModelProperty<bool>();
			BuildPrice = new ModelProperty<int>();
			Blocked = new ModelProperty<bool>();
			StoreSize = new ModelProperty<int>(10);
			ProducingResource = new ModelProperty<ResourceType>();
			ProducingResources = new ListModelProperty<ResourceType>();
			CustomResouceProduced = new ModelProperty<bool>();
			IsEnergized = new ModelProperty<bool>();
			RequiredResources = new ListModelProperty<ResourceType>(parameters.RequiredResources);
			Boostable = new ModelProperty<bool>();
			BoostValue = new ModelProperty<int>();
			Radius = new ModelProperty<float>(20f);
		}

		public ProductionModel(BinaryReader reader) : base(reader)
		{
		}

		/// <summary>
		/// Lists go through TVModel.SetList because the list fields are readonly. The target list
		/// is overwritten in place and resized to the source's count, so RequiredResources ends up
		/// matching the source even when the two models were built from different parameters.
		/// </summary>
		public void Set(ProductionModel other)
		{
			ProductionTime.V = other.ProductionTime.V;
			IsProducing.V = other.IsProducing.V;
            WasProducing.V = other.WasProducing.V;
			ProducedResources.V = other.ProducedResources.V;

			TVModel.SetList(StoredProducedResources, other.StoredProducedResources);
			TVModel.SetList(StoredResources, other.StoredResources);

			TimeToProduce.V = other.TimeToProduce.V;
			Incomplete.V = other.Incomplete.V;
			BuildPrice.V = other.BuildPrice.V;
			Blocked.V = other.Blocked.V;
			StoreSize.V = other.StoreSize.V;
			ProducingResource.V = other.ProducingResource.V;

            TVModel.SetList(ProducingResources, other.ProducingResources);

            CustomResouceProduced.V = other.CustomResouceProduced.V;
			IsEnergized.V = other.IsEnergized.V;

            TVModel.SetList(RequiredResources, other.RequiredResources);

            Boostable.V = other.Boostable.V;
			BoostValue.V = other.BoostValue.V;
			Radius.V = other.Radius.V;
        }
	}
}
