/*
 * Fills a level object from a workshop item's installed files, looked up by published id in the
 * workshop's current list.
 */
using System;
using System.IO;
using System.Linq;
using Pellaren;
using Pellaren.Workshop;

namespace World
{
	public class WorkshopLevelObject : LevelObject
	{
		private ulong _publishedFieldId;
		[NonSerialized] public IWorkshopAuthor AuthorId;
		public ulong PublishedFieldId
		{
			get { return _publishedFieldId; }
			set
			{
				_publishedFieldId = value;
				// Setting the id also rewrites the inherited _id to "ws-" plus the number, which
				// keeps the two in step.
				_id = "ws-" + value;
			}
		}

		public bool Loaded { get; private set; }
		/// <summary>
		/// Pending means the item is in the workshop list but not installed; an id missing from the
		/// list is not pending.
		/// </summary>
		public bool Pending
		{
			get
			{
				var w = Vendors.Workshop.WorkshopObjects.FirstOrDefault(o => o.Id == _publishedFieldId);
				return w != null && !w.Installed;
			}
		}

		public void Load()
		{
			if (Vendors.Workshop.Available)
			{
				// Load does nothing, and Loaded stays false, when the workshop is unavailable, the
				// item is pending, or the item has no data path.
				if(Pending) return;

				var w = Vendors.Workshop.WorkshopObjects.FirstOrDefault(o => o.Id == _publishedFieldId);
				var s = w != null ? w.DataPath : null;
				if (!string.IsNullOrEmpty(s))
				{
					string[] dstLocals = Directory.GetFiles(s, "*", SearchOption.AllDirectories);
					foreach (var filePath in dstLocals)
					{
						string extension = Path.GetExtension(filePath).ToLower();
						// The publisher writes the parameters beside the model file, as
						// "<model file>.data"; the model itself is art and stands here as a blank
						// child named after its file.
						if (extension == ".data")
						{
							Parameters = new Shared.Model.LevelObjectParameters(File.ReadAllText(filePath));
							new UnityEngine.GameObject(Path.GetFileNameWithoutExtension(filePath)).transform.SetParent(transform, false);
						}
					}
					// Loaded becomes true once the folder has been scanned, even if it held no
					// .data file; with several, the last one read sets Parameters.
					Loaded = true;
				}
			}
		}
	}
}
