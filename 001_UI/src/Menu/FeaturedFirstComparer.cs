/*
 * Orders Workshop objects for the best-levels list. Objects whose Id is in the given list come
 * first, then objects with a "featured" tag, matched case-insensitively, with newer TimeUpdated
 * first among featured ones. Remaining ties go to the higher Rating. Returning -1 puts x before y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pellaren.Workshop;
namespace Menu
{
	public class FeaturedFirstComparer : IComparer<IWorkshopObject>
	{
		/// <summary>
		/// The enumerable is kept as given and searched on every comparison.
		/// </summary>
		private readonly IEnumerable<ulong> _ids;

		public FeaturedFirstComparer(IEnumerable<ulong> ids)
		{
			_ids = ids;
		}

		public int Compare(IWorkshopObject x, IWorkshopObject y)
		{
			// x is checked first, so when both ids are listed the result is -1.
			if (_ids.Contains(x.Id))
			{
				return -1;
			}
			if (_ids.Contains(y.Id))
			{
				return 1;
			}
			bool xFeatured = x != null && x.Tags.Any((string t) => t.Equals("featured", StringComparison.OrdinalIgnoreCase));
			bool yFeatured = y != null && y.Tags.Any((string t) => t.Equals("featured", StringComparison.OrdinalIgnoreCase));
			if (xFeatured == yFeatured)
			{
				// Between two featured objects with different TimeUpdated, the newer one wins;
				// otherwise Rating decides, and equal ratings give 0.
				if (xFeatured && x.TimeUpdated != y.TimeUpdated)
				{
					if (x.TimeUpdated > y.TimeUpdated)
					{
						return -1;
					}
					return 1;
				}
				if (x.Rating == y.Rating)
				{
					return 0;
				}
				if (x.Rating > y.Rating)
				{
					return -1;
				}
				return 1;
			}
			if (xFeatured)
			{
				return -1;
			}
			return 1;
		}
	}
}
