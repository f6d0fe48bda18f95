/*
 * Reads and writes TVModel levels as binary files named after the level plus FileExtension, stored
 * in EditorStoragePath. The static constructor adds entries to ComplexModelProperty.TypeRemapping
 * that map QuestType and QuestInfoProperty to their Challenge names. Serialize forces the model's
 * version to 1 before writing.
 */
using Replicator.Implementation.Model;
using Shared.Model;
using System;
using System.Collections.Generic;
using System.IO;
using Hull.Extensions;
using Shared;
using UnityEngine;
using Pellaren;

namespace Client
{
	public static class ModelSerializer
	{
		public const string FileExtension = ".tv2level.bytes";

		public static string EditorStoragePath
		{
			// Falls back to Application.persistentDataPath while the path is unset or empty.
			get => !string.IsNullOrEmpty(_editorStoragePath) ? _editorStoragePath : Application.persistentDataPath;
			set => _editorStoragePath = value;
		}

		private static string _editorStoragePath;

		static ModelSerializer()
		{
			ComplexModelProperty.TypeRemapping["QuestType"] = "ChallengeType";
			ComplexModelProperty.TypeRemapping["QuestInfoProperty"] = "ChallengeInfoProperty";
		}

		/// <summary>
		/// Reads the first bridge prefab, so PrefabsHolder must already be loaded.
		/// </summary>
		public static TVModel Create(string name)
		{
			return new TVModel
			{
				GeneralModel = {
					LevelName = { V = name },
					BridgeId = {V = PrefabsHolder.Prefabs.BridgeObjects[0].PrefabId}
				}
			};
		}

		public static Stream OpenStream(string name)
		{
			var filePath = Path.Combine(EditorStoragePath, name + FileExtension);
			if (File.Exists(filePath))
			{
				var www = new WWW("file://"+filePath);
				while (!www.isDone)
				{
					//цикл ожидания загрузки
				}
				return new MemoryStream(www.bytes,false);
			}
			return null;
		}

		public static TVModel Load(TextAsset textAsset)
		{
			using (var stream = new MemoryStream(textAsset.bytes, false))
			{
				var retVal = Deserialize(stream);
				ApplyDevelopmentFixes(retVal);
				return retVal;
			}
		}

		private static void ApplyDevelopmentFixes(TVModel model)
		{
		}

		public static void Save(TVModel model)
		{
			var storagePath = EditorStoragePath;

			Directory.CreateDirectory(storagePath);

			var fileName = Path.Combine(storagePath, model.GeneralModel.LevelName +  FileExtension);
			Save(model, fileName);
		}

		public static void Save(TVModel model, String fileName)
		{
			// FileMode.Create overwrites any existing level with the same name.
			using (var writeStream = new FileStream(fileName, FileMode.Create))
				Serialize(writeStream, model);
		}

		public static void Serialize(Stream stream, TVModel model)
		{
			if (model.GeneralModel.Version.V != 1)
			{
				// The version change is made between BeginUpdate and EndUpdate.
				model.BeginUpdate();
				model.GeneralModel.Version.V = 1;
				model.EndUpdate();
			}
			// The writer is not disposed, so the caller's stream stays open; the Save overload
			// closes it through its using block.
			var writer = new BinaryWriter(stream);
			model.Serialize(writer);
		}

		public static TVModel Deserialize(Stream stream)
		{
			return new TVModel(new BinaryReader(stream));
		}

		public static IEnumerable<string> LevelNames
		{
			get
			{
				var storagePath = EditorStoragePath;

				Directory.CreateDirectory(storagePath);

				// Creates the folder if it is missing, keeps files ending in FileExtension and
				// strips the folder and extension, so ".../Bridge1.tv2level.bytes" yields
				// "Bridge1".
				return Directory.GetFiles(storagePath)
					.Filter(fileName => fileName.EndsWith(FileExtension))
					.Map(Path.GetFileName)
					.Map(fileName => fileName.Substring(0, fileName.Length - FileExtension.Length));
			}
		}
	}
}
